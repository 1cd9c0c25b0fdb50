/*
 * Turns text into an AudioClip. RequestAudio resolves the voice by name and starts a coroutine on
 * CoroutineRunner. The coroutine posts the voice and text as a form, reads speak_url from the JSON
 * reply, downloads that URL as WAV and passes the clip to the callback. An unknown voice calls
 * back with null straight away; every other outcome arrives later on the main thread, with null on
 * any failed stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.TTS.Voices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace com.github.valrovia.TwitchTrolling.TTS
{
    /// <summary>
    /// Speech from the voice's service: the text is posted to its speak URL, which answers with the
    /// URL of the spoken audio, loaded as a clip.
    /// </summary>
    internal static class TextToSpeech
    {
        public const string StreamlabsSpeakUrl = "https://streamlabs.com/polly/speak";

        /// <summary>
        /// Names are matched ignoring case, so "brian" finds this voice.
        /// </summary>
        public static readonly List<MTTSVoice> Voices =
        [
            new MTTSVoice("Brian", VoiceService.Streamlabs)
        ];

        public static bool TryGetVoiceByName(string name, out MTTSVoice voice)
        {
            voice = Voices.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            return voice != null;
        }

        /// <summary>
        /// The callback gets the clip, or null when the voice is unknown or a request fails.
        /// </summary>
        public static void RequestAudio(string voiceName, string text, Action<AudioClip> callback)
        {
            if (!TryGetVoiceByName(voiceName, out MTTSVoice voice))
            {
                // Unlike the coroutine paths, this callback runs before RequestAudio returns.
                callback?.Invoke(null);
                return;
            }

            CoroutineRunner.Start(RequestAudio_Coroutine(voice, text, callback));
        }

        private static IEnumerator RequestAudio_Coroutine(MTTSVoice voice, string text, Action<AudioClip> callback)
        {
            // EscapeDataString percent-encodes characters that would break the form: "a&b=c"
            // becomes "a%26b%3Dc", so the text cannot add fields.
            string form = $"voice={Uri.EscapeDataString(voice.Name)}&text={Uri.EscapeDataString(text)}";

            using var request = new UnityWebRequest(StreamlabsSpeakUrl, "POST");
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(form));
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");

            // The coroutine resumes here even when the request failed. The parse below then
            // usually throws, and the catch handles it.
            yield return request.SendWebRequest();

            string speakUrl = null;

            try
            {
                JObject response = JObject.Parse(request.downloadHandler.text);
                // If success is not true, speakUrl stays null and the check below reports the
                // failure.
                speakUrl = response.Value<bool>("success") ? response.Value<string>("speak_url") : null;
            }
            catch (Exception ex)
            {
                Logger.LogError($"TextToSpeech: Failed to parse the speak response. {ex.Message}");
            }

            // Both a transport error and a reply without a speak URL end here.
            if (request.result != UnityWebRequest.Result.Success || string.IsNullOrEmpty(speakUrl))
            {
                Logger.LogError($"TextToSpeech: Failed to request speech from {voice.VoiceService}. {request.error}");
                callback?.Invoke(null);
                yield break;
            }

            using var audioRequest = UnityWebRequestMultimedia.GetAudioClip(speakUrl, AudioType.WAV);

            yield return audioRequest.SendWebRequest();

            if (audioRequest.result != UnityWebRequest.Result.Success)
            {
                Logger.LogError($"TextToSpeech: Failed to load speech audio. {audioRequest.error}");
                callback?.Invoke(null);
                yield break;
            }

            // GetContent decodes the downloaded WAV data into a clip.
            callback?.Invoke(DownloadHandlerAudioClip.GetContent(audioRequest));
        }
    }
}
