/*
 * Triggers stream events through the "!devevent" chat command and checks the world that results:
 * spawned traps and items, enemy states, player tumbling, sounds, and queued events. Trigger sends
 * the command as the developer, then advances the engine so the first frame of each effect has run
 * before any assertion. Longer EngineLoop.Run waits let timers expire, so the tests see both the
 * start of an effect and its removal.
 */
using System.Linq;
using com.github.valrovia.MetadataUtils.Extensions;
using com.github.valrovia.TwitchTrolling.MEvents;
using com.github.valrovia.TwitchTrolling.MEvents.Events;
using com.github.valrovia.TwitchTrolling.Patches;
using com.github.valrovia.TwitchTrolling.Twitch.Managers;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using UnityEngine;
using Xunit;

namespace Tests;

public class EventTests : TwitchTrollingTest
{
    private static void Trigger(string eventName)
    {
        // The name is quoted so multi-word events such as "Animal Crate" stay a single argument.
        Loader.Chat(Developer, $"!devevent \"{eventName}\"");
        // A tenth of a second lets the event spawn its objects and start its sound before the
        // checks.
        EngineLoop.Run(0.1f);
    }

    /// <summary>
    /// Each row gives the event name, the valuable it drops, how many appear, and the timer in
    /// seconds after which they fire.
    /// </summary>
    [Theory]
    [InlineData("Animal Crate", "Valuable Manor Animal Crate", 3, 30f)]
    [InlineData("Bottle", "Valuable Manor Bottle", 13, 15f)]
    [InlineData("Chomp Book", "Valuable Wizard Chomp Book", 1, 15f)]
    public void ATrapDropRingsThePlayerWithTrapsFiringAfterTheDurationThenRemovesThem(string eventName, string valuable, int count, float duration)
    {
        Trigger(eventName);

        GameObject[] traps = Spawned(valuable);
        Assert.Equal(count, traps.Length);
        Assert.Contains($"{Developer} triggered {eventName} by being the mod developer", Loader.Screen);
        // Some audio source is expected to be playing a 2-second clip once the event has started.
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.length == 2f);
        foreach (GameObject trap in traps)
        {
            // Traps land in a ring between 2 and 6 units from the player, never on top of the
            // player.
            Assert.InRange(Vector3.Distance(trap.transform.position, Player.transform.position), 2f, 6f);
            // The trap carries metadata naming the viewer who caused it, here the developer, so
            // later hurts can be credited to them.
            Assert.Equal(Developer, trap.GetOrCreateMetadata().Get<ViewerData>("ViewerData").DisplayName);
            Assert.True(trap.GetComponent<Trap>().triggerOnTimer);
            // Minimum and maximum are equal, so each trap fires after exactly the row's duration.
            Assert.Equal((duration, duration), (trap.GetComponent<SyncedEventTimer>().timerMin, trap.GetComponent<SyncedEventTimer>().timerMax));
            // Only the Animal Crate has an AnimalCrateTrap. For the others the null-conditional
            // falls back to false. For the crate, the animals are expected to be still unreleased.
            Assert.Equal(eventName == "Animal Crate", trap.GetComponent<AnimalCrateTrap>()?.animalsReleased ?? false);
        }

