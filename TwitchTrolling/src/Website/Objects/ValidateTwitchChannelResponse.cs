/*
 * Result of a channel check: Success true on a pass, or Success false with the reason in Error,
 * built through the two factories.
 */
namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public class ValidateTwitchChannelResponse
    {
        public bool Success { get; set; }
        public string Error { get; set; }

        public static ValidateTwitchChannelResponse Succeeded() => new ValidateTwitchChannelResponse { Success = true };
        public static ValidateTwitchChannelResponse Failed(string error) => new ValidateTwitchChannelResponse { Success = false, Error = error };
    }
}
