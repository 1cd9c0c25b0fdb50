// Stand-in web services on their own: dotnet run --project stubs/Servers [PORT]; the creation token
// comes from the environment variable CREATE_PAGE_TOKEN.
using System;
using Microsoft.Extensions.Hosting;
using StandIn.Servers;

var (app, baseUrl) = await StandInServers.StartAsync(Environment.GetEnvironmentVariable("CREATE_PAGE_TOKEN") ?? "", args.Length > 0 ? int.Parse(args[0]) : 5080);
Console.WriteLine("Stand-in servers on " + baseUrl);
await app.WaitForShutdownAsync();
