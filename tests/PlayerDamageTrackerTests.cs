/*
 * Checks how PlayerDamageTracker credits each hurt of the local player to an enemy, a physics
 * object, an explosion, or something else. On a kill it raises the damaged event before the killed
 * event. Each test gets a fresh level and waits out the tracker's five-second windows left by
 * earlier tests. It subscribes recorders that append one line per event to _events, and Dispose
 * unsubscribes them and destroys what was spawned. Objects are usually moved onto the player for
 * one 0.02 s step and then parked 100 units away, so they hurt only once.
 */
using System;
using System.Collections.Generic;
using com.github.valrovia.MetadataUtils.Extensions;
using com.github.valrovia.PlayerDamageTracker.Modules;
using com.github.valrovia.PlayerDamageTracker.Patches;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests;

public class PlayerDamageTrackerTests : IDisposable
{
    /// <summary>
    /// Parking point far enough from the player that nothing there hurts them.
    /// </summary>
    private static readonly Vector3 s_Far = new Vector3(100f, 0f, 0f);
    private readonly List<string> _events = new List<string>();
    /// <summary>
    /// Everything spawned through Spawned is destroyed in Dispose.
    /// </summary>
    private readonly List<GameObject> _spawned = new List<GameObject>();
    private readonly PlayerAvatar _player;

    public PlayerDamageTrackerTests()
    {
        Loader.Load();
        // Each test starts in a fresh level with the player at its centre.
        _player = Loader.EnterLevel();
        // Lets every 5-second window of an earlier test run out.
        EngineLoop.Run(6f);
        Events.OnDamagedByEnemy += OnDamagedByEnemy;
        Events.OnKilledByEnemy += OnKilledByEnemy;
        Events.OnDamagedByPhysGrabObject += OnDamagedByPhysGrabObject;
        Events.OnKilledByPhysGrabObject += OnKilledByPhysGrabObject;
        Events.OnDamagedByExplosion += OnDamagedByExplosion;
        Events.OnKilledByExplosion += OnKilledByExplosion;
        Events.OnDamagedByOther += OnDamagedByOther;
        Events.OnKilledByOther += OnKilledByOther;
    }

    public void Dispose()
    {
        Events.OnDamagedByEnemy -= OnDamagedByEnemy;
        Events.OnKilledByEnemy -= OnKilledByEnemy;
        Events.OnDamagedByPhysGrabObject -= OnDamagedByPhysGrabObject;
        Events.OnKilledByPhysGrabObject -= OnKilledByPhysGrabObject;
        Events.OnDamagedByExplosion -= OnDamagedByExplosion;
        Events.OnKilledByExplosion -= OnKilledByExplosion;
        Events.OnDamagedByOther -= OnDamagedByOther;
        Events.OnKilledByOther -= OnKilledByOther;
        // Object.Destroy takes effect at the end of a frame, so the short step below finishes the
        // destruction before the next test.
        _spawned.ForEach(spawned => Object.Destroy(spawned));
        EngineLoop.Step(0.01f);
    }

    private void OnDamagedByEnemy(EnemyParent enemy) => _events.Add("damaged by " + enemy.enemyName);
    private void OnKilledByEnemy(EnemyParent enemy) => _events.Add("killed by " + enemy.enemyName);
    private void OnDamagedByPhysGrabObject(PhysGrabObject item) => _events.Add("damaged by " + item.name);
    private void OnKilledByPhysGrabObject(PhysGrabObject item) => _events.Add("killed by " + item.name);
    /// <summary>
    /// Explosion events carry the metadata of the object that exploded; the tests store the owner
    /// under "owner".
    /// </summary>
    private void OnDamagedByExplosion(com.github.valrovia.MetadataUtils.Objects.Metadata metadata) => _events.Add("damaged by explosion of " + metadata.Get<string>("owner"));
    private void OnKilledByExplosion(com.github.valrovia.MetadataUtils.Objects.Metadata metadata) => _events.Add("killed by explosion of " + metadata.Get<string>("owner"));
    private void OnDamagedByOther(HurtCollider hurtCollider) => _events.Add("damaged by other " + hurtCollider.name);
    private void OnKilledByOther(HurtCollider hurtCollider) => _events.Add("killed by other " + hurtCollider.name);

    /// <summary>
    /// Registers the component's object for cleanup and returns the component, so spawning and
    /// tracking fit in one expression.
    /// </summary>
    private T Spawned<T>(T component) where T : Component
    {
        _spawned.Add(component.gameObject);
        return component;
    }

    private EnemyParent Enemy(string name, Vector3 position) => Spawned(StandInWorld.SpawnEnemy(name, position));

    [Fact]
    public void LoadsAfterMetadataUtilsAndPatchesTheGamesHurtCalls()
    {
        int metadataUtils = Loader.Log.FindIndex(line => line.Contains("Loading [MetadataUtils"));
        int tracker = Loader.Log.FindIndex(line => line.Contains("Loading [PlayerDamageTracker"));
        // InRange requires MetadataUtils to have been found (not -1) and to have loaded no later
        // than the tracker.
        Assert.InRange(metadataUtils, 0, tracker);
        // HurtCollider, PlayerTumble, the impact detector, PlayerHealth.Heal and SemiFunc.
        Assert.True(HurtPatcher.TranspilersCreated >= 5);
        // The log line reports the same number of transpilers the patcher counted.
        Assert.Contains(Loader.Log, line => line.EndsWith($"Created {HurtPatcher.TranspilersCreated} transpilers."));
    }

    [Fact]
    public void AnEnemysColliderHurtRaisesDamagedByEnemy()
    {
        Enemy("Huntsman", Vector3.zero);

        EngineLoop.Step(0.02f);

        Assert.Equal(new[] { "damaged by Huntsman" }, _events);
        // One step of contact is expected to leave the player at 90 health.
        Assert.Equal(90, _player.playerHealth.health);
    }

