/*
 * Receives the urlId and accessToken JSON fields of a page-creation reply; ToPageData copies both
 * into a new PageData.
 */
using Newtonsoft.Json;

namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public record struct CreatePageResult
    {
        [JsonProperty("urlId")]
        public string UrlId { get; set; }

        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }

        public readonly PageData ToPageData() => new PageData(UrlId, AccessToken);
    }
}
