/*
 * Text-to-speech voice providers, with Unknown set to -1 for an unrecognized service.
 */
namespace com.github.valrovia.TwitchTrolling.TTS.Voices
{
    public enum VoiceService
    {
        Unknown = -1,
        Streamlabs,
        LazyPy,
        TTSMonster
    }
}
