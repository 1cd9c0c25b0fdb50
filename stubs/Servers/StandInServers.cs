// Stand-in for the web services the plug-ins call, as one loopback web app: the viewer-page
// backend, the Twitch channel lookup and the speech service. The pages are kept in pages.json beside
// it, read when it starts; the rest is kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace StandIn.Servers;

public static class StandInServers
{
    private sealed class Page
    {
        public string AccessToken;
        public JsonNode Payload;
        public List<JsonObject> Effects = new();
    }

    private static readonly string[] s_Voices = { "Brian", "Amy", "Emma" };

    /// <summary>
    /// Starts the app on 127.0.0.1 (port 0 takes a free one) and returns its base address. Pages
    /// are created only with the given creation token.
    /// </summary>
    public static async Task<(WebApplication App, string BaseUrl)> StartAsync(string createPageToken, int port = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        WebApplication app = builder.Build();
        app.Urls.Add($"http://127.0.0.1:{port}");

        string pagesFile = Path.Combine(AppContext.BaseDirectory, "pages.json");
        var json = new JsonSerializerOptions { IncludeFields = true };
        var pages = File.Exists(pagesFile) ? JsonSerializer.Deserialize<ConcurrentDictionary<string, Page>>(File.ReadAllText(pagesFile), json) : new ConcurrentDictionary<string, Page>();
        var audio = new ConcurrentDictionary<string, byte[]>();
        var channels = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "channels.json")))["channels"].AsArray();

        IResult Fail(int status, string error) => Results.Json(new { success = false, error }, statusCode: status);
        void Save()
        {
            lock (pages) File.WriteAllText(pagesFile, JsonSerializer.Serialize(pages, json));
        }

        string Token(HttpRequest request) => request.Headers.Authorization.ToString().Replace("Bearer ", "");

        // A page's call answers its failure, or null when the page exists and the token is its own.
        IResult Check(HttpRequest request, string urlId, out Page page)
        {
            if (!pages.TryGetValue(urlId ?? "", out page)) return Fail(404, "Page not found");
            return Token(request) == page.AccessToken ? null : Fail(401, "Unauthorized");
        }

        app.MapPost("/page", async (HttpRequest request) =>
        {
            if (Token(request) != createPageToken) return Fail(401, "Unauthorized");
            string urlId = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
            var page = new Page { AccessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)), Payload = await JsonNode.ParseAsync(request.Body) };
            pages[urlId] = page;
            Save();
            return Results.Json(new { success = true, data = new { urlId, accessToken = page.AccessToken } });
        });

        app.MapGet("/page/exists", (string urlId) => pages.ContainsKey(urlId ?? "") ? Results.Json(new { success = true }) : Fail(404, "Page not found"));

        app.MapPatch("/page", async (HttpRequest request, string urlId) =>
        {
            if (Check(request, urlId, out Page page) is IResult failure) return failure;
            page.Payload = await JsonNode.ParseAsync(request.Body);
            Save();
            return Results.Json(new { success = true });
        });

        // PUT replaces the effects; PATCH replaces those of the same type and name and adds the rest.
        async Task<IResult> Effects(HttpRequest request, string urlId, bool replace)
        {
            if (Check(request, urlId, out Page page) is IResult failure) return failure;
            var effects = (await JsonNode.ParseAsync(request.Body)).AsArray().Select(effect => effect.AsObject()).ToList();
            lock (page)
            {
                string Key(JsonObject effect) => $"{effect["type"]}/{effect["name"]}";
                page.Effects = replace ? effects : page.Effects.Where(old => effects.All(effect => Key(effect) != Key(old))).Concat(effects).ToList();
            }

            Save();

            return Results.Json(new { success = true });
        }

        app.MapPut("/page/effects", (HttpRequest request, string urlId) => Effects(request, urlId, true));
        app.MapPatch("/page/effects", (HttpRequest request, string urlId) => Effects(request, urlId, false));

        app.MapGet("/page", (string id) => pages.TryGetValue(id ?? "", out Page page)
            ? Results.Json(new { payload = page.Payload, effects = page.Effects })
            : Fail(404, "Page not found"));

        // Answers from a fixed list read from channels.json at start: an array of copies of the
        // entries whose login matches regardless of case, or an empty array when none does; the
        // real lookup service reports the channel's live data.
        app.MapGet("/v2/twitch/user", (string login) =>
            Results.Json(channels.Where(channel => string.Equals((string)channel["login"], login, StringComparison.OrdinalIgnoreCase)).Select(channel => channel.DeepClone()).ToArray()));

        app.MapPost("/polly/speak", async (HttpRequest request) =>
        {
            IFormCollection form = await request.ReadFormAsync();
            string voice = form["voice"], text = form["text"];
            // Only these three voices are accepted here, and any other voice, or blank text, gives
            // success false; the real speech service takes many more voices and links to recorded
            // speech.
            if (!s_Voices.Contains(voice, StringComparer.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(text)) return Results.Json(new { success = false });
            string id = Guid.NewGuid().ToString("N");
            audio[id] = Speak(text);
            return Results.Json(new { success = true, speak_url = $"{request.Scheme}://{request.Host}/polly/audio/{id}.wav" });
        });

        app.MapGet("/polly/audio/{id}.wav", (string id) => audio.TryGetValue(id, out byte[] wav) ? Results.File(wav, "audio/wav") : Results.NotFound());

        await app.StartAsync();
        string baseUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return (app, baseUrl);
    }

    /// <summary>
    /// A plain synthesis: a 16-bit mono WAV of 60 ms per character, a tone for each letter and
    /// silence for the rest, so its length follows the text.
    /// </summary>
    private static byte[] Speak(string text)
    {
        const int rate = 22050, perChar = rate * 60 / 1000;
        var samples = new short[text.Length * perChar];
        for (int i = 0; i < samples.Length; i++)
        {
            char c = text[i / perChar];
            samples[i] = char.IsLetterOrDigit(c) ? (short)(8000 * Math.Sin(2 * Math.PI * (200 + 10 * (char.ToLowerInvariant(c) % 32)) * i / rate)) : (short)0;
        }

        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        writer.Write("RIFF"u8.ToArray());
        writer.Write(36 + samples.Length * 2);
        writer.Write("WAVEfmt "u8.ToArray());
        writer.Write(16);
        writer.Write((short)1);
        writer.Write((short)1);
        writer.Write(rate);
        writer.Write(rate * 2);
        writer.Write((short)2);
        writer.Write((short)16);
        writer.Write("data"u8.ToArray());
        writer.Write(samples.Length * 2);
        foreach (short sample in samples) writer.Write(sample);
        writer.Flush();
        return stream.ToArray();
    }
}
