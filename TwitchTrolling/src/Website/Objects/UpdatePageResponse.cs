/*
 * Pairs the server's reply to a page update with the page payload it concerns; both are set at
 * construction and are read-only to callers.
 */
namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public class UpdatePageResponse
    {
        public ServerResponse ServerResponse { get; private set; }
        public PagePayload PagePayload { get; private set; }

        public UpdatePageResponse(ServerResponse serverResponse, PagePayload pagePayload)
        {
            this.ServerResponse = serverResponse;
            this.PagePayload = pagePayload;
        }
    }
}
