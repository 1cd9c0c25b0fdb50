/*
 * Stores a page's url id and access token and builds the page's public link from them.
 */
namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public class PageData
    {
        public string UrlId { get; set; }
        public string AccessToken { get; set; }

        /// <summary>
        /// For UrlId abc this is WebsiteUrl followed by /page?id=abc; the id is appended without
        /// escaping.
        /// </summary>
        public string PageUrl => PageManager.WebsiteUrl + "/page?id=" + UrlId;

        public PageData(string urlId, string accessToken)
        {
            UrlId = urlId;
            AccessToken = accessToken;
        }
    }
}
