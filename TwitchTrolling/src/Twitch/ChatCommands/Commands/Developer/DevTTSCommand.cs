/*
 * Speaks a developer-supplied message through text-to-speech on the plugin's own audio source.
 * Execute parses the voice (default "Brian"), the message and an amplify factor (default 1.5), and
 * checks the voice exists. It then calls TextToSpeech.RequestAudio with a callback. When a clip
 * arrives, OnClipReady optionally rescales its volume and plays it in place of anything the source
 * is playing.
 */
using TwitchChatAPI.Objects;
using UnityEngine;
using REPOLib.Extensions;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.TTS;

namespace com.github.valrovia.TwitchTrolling.Twitch.ChatCommands.Commands.Developer;

internal class DevTTSCommand : TwitchCommand
{
    public override string Name => "devtts";
    public override bool EnabledByDefault => true;
    public override bool EnableConfigs => false;

    public override void Execute(TwitchMessage twitchMessage, string[] args)
    {
        if (!twitchMessage.User.IsDeveloper())
        {
            return;
        }

        // Without the plugin's TTS audio instance there is nowhere to play the clip, so no audio
        // is requested.
        if (PluginTTSAudio.Instance == null)
        {
            return;
        }

        ParsedArgs parsed = ParsedArgs.Parse(args);
        string voiceName = "Brian";
        string message = parsed.GetPositional(0, "");
        float amplify = 1.5f;

        if (parsed.TryGet("voice", out string val)) voiceName = val;
        if (parsed.TryGet("message", out val)) message = val;
        // "msg" is read after "message", so it wins when both are present.
        if (parsed.TryGet("msg", out val)) message = val;
        if (parsed.TryGetFloat("amplify", out float volume)) amplify = volume;

        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        // An unknown voice name stops the command silently.
        if (!TextToSpeech.TryGetVoiceByName(voiceName, out _))
        {
            return;
        }

        TextToSpeech.RequestAudio(voiceName, message, clip => OnClipReady(clip, amplify));
    }

    /// <summary>
    /// Runs as the RequestAudio callback. It re-checks the audio instance and its source because
    /// these checks happen when the clip arrives, not when it was requested. Execute always passes
    /// the parsed amplify value. Zero means the clip is used unscaled, while the default 1.5 sends
    /// it through AudioClipUtils.ScaleVolume with 1.5.
    /// </summary>
    private void OnClipReady(AudioClip clip, float amplify = 0f)
    {
        if (clip == null)
        {
            return;
        }

        if (PluginTTSAudio.Instance == null)
        {
            return;
        }

        AudioSource audioSource = PluginTTSAudio.Instance.AudioSource;

        if (audioSource == null)
        {
            return;
        }

        if (amplify != 0f)
        {
            clip = Helpers.AudioClipUtils.ScaleVolume(clip, amplify);
        }

        audioSource.FixAudioMixerGroup();

        // Any clip already playing is cut off so the new one replaces it.
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }

        audioSource.clip = clip;
        audioSource.Play();

        Logger.LogInfo("Playing TTS audio", true);
    }
}
