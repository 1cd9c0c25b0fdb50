// Stand-in for Unity's audio: AudioClip keeps its samples in memory; AudioSource plays a clip for
// the clip's length of game time. The speakers' part is a static event raised with each play.
using System;

namespace UnityEngine;

public sealed class AudioClip : Object
{
    private float[] _data;

    public int samples { get; private set; }
    public int channels { get; private set; }
    public int frequency { get; private set; }
    public float length => frequency == 0 ? 0f : (float)samples / frequency;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
    {
        return new AudioClip
        {
            name = name,
            samples = lengthSamples,
            channels = channels,
            frequency = frequency,
            _data = new float[lengthSamples * channels],
        };
    }

    public bool GetData(float[] data, int offsetSamples)
    {
        System.Array.Copy(_data, offsetSamples * channels, data, 0, System.Math.Min(data.Length, _data.Length - offsetSamples * channels));
        return true;
    }

    public bool SetData(float[] data, int offsetSamples)
    {
        System.Array.Copy(data, 0, _data, offsetSamples * channels, System.Math.Min(data.Length, _data.Length - offsetSamples * channels));
        return true;
    }
}

public class AudioSource : Behaviour
{
    private float _startTime;
    private bool _playing;

    public AudioClip clip;
    public float volume = 1f;
    public bool loop;
    public float maxDistance = 500f;

    /// <summary>
    /// The speakers' part: raised when a source starts playing.
    /// </summary>
    public static event Action<AudioSource> Played;

    public bool isPlaying => _playing && clip != null && gameObject.activeInHierarchy && (loop || Time.time < _startTime + clip.length);

    public void Play()
    {
        _playing = true;
        _startTime = Time.time;
        Played?.Invoke(this);
    }

    public void Stop()
    {
        _playing = false;
    }
}
