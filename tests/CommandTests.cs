/*
 * Drives the plugin's chat commands end to end. Each test feeds IRC lines through Loader.Chat,
 * then checks the screen text list, the spawned enemies or the config entries. Permission comes
 * only from the IRC tags and the user name: "mod=1" marks a moderator, and the Developer name is
 * the one the dev commands answer to.
 */
using System.Linq;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using UnityEngine;
using Xunit;

namespace Tests;

public class CommandTests : TwitchTrollingTest
{
    [Fact]
    public void ViewersSeeTheirBitsAndModeratorsAllBitsAndTheInfo()
    {
        // The two cheers give Bobby more bits than Alice, so the all-bits listing below is
        // expected in descending order, Bobby first.
        Cheer("Alice", 100);
        Cheer("Bobby", 250);

        Loader.Chat("Alice", "!viewbits");
        // Any viewer can look another up by @mention, and the lowercase "@bobby" is expected to
        // find the display name Bobby.
        Loader.Chat("Carol", "!viewbits @bobby");
        Loader.Chat("Carol", "!viewallbits");
        Loader.Chat("Carol", "!info");
        Loader.Chat("Mod", "!viewallbits", "mod=1");
        Loader.Chat("Streamer", "!info");

        // Carol's own "!viewallbits" and "!info" are expected to show nothing. The third line is
        // the moderator's list and the fourth the header of the streamer's info. The rest of that
        // info block takes the total to 11 lines.
        Assert.Equal(new[] { "Alice has 100 accumulated bits", "Bobby has 250 accumulated bits", "Bobby 250 bits, Alice 100 bits", "--- TwitchTrolling v1.12.0 Info ---" }, Loader.Screen.Take(4));
        Assert.Equal(11, Loader.Screen.Count);
    }

    [Fact]
    public void ThePrefixSettingQuotesAndNamedArgumentsShapeACommand()
    {
        // With the prefix set to "?", the "!devenemy" line below is expected to be ignored, so
        // only the "?" command spawns anything.
        ConfigManager.TwitchChatCommands_Prefix.Value = "?";
        Loader.Chat("Bobby", "hello");

        Loader.Chat(Developer, "!devenemy Trudge");
        // Single or double quotes keep a multi-word value together. Named arguments may follow in
        // any form shown here, so this spawns two enemies credited to Bobby, with the reason added
        // to the screen line.
        Loader.Chat(Developer, "?devenemy enemy='apex predator' count=2 viewer=@Bobby reason=\"for a laugh\"");

        // The lowercase argument resolves to the game's capitalised enemy name, while the screen
        // line repeats it as typed.
        Assert.Equal(new[] { "Apex Predator", "Apex Predator" }, Enemies().Select(x => x.enemyName));
        Assert.Contains("Bobby spawned 2x apex predator for a laugh", Loader.Screen);

        // With commands disabled, even a correctly prefixed developer command leaves the enemy
        // count at the two spawned above.
        ConfigManager.TwitchChatCommands_Enabled.Value = false;
        Loader.Chat(Developer, "?devenemy Trudge");
        Assert.Equal(2, Enemies().Length);
    }

    [Fact]
    public void DeveloperCommandsAnswerOnlyTheDeveloper()
    {
        // Moderator status is not enough for dev commands; the assertion below expects them to
        // show nothing at all.
        Loader.Chat("Mod", "!devcheer 111", "mod=1");
        Loader.Chat("Mod", "!devraid 10", "mod=1");
        Assert.Empty(Loader.Screen);

        Loader.Chat(Developer, "!devcheer 111");
        Loader.Chat(Developer, "!devcheer 111 viewer=nobody");
        Loader.Chat(Developer, "!devraid amount=10");
        // The positional number is the sub count and tier is named.
        Loader.Chat(Developer, "!devsub 2 tier=2");

        Assert.Equal(13, Spawned("Valuable Manor Bottle").Length);
        // The 2 * 5 part matches the screen line below: 2 tier-2 subs spawn 10 random enemies, 5
        // per sub. The remaining 2 come from the raid of 10.
        Assert.Equal(2 + 2 * 5, Enemies().Length);
        Assert.Contains($"{Developer} spawned 10x random enemies by gifting 2 subs", Loader.Screen);
    }

    [Fact]
    public void ModeratorsViewAndSetAConfigEntryWithinItsRange()
    {
        // Without the mod tag the command is ignored, so the first expected screen line is the
        // moderator's.
        Loader.Chat("Viewer", "!setconfig enemy MinSpawnDistance 1");
        // The short section name "enemy" matches the section "- Enemy -" regardless of case, as
        // does the quoted full name used below.
        Loader.Chat("Mod", "!setconfig enemy MinSpawnDistance 40", "mod=1");
        Assert.Equal(40f, ConfigManager.Enemy_MinSpawnDistance.Value);

        // 9999 is above the entry's range, so the expected screen lines show it held at 100.
        Loader.Chat("Mod", "!setconfig \"- Enemy -\" MinSpawnDistance 9999", "mod=1");
        Loader.Chat("Mod", "!viewconfig enemy minspawndistance", "mod=1");
        // A value that does not parse as a float is reported by the target type name Single, and
        // the setting keeps 100.
        Loader.Chat("Mod", "!setconfig enemy MinSpawnDistance far", "mod=1");
        // An unknown section and key are echoed back, each in quotes.
        Loader.Chat("Mod", "!viewconfig nothing here", "mod=1");

        Assert.Equal(new[]
        {
            "- Enemy - MinSpawnDistance set to 40",
            "- Enemy - MinSpawnDistance set to 100",
            "- Enemy - MinSpawnDistance = 100",
            "\"far\" is not a valid Single",
            "Could not find config \"nothing\" \"here\"",
        }, Loader.Screen);
    }

    [Fact]
    public void DevTtsSpeaksTheTextInTheChosenVoiceThroughThePluginsAudioSource()
    {
        // The plugin's own audio source is captured before speaking, so the assertions follow the
        // clip it plays.
        AudioSource audioSource = PluginTTSAudio.Instance.AudioSource;

        // An unknown voice is expected not to play, so the wait below only ends once "hello there"
        // is playing.
        Loader.Chat(Developer, "!devtts voice=nobody \"not spoken\"");
        Loader.Chat(Developer, "!devtts voice=brian \"hello there\"");
        Loader.WaitFor(() => audioSource.isPlaying);

        // The expected length is the 11 characters of "hello there" at 0.06 s each: 0.66 s,
        // compared to two decimals.
        Assert.Equal(11 * 0.06f, audioSource.clip.length, 2);
        float[] samples = new float[audioSource.clip.samples];
        audioSource.clip.GetData(samples, 0);
        // The peak sample range pins the volume of the spoken clip.
        Assert.InRange(samples.Max(), 0.36f, 0.37f);
    }
}
