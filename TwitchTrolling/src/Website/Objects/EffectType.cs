/*
 * Newtonsoft serializes this effect kind as the lowercase strings "enemy" and "event" rather than
 * as numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EffectType
    {
        [EnumMember(Value = "enemy")]
        Enemy,

        [EnumMember(Value = "event")]
        Event
    }
}
