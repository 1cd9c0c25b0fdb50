/*
 * Pairs a server response with the page data it concerns; both are set in the constructor and are
 * read-only to callers.
 */
namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public class CheckPageExistsRequestResponse
    {
        public ServerResponse ServerResponse { get; private set; }
        public PageData PageData { get; private set; }

        public CheckPageExistsRequestResponse(ServerResponse serverResponse, PageData pageData)
        {
            this.ServerResponse = serverResponse;
            this.PageData = pageData;
        }
    }
}
