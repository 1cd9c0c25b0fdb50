using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Helpers;

/// <summary>
/// Plays clips on audio sources placed under a parent. With Reuse one source is kept and moved for
/// each play; otherwise each play gets its own source, removed once the clip ends.
/// </summary>
public class AudioPlayerFactory
{
    public enum AudioUseMode
    {
        New,
        Reuse
    }

    public float Volume { get; set; } = 1f;
    public float MaxDistance { get; set; } = 500f;
    public AudioUseMode UseMode { get; set; } = AudioUseMode.New;

    private AudioSource _audioSource;

    public bool IsPlaying => _audioSource != null && _audioSource.isPlaying;

    /// <summary>
    /// Without a parent the source goes into the plugin manager's audio container.
    /// </summary>
    public AudioSource Play(AudioClip audioClip, Transform parent, bool loop = false)
    {
        if (audioClip == null)
        {
            return null;
        }

        parent ??= PluginManager.Instance?.AudioPlayerContainerTransform;

        if (UseMode != AudioUseMode.Reuse || _audioSource == null)
        {
            _audioSource = new GameObject("AudioPlayer").AddComponent<AudioSource>();
        }

        _audioSource.transform.SetParent(parent, false);
        _audioSource.clip = audioClip;
        _audioSource.volume = Volume;
        _audioSource.maxDistance = MaxDistance;
        _audioSource.loop = loop;
        _audioSource.Play();

        if (UseMode != AudioUseMode.Reuse && !loop)
        {
            Object.Destroy(_audioSource.gameObject, audioClip.length);
        }

        return _audioSource;
    }

    public void Stop()
    {
        if (_audioSource != null)
        {
            _audioSource.Stop();
        }
    }
}