    [Fact]
    public void AKillRaisesTheDamagedThenTheKilledEvent()
    {
        // At 5 health the anvil's hit kills, so both events fire in order.
        _player.playerHealth.health = 5;
        Spawned(StandInWorld.SpawnPhysObject("Anvil", Vector3.zero, harmful: true));

        EngineLoop.Step(0.02f);

        Assert.Equal(new[] { "damaged by Anvil", "killed by Anvil" }, _events);
        Assert.True(_player.deadSet);
    }

    [Fact]
    public void AnExplosionIsTracedToTheMetadataOfTheObjectThatExploded()
    {
        // The barrel is parked far away, so only the explosion spawned at the origin reaches the
        // player, and it is credited through the barrel's metadata.
        PhysGrabObject barrel = Spawned(StandInWorld.SpawnPhysObject("Barrel", s_Far, explosive: true));
        barrel.GetOrCreateMetadata().Set("owner", "viewer");

        barrel.GetComponent<ParticleScriptExplosion>().Spawn(Vector3.zero, 2f, 20, 0);
        EngineLoop.Step(0.02f);

        Assert.Equal(new[] { "damaged by explosion of viewer" }, _events);
    }

    [Fact]
    public void AColliderWithNothingAttributableRaisesDamagedByOther()
    {
        // A spike trap is neither an enemy, a physics object nor an explosion, so it is reported
        // as other, by its collider's name.
        Spawned(StandInWorld.SpawnTrap(Vector3.zero));

        EngineLoop.Step(0.02f);

        Assert.Equal(new[] { "damaged by other Spike Trap" }, _events);
    }

    [Fact]
    public void HealsAndHurtsWithoutACallerRaiseNothing()
    {
        _player.playerHealth.Heal(0);
        SemiFunc.PlayerFellOutOfLevel(_player, 30);
        _player.playerHealth.Heal(10);

        Assert.Empty(_events);
        // The fall takes 30 and the heal gives back 10, leaving 80, and none of these calls raises
        // an event.
        Assert.Equal(80, _player.playerHealth.health);
    }

    [Fact]
    public void ATumbleLandingIsCreditedToTheEnemyWhoseImpactIsAtMostFiveSecondsOld()
    {
        // A trap's hurt just before does not credit the landing a second time.
        HurtCollider trap = Spawned(StandInWorld.SpawnTrap(Vector3.zero));
        EngineLoop.Step(0.02f);
        trap.transform.position = s_Far;
        _player.tumble.TumbleSet(true);
        EnemyParent enemy = Enemy("Trudge", new Vector3(2f, 0f, 0f));
        EngineLoop.Step(0.02f);
        enemy.transform.position = s_Far;
        _player.tumble.TumbleSet(false);
        // The trap's hurt and Trudge's push each appear once; the trap line is then dropped,
        // leaving only credited hurts.
        Assert.Equal(new[] { "damaged by other Spike Trap", "damaged by Trudge" }, _events);
        _events.RemoveAt(0);

        // An object's impact is credited to the enemy while its impact is recent, then no longer.
        PhysGrabObject crate = Spawned(StandInWorld.SpawnPhysObject("Crate", s_Far));
        // The crate lands 2 s after Trudge's push, within the window, and is credited to Trudge.
        // It lands again 4 s later, 6 s in all, which is past the window, and no further event is
        // expected.
        foreach (float wait in new[] { 2f, 4f })
        {
            EngineLoop.Run(wait);
            _player.tumble.TumbleSet(true);
            crate.transform.position = Vector3.zero;
            EngineLoop.Step(0.02f);
            crate.transform.position = s_Far;
            _player.tumble.TumbleSet(false);
        }

        Assert.Equal(new[] { "damaged by Trudge", "damaged by Trudge" }, _events);
        Assert.Equal(60, _player.playerHealth.health);
    }

    [Theory]
    [InlineData(true, "damaged by Headman")]
    [InlineData(false, "damaged by Trudge")]
    public void AnUnattributedHurtReplaysTheMoreRecentOfTheLastCallerAndTheLastImpact(bool impactFirst, string expected)
    {
        EnemyParent biter = Enemy("Headman", s_Far);
        // The Headman's own collider is disabled, so it hurts only through its impact detector,
        // set here to 5 damage.
        biter.GetComponentInChildren<PhysGrabObjectImpactDetector>().playerHurtDamage = 5;
        biter.GetComponentInChildren<HurtCollider>().gameObject.SetActive(false);
        EnemyParent pusher = Enemy("Trudge", s_Far);
        void Bite() => Touch(biter);
        void Push()
        {
            _player.tumble.TumbleSet(true);
            Touch(pusher);
        }

        (impactFirst ? (Action)Push : Bite)();
        EngineLoop.Run(1.1f);
        _player.tumble.TumbleSet(false);
        (impactFirst ? (Action)Bite : Push)();
        EngineLoop.Run(1.1f);
        _events.Clear();
        // The trap's hurt has nothing to credit it to, so the tracker replays the later of the two
        // earlier hurts: the Headman when the bite came last, the Trudge when the push did.
        Spawned(StandInWorld.SpawnTrap(Vector3.zero));
        EngineLoop.Step(0.02f);

        Assert.Equal(new[] { expected }, _events);
    }

    /// <summary>
    /// Moves the enemy 2 units from the player for one step, then parks it far away.
    /// </summary>
    private static void Touch(EnemyParent enemy)
    {
        enemy.transform.position = new Vector3(2f, 0f, 0f);
        EngineLoop.Step(0.02f);
        enemy.transform.position = s_Far;
    }
}
