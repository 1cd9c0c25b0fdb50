/*
 * Defines the shared lifecycle for bits-triggered events: each subclass supplies a name, defaults
 * and an Execute body, and this base binds its config, matches incoming bit amounts and runs the
 * event. InitializeInternal must run before IsMatch, ExecuteEvent or GetEffectPayload, because
 * those read the ConfigEntry properties it assigns. ExecuteEvent is the only entry point that
 * wraps the subclass Execute: it checks host authority, prepares the audio factory, optionally
 * plays the main clip and posts the on-screen message. Any exception thrown along that path is
 * caught, logged and reported as a red message instead of propagating.
 */
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using com.github.valrovia.TwitchTrolling.Website;
using com.github.valrovia.TwitchTrolling.Website.Objects;
using System;
using System.Collections;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MEvents.BaseEvents
{
    public abstract class MEvent
    {
        private MEventSFX _eventSFX;

        public abstract string Name { get; }
        public abstract bool EnabledByDefault { get; }
        public abstract int DefaultBitsPrice { get; }
        public abstract int DefaultEventSFXVolume { get; }
        /// <summary>
        /// Gives every config key of an event its own section; for example, a Name of "Rubber Duck"
        /// yields "Event: Rubber Duck", which subclasses also use in RegisterConfigs.
        /// </summary>
        public string ConfigSection => "Event: " + Name;
        public ConfigEntry<bool> Enabled { get; private set; }
        public ConfigEntry<int> BitsPrice { get; private set; }
        public ConfigEntry<int> EventSFXVolume { get; private set; }
        /// <summary>
        /// Copied into the AudioPlayerFactory by CreateAudioPlayerFactory, so a change only takes
        /// effect for factories created afterwards.
        /// </summary>
        protected float Volume = 1f;
        protected AudioPlayerFactory AudioPlayerFactory;
        protected MEventSFX EventSFX
        {
            get
            {
                // Resolved lazily on first access; if the lookup returns null, the field stays
                // null and the lookup runs again on the next access.
                _eventSFX ??= GetEventSFX();
                return _eventSFX;
            }
            private set => _eventSFX = value;
        }
        /// <summary>
        /// When true, ExecuteEvent plays the main clip right after Execute; a subclass clears it to
        /// decide the timing itself.
        /// </summary>
        protected bool AutoPlayMainAudioClip = true;

        public bool IsMatch(int bitsPrice)
        {
            // A disabled event never matches, and the price must equal the bits exactly, so 255
            // bits does not trigger an event priced at 256.
            if (!Enabled.Value) return false;

            return BitsPrice.Value == bitsPrice;
        }

        internal void InitializeInternal(ConfigFile configFile)
        {
            Enabled = ConfigHelper.Bind(ConfigSection, "Enabled", EnabledByDefault, "Enable or disable this event.");
            // BepInEx clamps the price to 1–1000 and the SFX volume to 100–500, which is a
            // percentage turned into a 1.0–5.0 multiplier by HandleEventSFXVolumeChanged.
            BitsPrice = ConfigHelper.Bind(ConfigSection, "BitsPrice", DefaultBitsPrice, "Bits required to trigger this event.", acceptableValues: new AcceptableValueRange<int>(1, 1000));
            EventSFXVolume = ConfigHelper.Bind(ConfigSection, "EventSFXVolume", DefaultEventSFXVolume, "The volume of the event sfx.", acceptableValues: new AcceptableValueRange<int>(100, 500));

            // Changing the enabled state or the price refreshes the page, so the listed effects
            // stay in step with the config.
            Enabled.SettingChanged += (_, _) => PageManager.UpdatePage();
            BitsPrice.SettingChanged += (_, _) => PageManager.UpdatePage();

            EventSFXVolume.SettingChanged += (_, _) => HandleEventSFXVolumeChanged();

            // Applies the stored volume once at startup, because SettingChanged fires only on
            // later edits.
            HandleEventSFXVolumeChanged();

            // Initialize runs before RegisterConfigs, so a subclass can set flags there before it
            // binds its own entries.
            Initialize();

            RegisterConfigs(configFile);
        }

        public virtual void Initialize()
        {

        }

        protected virtual void RegisterConfigs(ConfigFile configFile)
        {

        }

        public bool ExecuteEvent(ViewerData viewerData, PlayerAvatar targetPlayerAvatar, string overrideReason = null)
        {
            return ExecuteEvent(viewerData, targetPlayerAvatar, BitsPrice.Value, overrideReason);
        }

        public bool ExecuteEvent(ViewerData viewerData, PlayerAvatar targetPlayerAvatar, int bitsPaid, string overrideReason = null)
        {
            try
            {
                // The throw happens inside the try, so a non-host call ends up in the catch below
                // and returns false rather than surfacing the exception.
                if (!SemiFunc.IsMasterClientOrSingleplayer())
                {
                    throw new UnauthorizedAccessException("Only the master client (host) can execute events.");
                }

                // Created before Execute so the subclass body can use AudioPlayerFactory straight
                // away.
                AudioPlayerFactory ??= CreateAudioPlayerFactory();

                Execute(viewerData, targetPlayerAvatar);

                if (AutoPlayMainAudioClip)
                {
                    PlayMainAudioClip(targetPlayerAvatar);
                }

                // A non-empty reason replaces the bits amount in the shown message.
                if (!string.IsNullOrEmpty(overrideReason))
                {
                    MessageManager.Instance?.ShowExecuteMEventMessage(viewerData, this, overrideReason);
                }
                else
                {
                    MessageManager.Instance?.ShowExecuteMEventMessage(viewerData, this, bitsPaid);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError($"MEvent: Failed to trigger event '{Name}'. {ex}");
                MessageManager.Instance?.ShowMessage($"Failed to trigger event '{Name}'", new MessageSettings(null, Color.red));
                return false;
            }
        }

        protected abstract void Execute(ViewerData viewerData, PlayerAvatar targetPlayerAvatar);

        protected void PlayMainAudioClip(PlayerAvatar targetPlayerAvatar)
        {
            // Skips playback silently when the event has no SFX entry or the entry has no main
            // clip.
            if (EventSFX == null) return;

            var audioClip = EventSFX.MainAudioClip;

            if (audioClip == null) return;

            AudioPlayerFactory ??= CreateAudioPlayerFactory();

            // The clip is attached to the target's local camera transform, so targetPlayerAvatar
            // and its localCamera must be set.
            AudioPlayerFactory.Play(audioClip, targetPlayerAvatar.localCamera.transform);
        }

        protected virtual MEventSFX GetEventSFX()
        {
            return MEventManager.GetEventSFX(Name);
        }

        protected virtual AudioPlayerFactory CreateAudioPlayerFactory()
        {
            return new()
            {
                Volume = Volume,
            };
        }

        private void HandleEventSFXVolumeChanged()
        {
            if (EventSFX == null || EventSFX.MainSFX == null) return;

            // Converts the percentage to a multiplier, for example 200 gives 2.0.
            EventSFX.MainSFX.VolumeMultiplier = (EventSFXVolume.Value * 0.01f);
        }

        public EffectPayload GetEffectPayload()
        {
            return new EffectPayload
            {
                Type = EffectType.Event,
                Name = Name,
                IsEnabled = Enabled.Value,
                SpawnCount = GetSpawnCount(),
                BitPrice = BitsPrice.Value
            };
        }

        protected abstract int? GetSpawnCount();

        protected Coroutine StartCoroutine(IEnumerator routine)
        {
            // MEvent is not a MonoBehaviour, so its coroutines run on the shared CoroutineRunner.
            return CoroutineRunner.Start(routine);
        }

        protected void StopCoroutine(Coroutine routine)
        {
            CoroutineRunner.Stop(routine);
        }

        protected void ToggleItem(ItemToggle itemToggle, bool value)
        {
            if (itemToggle == null) return;

            // Falls back to -1 when there is no local player avatar or it has no photon view.
            int playerId = -1;

            if (PlayerAvatar.instance != null &&
                PlayerAvatar.instance.photonView != null)
            {
                playerId = PlayerAvatar.instance.photonView.ViewID;
            }

            itemToggle.ToggleItem(value, playerId);
        }
    }
}
