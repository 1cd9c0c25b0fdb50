/*
 * Describes one effect as JSON: its type, name, enabled flag, optional spawn count and its bit and
 * sub prices.
 */
using Newtonsoft.Json;

namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public record struct EffectPayload
    {
        [JsonProperty("type")]
        public EffectType Type { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("isEnabled")]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// A null count is left out of the JSON rather than written as null; SubPrice works the
        /// same way, while BitPrice is always written.
        /// </summary>
        [JsonProperty("spawnCount", NullValueHandling = NullValueHandling.Ignore)]
        public int? SpawnCount { get; set; }

        [JsonProperty("bitPrice")]
        public int BitPrice { get; set; }

        [JsonProperty("subPrice", NullValueHandling = NullValueHandling.Ignore)]
        public int? SubPrice { get; set; }
    }
}
