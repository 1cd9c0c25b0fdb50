// The host example: does the host's part and no more. It steps the engine stand-in's clock in real
// time, has the loader stand-in load the plug-ins, and reads its input lines (see README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using BepInEx.Bootstrap;
using com.github.valrovia.MetadataUtils.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

// Console input is read on a background thread into a blocking queue, so the main loop can keep
// stepping the engine while no line has arrived; IsBackground lets the process end while that
// thread still waits in ReadLine, and CompleteAdding at end of input is what lets the loop exit.
var lines = new BlockingCollection<string>();
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;)
    {
        lines.Add(line);
    }

    lines.CompleteAdding();
}) { IsBackground = true }.Start();

// The renderer's part: each text that appears or changes on screen, without its rich-text tags.
TMPro.TextMeshProUGUI.Rendered += text =>
{
    if (text.text.Length > 0)
    {
        Console.WriteLine("[Screen] " + Regex.Replace(text.text, "<[^>]*>", ""));
    }
};

AudioSource.Played += source => Console.WriteLine($"[Speakers] {source.name} plays {source.clip.length:F1} s of audio");

// The stand-in web services on loopback; the plug-ins' hosts are pointed at them.
var (_, servers) = StandIn.Servers.StandInServers.StartAsync("YOUR_CREATE_PAGE_TOKEN").GetAwaiter().GetResult();
Environment.SetEnvironmentVariable("STANDIN_HOSTS", $"page-backend.example={servers};api.ivr.fi={servers};streamlabs.com={servers}");

RunManager run = StandInWorld.StartGame();
// The game has run for a while when its loader loads the plug-ins.
EngineLoop.Run(1f);
// The order of these assemblies does not set the load order, since LoadPlugins sorts the plug-in
// classes by their BepInDependency attributes.
Chainloader.LoadPlugins(
    typeof(com.github.valrovia.MetadataUtils.MyPluginInfo).Assembly,
    typeof(com.github.valrovia.PlayerDamageTracker.MyPluginInfo).Assembly,
    typeof(com.github.valrovia.TwitchTrolling.MyPluginInfo).Assembly,
    typeof(TwitchChatAPI.API).Assembly);

