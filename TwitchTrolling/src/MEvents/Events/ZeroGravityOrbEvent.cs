/*
 * Spawns an orb item at the target player, forces it active for a configured time, and can attach
 * a component that levitates or tumbles whatever enters its radius. Execute spawns the orb and
 * starts ActivateCoroutine, which sets the radius, drains nothing from the battery, turns the orb
 * on, adds ZeroGravityOrbLevitation, then destroys the orb after Duration. Execute also schedules
 * the audio, because Initialize turns off the automatic main clip: the main clip plays first and
 * the looping music follows. If music is already playing, the music simply restarts on the new
 * orb. The shared _musicCoroutine keeps at most one music timer running.
 */
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Patches;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using REPOLib.Modules;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MEvents.Events
{
    [MEventRegister]
    internal class ZeroGravityOrbEvent : MEvent
    {

        /// <summary>
        /// Added to an active orb; on each physics step it compares the targets in range with the
        /// ones already tracked and starts an effect only for newcomers.
        /// </summary>
        public class ZeroGravityOrbLevitation : MonoBehaviour
        {
            public const float DefaultDuration = 4f;
            public const float DefaultForce = 10f;
            public const bool DefaultTumblePlayer = true;
            public const float DefaultEnemyStunDuration = 5f;

            /// <summary>
            /// ActivateCoroutine overwrites these from config right after AddComponent.
            /// </summary>
            public float Duration = DefaultDuration;
            public float Force = DefaultForce;
            public bool TumblePlayer = DefaultTumblePlayer;
            public float EnemyStunDuration = DefaultEnemyStunDuration;

            private ItemOrb _itemOrb;
            /// <summary>
            /// The targets currently in range; the levitation coroutines stop as soon as their
            /// target is dropped from these lists.
            /// </summary>
            private List<PlayerAvatar> _playerAvatars = [];
            private List<PhysGrabObject> _physGrabObjects = [];

            /// <summary>
            /// Makes players rise faster than plain objects, since a player's body is heavier to
            /// lift.
            /// </summary>
            private float _playerForceMultiplier = 3f;

            private void Start()
            {
                _itemOrb = GetComponent<ItemOrb>();
            }

            private void FixedUpdate()
            {
                // Nothing is tracked while the orb is switched off, and the lists keep their last
                // contents until it is on again.
                if (!_itemOrb.itemActive) return;

                UpdateTargetsInRange(transform.position, _itemOrb.orbRadius);
            }

            private void UpdateTargetsInRange(Vector3 position, float radius)
            {
                var playerAvatars = SemiFunc.PlayerGetAllPlayerAvatarWithinRange(radius, position);
                var physGrabObjects = SemiFunc.PhysGrabObjectGetAllWithinRange(radius, position);

                // Drops targets that left the radius first, so a target that leaves and then comes
                // back is handled again as a new entry.
                _playerAvatars.RemoveAll(_playerAvatars.GetMissingFrom(playerAvatars));
                _physGrabObjects.RemoveAll(_physGrabObjects.GetMissingFrom(physGrabObjects));

                foreach (var playerAvatar in playerAvatars)
                {
                    // Only a newly added entry triggers its handler, so a target standing in range
                    // gets the effect once, not on every step.
                    if (_playerAvatars.AddSingleInstance(playerAvatar))
                    {
                        HandleTargetInRange(playerAvatar);
                    }
                }

                foreach (var physGrabObject in physGrabObjects)
                {
                    if (_physGrabObjects.AddSingleInstance(physGrabObject))
                    {
                        HandleTargetInRange(physGrabObject);
                    }
                }
            }

            private void HandleTargetInRange(PlayerAvatar playerAvatar)
            {
                // Tumbling replaces the levitation coroutine for players.
                if (TumblePlayer)
                {
                    PlayerHelper.PlayerTumble(playerAvatar, 2f);
                    return;
                }

                StartCoroutine(LevitatePlayerCoroutine(playerAvatar));
            }

            private IEnumerator LevitatePlayerCoroutine(PlayerAvatar playerAvatar)
            {
                // Only the local player's own controller is moved, so each client levitates
                // itself.
                if (!playerAvatar.isLocal || PlayerController.instance == null) yield break;

                // With the default Force of 10, this is 10 × 3 × 3 = 90.
                var force = Force * _playerForceMultiplier * 3f;

                // Wait for next physics update
                yield return new WaitForFixedUpdate();

                var rigidbody = PlayerController.instance.rb;
                float timer = 0f;

                while (timer < Duration)
                {
                    yield return new WaitForFixedUpdate();

                    timer += Time.fixedDeltaTime;

                    // Ends early when the player leaves the radius or the rigidbody is gone, and
                    // the timer limits the loop to Duration seconds.
                    if (rigidbody == null || !_playerAvatars.Contains(playerAvatar)) break;

                    // Gravity is suppressed only in short 0.1 s windows that each step renews, so
                    // it comes back soon after the loop stops.
                    PlayerController_Patches.OverrideGravity(0f, TimeSpan.FromSeconds(0.1f));
                    LevitateRigidbody(rigidbody, force);
                }

                // Gives 1.5 s of zero gravity after levitation ends.
                PlayerController_Patches.OverrideGravity(0f, TimeSpan.FromSeconds(1.5f));
            }

            private void HandleTargetInRange(PhysGrabObject physGrabObject)
            {
                StartCoroutine(LevitatePhysObjectCoroutine(physGrabObject));

                // A stun duration of 0 turns stunning off while levitation still applies.
                if (EnemyStunDuration > 0f)
                {
                    StunEnemy(physGrabObject);
                }
            }

            private void StunEnemy(PhysGrabObject physGrabObject)
            {
                if (physGrabObject == null || !physGrabObject.isEnemy) return;

                if (!physGrabObject.TryGetComponent<EnemyRigidbody>(out var enemyRigidbody)) return;
                var enemy = enemyRigidbody.enemy;

                // Ducks are added to the patch's bypass list before the stun is set.
                if (enemy.TryGetComponent<EnemyDuck>(out var enemyDuck))
                {
                    EnemyDuck_Patches.DucksToBypassStunAggroOnce.AddSingleInstance(enemyDuck);
                }
                
                // Stuns the enemy for EnemyStunDuration seconds.
                enemy.StateStunned.Set(EnemyStunDuration);
            }

            private IEnumerator LevitatePhysObjectCoroutine(PhysGrabObject physGrabObject)
            {
                if (physGrabObject == null) yield break;

                float timer = 0f;

                while (timer < Duration)
                {
                    yield return new WaitForFixedUpdate();

                    timer += Time.fixedDeltaTime;

                    // Stops when the object is destroyed or leaves the radius.
                    if (physGrabObject == null || !_physGrabObjects.Contains(physGrabObject)) break;

                    LevitatePhysObject(physGrabObject);
                }
            }

            private void LevitatePhysObject(PhysGrabObject physGrabObject)
            {
                if (physGrabObject == null) return;

                float force = Force;

                // Objects carrying PlayerTumble get the player multiplier, so the default force of
                // 10 becomes 30.
                if (physGrabObject.TryGetComponent<PlayerTumble>(out _))
                {
                    force *= _playerForceMultiplier;
                }

                LevitateRigidbody(physGrabObject.rb, force);
            }

            private void LevitateRigidbody(Rigidbody rigidbody, float force)
            {
                // Kinematic bodies ignore forces, so they are skipped.
                if (rigidbody == null || rigidbody.isKinematic) return;

                // Scales by the step length; at a 0.02 s step with force 90, each step adds an
                // upward force of 1.8.
                rigidbody.AddForce(Vector3.up * Time.fixedDeltaTime * force, ForceMode.Force);
                rigidbody.AddTorque(Vector3.up * Time.fixedDeltaTime * 0.2f, ForceMode.Force);
                rigidbody.AddTorque(Vector3.left * Time.fixedDeltaTime * 0.1f, ForceMode.Force);
                // Damps horizontal velocity while keeping vertical speed, so targets rise without
                // drifting sideways; at a 0.02 s step, each step moves 4% of the way toward zero.
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, new Vector3(0f, rigidbody.velocity.y, 0f), Time.fixedDeltaTime * 2f);
            }
        }

        public override string Name => "Zero Gravity Orb";
        public override bool EnabledByDefault => true;
        public override int DefaultBitsPrice => 195;
        public override int DefaultEventSFXVolume => 200;
        public ConfigEntry<float> Duration { get; private set; }
        public ConfigEntry<float> Radius { get; private set; }
        public ConfigEntry<bool> Levitation { get; private set; }
        public ConfigEntry<float> LevitationDuration { get; private set; }
        public ConfigEntry<float> LevitationForce { get; private set; }
        public ConfigEntry<bool> LevitationTumblePlayer { get; private set; }
        public ConfigEntry<float> LevitationEnemyStunDuration { get; private set; }

        private Item _item;
        private AudioPlayerFactory _musicAudioPlayerFactory;
        private Coroutine _musicCoroutine;

        public override void Initialize()
        {
            // Execute plays the main clip itself, so that the music can be timed after it.
            AutoPlayMainAudioClip = false;
        }

        protected override void RegisterConfigs(ConfigFile configFile)
        {
            Duration = ConfigHelper.Bind(ConfigSection, "Duration", 30f, "", acceptableValues: new AcceptableValueRange<float>(1f, 300f));
            Radius = ConfigHelper.Bind(ConfigSection, "Radius", 10f, "", acceptableValues: new AcceptableValueRange<float>(2f, 50f));
            Levitation = ConfigHelper.Bind(ConfigSection, "Levitation", true, "");
            // The levitation defaults come from the component's constants, so the config and the
            // component start from the same values.
            LevitationDuration = ConfigHelper.Bind(ConfigSection, "LevitationDuration", ZeroGravityOrbLevitation.DefaultDuration, "", acceptableValues: new AcceptableValueRange<float>(0f, 60f));
            LevitationForce = ConfigHelper.Bind(ConfigSection, "LevitationForce", ZeroGravityOrbLevitation.DefaultForce, "", acceptableValues: new AcceptableValueRange<float>(1f, 100f));
            LevitationTumblePlayer = ConfigHelper.Bind(ConfigSection, "LevitationTumblePlayer", ZeroGravityOrbLevitation.DefaultTumblePlayer, "");
            LevitationEnemyStunDuration = ConfigHelper.Bind(ConfigSection, "LevitationEnemyStunDuration", ZeroGravityOrbLevitation.DefaultEnemyStunDuration, "", acceptableValues: new AcceptableValueRange<float>(0f, 60f));
        }

        protected override void Execute(ViewerData viewerData, PlayerAvatar targetPlayerAvatar)
        {
            _item ??= ItemHelper.GetItemByName(Name);

            var playerTransform = targetPlayerAvatar.transform;
            // The orb spawns slightly above the target's feet, with a random rotation.
            var spawnPosition = playerTransform.position + (Vector3.up * 0.25f);
            var spawnedObject = Items.SpawnItem(_item, spawnPosition, UnityEngine.Random.rotation);

            if (spawnedObject.TryGetComponent<ItemOrb>(out var itemOrb))
            {
                StartCoroutine(ActivateCoroutine(itemOrb));
            }

            // Without an SFX entry, the orb still runs, just with no audio.
            if (EventSFX == null) return;

            if (_musicAudioPlayerFactory == null)
            {
                _musicAudioPlayerFactory = new()
                {
                    UseMode = AudioPlayerFactory.AudioUseMode.Reuse,
                    Volume = 0.75f,
                };
            }

            // The factory reuses its player, so when music is already playing it restarts on the
            // new orb for the full Duration and no main clip plays.
            if (_musicAudioPlayerFactory.IsPlaying)
            {
                PlayMusic(spawnedObject.transform, TimeSpan.FromSeconds(Duration.Value));
            }
            else if (EventSFX.MainSFX != null)
            {
                PlayMainAudioClip(targetPlayerAvatar);

                // Music starts when the main clip ends and fills the rest of the duration; with
                // Duration 30 and a 4 s clip, it plays for 26 s.
                StartCoroutine(Utils.InvokeAfterDuration_Coroutine(TimeSpan.FromSeconds(EventSFX.MainSFX.Length), () =>
                {
                    PlayMusic(spawnedObject.transform, TimeSpan.FromSeconds(Duration.Value - EventSFX.MainSFX.Length));
                }));
            }
        }

        private IEnumerator ActivateCoroutine(ItemOrb itemOrb)
        {
            // Set before the one-frame wait, so the radius is in place when the orb starts.
            itemOrb.orbRadius = Radius.Value;

            // Waits a frame so the item's components finish setting up.
            yield return null;

            if (itemOrb == null) yield break;

            itemOrb.itemBattery.isUnchargable = true;
            // Multiplies the remaining battery by 100, so the orb does not run out during the
            // event.
            itemOrb.itemBattery.batteryLife *= 100f;
            itemOrb.itemBattery.batteryLifeInt *= 100;
            // A very long grab-disable timer keeps players from picking the orb up.
            itemOrb.physGrabObject.grabDisableTimer = 1000f;

            // Removing the equippable means the orb cannot be put into an inventory.
            UnityEngine.Object.Destroy(itemOrb.itemEquippable);

            ToggleItem(itemOrb.itemToggle, true);

            // With Levitation off, the orb runs without the target-handling component.
            if (Levitation.Value)
            {
                var zeroGravityOrbLevitation = itemOrb.gameObject.AddComponent<ZeroGravityOrbLevitation>();

                zeroGravityOrbLevitation.Duration = LevitationDuration.Value;
                zeroGravityOrbLevitation.Force = LevitationForce.Value;
                zeroGravityOrbLevitation.TumblePlayer = LevitationTumblePlayer.Value;
                zeroGravityOrbLevitation.EnemyStunDuration = LevitationEnemyStunDuration.Value;
            }

            // The orb lives for Duration seconds after activation, then it is removed if it still
            // exists.
            yield return new WaitForSeconds(Duration.Value);

            if (itemOrb == null) yield break;

            itemOrb.physGrabObject.DestroyPhysGrabObject();
        }

        private void PlayMusic(Transform parentTransform, TimeSpan duration)
        {
            // Only one music timer is kept; starting new music cancels the old timer so it cannot
            // stop the new playback early.
            if (_musicCoroutine != null)
            {
                StopCoroutine(_musicCoroutine);
            }

            _musicCoroutine = StartCoroutine(PlayMusicCoroutine(parentTransform, duration));
        }

        private IEnumerator PlayMusicCoroutine(Transform parentTransform, TimeSpan duration)
        {
            if (EventSFX == null) yield break;

            if (!EventSFX.TryGetAdditionalAudioClip("Music", out var audioClip)) yield break;

            // The hearing range follows the radius but is at least 15; a radius of 2 gives 15, and
            // a radius of 10 gives 20.
            _musicAudioPlayerFactory.MaxDistance = Mathf.Max(Radius.Value + 10f, 15f);

            // Plays the "Music" clip attached to the orb, stops it after the given duration, and
            // then clears the stored coroutine.
            _musicAudioPlayerFactory.Play(audioClip, parentTransform, true);

            yield return new WaitForSeconds((float)duration.TotalSeconds);

            _musicAudioPlayerFactory.Stop();

            _musicCoroutine = null;
        }

        protected override int? GetSpawnCount()
        {
            // Each execution spawns a single orb.
            return 1;
        }
    }
}
