/*
 * Serializes a page's settings under fixed camelCase JSON keys: the streamer's username and host
 * flag, switches for enemies, events, cheers, subs and raids, a per-tier enemy multiplier for
 * subscriptions, and how raids turn viewers into an enemy count with an upper cap.
 */
using Newtonsoft.Json;

namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public record struct PagePayload
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("isHost")]
        public bool IsHost { get; set; }

        [JsonProperty("isEnemiesEnabled")]
        public bool IsEnemiesEnabled { get; set; }

        [JsonProperty("isEventsEnabled")]
        public bool IsEventsEnabled { get; set; }

        [JsonProperty("isCheerEnabled")]
        public bool IsCheerEnabled { get; set; }

        [JsonProperty("isSubEnabled")]
        public bool IsSubEnabled { get; set; }

        [JsonProperty("isRaidEnabled")]
        public bool IsRaidEnabled { get; set; }

        [JsonProperty("tier1SubEnemyMultiplier")]
        public int Tier1SubEnemyMultiplier { get; set; }

        [JsonProperty("tier2SubEnemyMultiplier")]
        public int Tier2SubEnemyMultiplier { get; set; }

        [JsonProperty("tier3SubEnemyMultiplier")]
        public int Tier3SubEnemyMultiplier { get; set; }

        /// <summary>
        /// Every member except Username is a non-nullable value, so an unset number is written as 0
        /// and an unset flag as false.
        /// </summary>
        [JsonProperty("raidViewersPerEnemy")]
        public int RaidViewersPerEnemy { get; set; }

        [JsonProperty("raidMaxEnemySpawnCount")]
        public int RaidMaxEnemySpawnCount { get; set; }
    }
}