// objects holds, by name, the GameObjects made by tag and keep lines so that later show lines can
// find them; Named makes a new object when the stored one compares equal to null.
var objects = new Dictionary<string, GameObject>();
var clock = Stopwatch.StartNew();
// last is the clock reading at the previous engine step, and waitUntil holds off reading input,
// but not stepping the engine, until a wait line's seconds have passed.
double last = 0, waitUntil = 0;
while (true)
{
    double now = clock.Elapsed.TotalSeconds;
    // The engine is stepped on every pass by the real seconds since the previous pass, so the
    // game's clock keeps pace with real time during waits and while no input comes.
    EngineLoop.Step((float)(now - last));
    last = now;
    // During a wait each pass sleeps 20 ms and reads no line.
    if (now < waitUntil)
    {
        Thread.Sleep(20);
        continue;
    }

    // This waits at most 20 ms for a line, then goes round to step the engine again; it ends the
    // loop only once input is closed and every line has been taken.
    if (!lines.TryTake(out string line, 20))
    {
        if (lines.IsCompleted)
        {
            break;
        }

        continue;
    }

    // Lines starting with @ or : are raw IRC chat lines (tags or prefix first) and go unchanged to
    // the chat API instead of the command switch.
    if (line.StartsWith('@') || line.StartsWith(':'))
    {
        TwitchChatAPI.API.ReceiveLine(line);
        continue;
    }

    // This splits into at most four words, so the last keeps its spaces: "tag box color dark red"
    // gives tag, box, color and "dark red".
    string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
    string command = words.Length > 0 ? words[0] : "";
    string Word(int index) => words.Length > index ? words[index] : "";
    // rest is everything after the command word, for names with spaces such as "click Start game".
    string rest = line.Trim().Substring(command.Length).Trim();
    // PhysObject returns null for an empty name instead of matching any object.
    PhysGrabObject PhysObject(string name) => name == "" ? null : UnityEngine.Object.FindObjectsOfType<PhysGrabObject>().FirstOrDefault(found => found.name == name);
    GameObject Named(string name) => objects.TryGetValue(name, out GameObject found) && found != null ? found : objects[name] = new GameObject(name);

    PlayerAvatar player = PlayerAvatar.instance;
    switch (command)
    {
        case "quit":
            // quit raises Application.quitting and returns, which ends the program even when input
            // lines are left.
            Application.Quit();
            return;
        case "menu":
        case "truck":
        case "level":
            run.ChangeLevel(command == "menu" ? RunManager.MenuName : command == "truck" ? RunManager.TruckName : RunManager.LevelName);
            Console.WriteLine($"> {run.levelCurrent}");
            break;
        case "click":
            // When several buttons share the label, the last one FindObjectsOfType returns is
            // clicked; a missing button or onClick only prints the message.
            MenuLib.MonoBehaviors.REPOButton button = UnityEngine.Object.FindObjectsOfType<MenuLib.MonoBehaviors.REPOButton>().LastOrDefault(found => found.labelTMP.text == rest);
            Console.WriteLine(button == null ? $"> no button \"{rest}\"" : $"> clicked \"{rest}\"");
            button?.onClick?.Invoke();
            break;
        case "wait":
            // "wait 2.5" sets waitUntil 2.5 s ahead, and the invariant culture reads the dot as
            // the decimal separator on every locale.
            waitUntil = now + double.Parse(Word(1), System.Globalization.CultureInfo.InvariantCulture);
            break;
        case "scene":
            SceneManager.LoadScene(Word(1));
            Console.WriteLine($"> scene \"{Word(1)}\" loaded");
            break;
        case "tag":
            Named(Word(1)).GetOrCreateMetadata().Set(Word(2), Word(3));
            Console.WriteLine($"> {Word(1)}: {Word(2)} = {Word(3)}");
            break;
        case "keep":
            UnityEngine.Object.DontDestroyOnLoad(Named(Word(1)));
            Console.WriteLine($"> {Word(1)} is kept across scene loads");
            break;
        case "show":
            string value = null;
            // The TryGet chain short-circuits, so value stays null when the object, its metadata
            // or the key is missing.
            bool found = objects.TryGetValue(Word(1), out GameObject shown) && shown.TryGetMetadata(out var metadata) && metadata.TryGet(Word(2), out value);
            Console.WriteLine(found ? $"> {Word(1)}: {Word(2)} = {value}" : $"> {Word(1)}: no metadata \"{Word(2)}\"");
            break;
        // This guarded case comes first, so the four player commands print a message instead of
        // reaching the cases below with a null player.
        case "hit" or "explode" or "trap" or "tumble" when player == null:
            Console.WriteLine("> there is no player here");
            break;
        case "hit":
            // hit looks for an enemy named rest (any enemy when rest is empty), then for a physics
            // object of that name; the cast to Component lets both types share one ?? chain.
            Component hitter = (Component)UnityEngine.Object.FindObjectsOfType<EnemyParent>().FirstOrDefault(found => rest == "" || found.enemyName == rest) ?? PhysObject(rest);
            if (hitter == null)
            {
                // With nothing found, rest names the enemy to spawn; an empty rest picks a random
                // enemy type, where Random.Range with ints excludes the upper bound so every index
                // is valid, and reads its name from the first spawn object's EnemyParent.
                string enemyName = rest != "" ? rest : StandInWorld.Enemies[UnityEngine.Random.Range(0, StandInWorld.Enemies.Count)].spawnObjects[0].GetComponent<EnemyParent>().enemyName;
                hitter = StandInWorld.SpawnEnemy(enemyName, player.transform.position);
            }
            else if (hitter.GetComponentInChildren<HurtCollider>() == null)
            {
                // A found enemy or object that has no HurtCollider gets one as a child before it
                // is moved onto the player.
                new GameObject("Hurt Collider", typeof(HurtCollider)).transform.SetParent(hitter.transform, false);
            }

            hitter.transform.position = player.transform.position;
            Console.WriteLine($"> {hitter.name} hits {player.playerName}");
            break;
        case "explode":
            // explode reuses the physics object named rest or spawns one at the player, a Barrel
            // when rest is empty, gives it an explosion component if it lacks one, explodes it at
            // the player's position and destroys it.
            PhysGrabObject exploding = PhysObject(rest) ?? StandInWorld.SpawnPhysObject(rest == "" ? "Barrel" : rest, player.transform.position);
            (exploding.GetComponent<ParticleScriptExplosion>() ?? exploding.gameObject.AddComponent<ParticleScriptExplosion>()).Spawn(player.transform.position, 2f, 50, 0);
            UnityEngine.Object.Destroy(exploding.gameObject);
            Console.WriteLine($"> {exploding.name} explodes at {player.playerName}");
            break;
        case "trap":
            // The spawned trap is destroyed after 0.1 s, so a trap line leaves no trap behind.
            UnityEngine.Object.Destroy(StandInWorld.SpawnTrap(player.transform.position).gameObject, 0.1f);
            Console.WriteLine($"> a trap hurts {player.playerName}");
            break;
        case "tumble":
            player.tumble.TumbleOverrideTime(3f);
            Console.WriteLine($"> {player.playerName} tumbles for 3 s");
            break;
        case "":
            break;
        default:
            Console.WriteLine($"> unknown line \"{line}\"");
            break;
    }
}