        // Once the whole duration has passed, the traps have fired and no longer exist.
        EngineLoop.Run(duration);
        Assert.Empty(Spawned(valuable));
    }

    [Fact]
    public void TheAggroBeaconSendsTheEnemiesInItsRadiusToThePlayer()
    {
        // Trudge at 60 units and Huntsman at 150; the beacon's reach is expected to lie between
        // the two.
        EnemyParent near = StandInWorld.SpawnEnemy("Trudge", new Vector3(60f, 0f, 0f));
        EnemyParent far = StandInWorld.SpawnEnemy("Huntsman", new Vector3(150f, 0f, 0f));

        Trigger("Aggro Beacon");

        Assert.Equal(Player.transform.position, near.GetComponentInChildren<Enemy>().investigatePoint);
        // A null investigate point means the far enemy was left alone.
        Assert.Null(far.GetComponentInChildren<Enemy>().investigatePoint);
    }

    [Fact]
    public void RubberDucksAreSpecialUnchargeableUnequippableAndBounceAway()
    {
        Trigger("Rubber Duck");
        // Start positions are recorded right after the trigger; the half second that follows gives
        // the ducks time to bounce.
        Vector3[] start = Spawned("Item Rubber Duck").Select(x => x.transform.position).ToArray();
        EngineLoop.Run(0.5f);

        GameObject[] ducks = Spawned("Item Rubber Duck");
        Assert.Equal(5, ducks.Length);
        // The patch's set of special ducks holds exactly the five spawned.
        Assert.Equal(5, ItemRubberDuck_Patches.SpecialRubberDucks.Count);
        Assert.All(ducks, duck => Assert.True(duck.GetComponent<ItemRubberDuck>().itemBattery.isUnchargable));
        Assert.All(ducks, duck => Assert.Null(duck.GetComponent<ItemEquippable>()));
        // Zip pairs each duck with its own start position, and each must have moved more than 1
        // unit.
        Assert.All(ducks.Zip(start), pair => Assert.True(Vector3.Distance(pair.First.transform.position, pair.Second) > 1f));

        // A duck on the floor slowed just under MinVelocity (10) is brought back up to it.
        Rigidbody duck = ducks[0].GetComponent<ItemRubberDuck>().rb;
        duck.transform.position = Vector3.zero;
        duck.velocity = new Vector3(9.5f, 0f, 0f);
        EngineLoop.Run(0.1f);
        // The narrow range means the speed is raised to the minimum itself, not beyond it.
        Assert.InRange(duck.velocity.magnitude, 9.99f, 10.01f);
    }

    [Fact]
    public void TheZeroGravityOrbTumblesThePlayerStunsADuckWithoutAggroAndPlaysItsMusic()
    {
        // The duck enemy is placed 5 units away, inside the 10-unit orb radius checked below.
        var duck = StandInWorld.SpawnEnemy("Apex Predator", new Vector3(5f, 0f, 0f)).GetComponentInChildren<EnemyDuck>();

        Trigger("Zero Gravity Orb");

        ItemOrb orb = Spawned("Item Orb Zero Gravity").Single().GetComponent<ItemOrb>();
        Assert.True(orb.itemActive);
        Assert.Equal(10f, orb.orbRadius);
        Assert.True(Player.tumble.isTumbling);
        Assert.True(duck.enemy.StateStunned.IsStunned);
        Assert.False(duck.aggressive);
        // The set of ducks that bypass stun aggro once is empty again after the stun, so no
        // pending bypass is left behind.
        Assert.Empty(EnemyDuck_Patches.DucksToBypassStunAggroOnce);

        // After 3 s a looping 20-second clip is playing. After 27 s more, 30 s in all, the orb is
        // gone.
        EngineLoop.Run(3f);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.loop && source.clip.length == 20f);
        EngineLoop.Run(27f);
        Assert.Empty(Spawned("Item Orb Zero Gravity"));
    }

    [Fact]
    public void WithoutTumblingTheOrbLiftsThePlayerAgainstItsOwnGravity()
    {
        // Switching off this event's tumble setting makes the orb lift the player instead of
        // tumbling them.
        MEventManager.Events.OfType<ZeroGravityOrbEvent>().Single().LevitationTumblePlayer.Value = false;

        Trigger("Zero Gravity Orb");
        EngineLoop.Run(2f);

        Assert.False(Player.tumble.isTumbling);
        Assert.True(Player.transform.position.y > 0.5f);
    }

    [Fact]
    public void EventsRunOnTheHostOnlyAndAFailureShowsInRed()
    {
        // Pretending not to be the host makes both the direct call and the chat command fail.
        RunManager.IsMasterClientOrSingleplayer = false;

        // ExecuteEvent reports the failure as false instead of spawning anything.
        Assert.False(MEventManager.Events.First(x => x.Name == "Bottle").ExecuteEvent(new ViewerData("1", "Alice", "#FFFFFF"), Player));
        Loader.Chat(Developer, "!devevent Bottle");

        Assert.Empty(Spawned("Valuable Manor Bottle"));
        Assert.Equal(new[] { "Failed to trigger event 'Bottle'", "Local player is not the host!" }, Loader.Screen);
        // Distinct().Single() requires every message on screen to share one text colour, and that
        // colour must be red.
        Assert.Equal(Color.red, MessageItems().Select(x => x.GetComponentInChildren<TMPro.TextMeshProUGUI>().color).Distinct().Single());
    }

    [Fact]
    public void WhatArrivesWhileEventsCannotPlayWaitsAndPlaysLaterOrOnPlayQueue()
    {
        // In the truck level events cannot play, so both cheers wait in the queue.
        Loader.EnterLevel(RunManager.TruckName);
        Cheer("Alice", 111);
        Cheer("Bob", 350);
        Assert.Equal(2, TwitchEventQueue.Count);

        Loader.EnterLevel();
        // Queued cheers are not released just by entering a level. Only the moderator's
        // "!playqueue" plays them, giving 13 bottles for the 111 bits and one enemy for the 350.
        EngineLoop.Run(2f);
        Assert.Empty(Spawned("Valuable Manor Bottle"));
        Loader.Chat("Mod", "!playqueue", "mod=1");
        Assert.Equal((13, 1, 0), (Spawned("Valuable Manor Bottle").Length, Enemies().Length, TwitchEventQueue.Count));

        // A cheer arriving while the player is dead is queued too, but this one plays by itself
        // once the player is alive again.
        PlayerAvatar.instance.deadSet = true;
        Cheer("Carol", 111);
        PlayerAvatar.instance.deadSet = false;
        EngineLoop.Run(7f);
        Assert.Equal(0, TwitchEventQueue.Count);
        Assert.Contains("Carol triggered Bottle by cheering 111 bits", Loader.Screen);
    }
}
