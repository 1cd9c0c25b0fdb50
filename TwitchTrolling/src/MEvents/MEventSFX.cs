/*
 * Serializable sound settings for each event: a main clip plus named additional clips, each with
 * its own volume multiplier. AdvancedSFX hands out its clip rescaled by the multiplier, builds
 * each scaled copy once per multiplier value, and caches it until a new clip is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using com.github.valrovia.TwitchTrolling.Helpers;

namespace com.github.valrovia.TwitchTrolling.MEvents
{
    [Serializable]
    public class MEventSFX
    {
        public string EventName;

        /// <summary>
        /// Data saved under the old field name MainAudioClip still loads into MainSFX.
        /// </summary>
        [FormerlySerializedAs("MainAudioClip")]
        public AdvancedSFX MainSFX;
        public AudioClip MainAudioClip => MainSFX?.AudioClip;


        public AdvancedSFXWithName[] AdditionalSFXList = [];

        public AudioClip GetAdditionalAudioClip(string name)
        {
            // Names are compared ignoring case and the first match wins. The result is null when
            // no entry matches or when the matching entry has no clip.
            return AdditionalSFXList.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.AudioClip;
        }

        public bool TryGetAdditionalAudioClip(string name, out AudioClip audioClip)
        {
            audioClip = GetAdditionalAudioClip(name);
            return audioClip != null;
        }
    }

    [Serializable]
    public class AdvancedSFX
    {
        [SerializeField]
        private AudioClip _audioClip;
        public AudioClip AudioClip
        {
            get => GetAudioClip();
            // Assigning a new clip clears the cache, because the cached scaled copies were made
            // from the previous clip.
            set
            {
                _audioClip = value;
                _cachedAudioClips.Clear();
            }
        }

        [Range(0f, 3f)]
        public float VolumeMultiplier = 1f;

        // Volume, AudioClip
        private readonly Dictionary<float, AudioClip> _cachedAudioClips = new Dictionary<float, AudioClip>();

        private AudioClip GetAudioClip()
        {
            // A multiplier of exactly 1 returns the stored clip directly, with no copy and no
            // cache entry.
            if (VolumeMultiplier == 1f)
            {
                return _audioClip;
            }

            // The cache is keyed by multiplier value, so 0.5 and 2 each keep their own scaled
            // copy. Changing VolumeMultiplier at runtime adds a new entry and leaves the old ones
            // in place.
            if (_cachedAudioClips.TryGetValue(VolumeMultiplier, out AudioClip cachedAudioClip))
            {
                return cachedAudioClip;
            }

            var audioClip = AudioClipUtils.ScaleVolume(_audioClip, VolumeMultiplier);
            _cachedAudioClips[VolumeMultiplier] = audioClip;

            return audioClip;
        }

        /// <summary>
        /// Both properties go through the AudioClip getter, so the first read after a multiplier
        /// change can trigger a scaling pass.
        /// </summary>
        public bool HasAudioClip => AudioClip != null;
        public float Length => AudioClip?.length ?? 0f;
    }

    [Serializable]
    public class AdvancedSFXWithName : AdvancedSFX
    {
        public string Name;
    }
}
