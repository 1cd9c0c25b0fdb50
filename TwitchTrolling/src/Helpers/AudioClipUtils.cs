using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Helpers;

internal static class AudioClipUtils
{
    /// <summary>
    /// A new clip with every sample multiplied, clipped to the -1 to 1 range; null stays null.
    /// </summary>
    public static AudioClip ScaleVolume(AudioClip audioClip, float multiplier)
    {
        if (audioClip == null)
        {
            return null;
        }

        float[] samples = new float[audioClip.samples * audioClip.channels];
        audioClip.GetData(samples, 0);

        for (int i = 0; i < samples.Length; i++)
        {
            samples[i] = Mathf.Clamp(samples[i] * multiplier, -1f, 1f);
        }

        AudioClip scaled = AudioClip.Create(audioClip.name, audioClip.samples, audioClip.channels, audioClip.frequency, false);
        scaled.SetData(samples, 0);

        return scaled;
    }
}
