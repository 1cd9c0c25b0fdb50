namespace com.github.valrovia.TwitchTrolling.TTS.Voices
{
    /// <summary>
    /// A text-to-speech voice and the service that speaks it.
    /// </summary>
    public class MTTSVoice
    {
        public string Name { get; }
        public VoiceService VoiceService { get; }

        public MTTSVoice(string name, VoiceService voiceService)
        {
            Name = name;
            VoiceService = voiceService;
        }
    }
}
