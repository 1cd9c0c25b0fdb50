// Stand-in for the TwitchChatAPI mod: no Twitch connection. The host hands it raw Twitch IRC lines;
// it parses JOIN, PRIVMSG (with bits: a cheer) and USERNOTICE (sub, resub, subgift,
// submysterygift, raid) into its objects and raises its events. Its channel is its own setting.
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using TwitchChatAPI.Enums;
using TwitchChatAPI.Objects;

namespace TwitchChatAPI
{
    [BepInPlugin(PLUGIN_GUID, "TwitchChatAPI", "2.1.0")]
    public class Plugin : BaseUnityPlugin
    {
        public const string PLUGIN_GUID = "TwitchChatAPI";

        internal static ConfigEntry<string> Channel;

        private void Awake()
        {
            Channel = Config.Bind("Twitch", "Channel", "", "The Twitch channel to join.");
            // OnConnect is raised here with no connection behind it: at Start when the channel
            // setting is not empty, and on every change of that setting, including one made by a
            // JOIN line and one to an empty value; TwitchChatAPI raises it once it has joined the
            // channel over Twitch's IRC service.
            Channel.SettingChanged += (_, _) => API.RaiseConnect();
        }

        private void Start()
        {
            if (!string.IsNullOrEmpty(API.Channel))
            {
                API.RaiseConnect();
            }
        }
    }

    public static class API
    {
        private static readonly Dictionary<string, TwitchUser> s_Users = new Dictionary<string, TwitchUser>(StringComparer.OrdinalIgnoreCase);

        public static string Channel => Plugin.Channel?.Value ?? "";

        public static event Action OnConnect;
        public static event Action<TwitchMessage> OnMessage;
        public static event Action<TwitchCheerEvent> OnCheer;
        public static event Action<TwitchSubEvent> OnSub;
        public static event Action<TwitchRaidEvent> OnRaid;

        public static bool TryGetUserByUsername(string username, out TwitchUser user) => s_Users.TryGetValue(username ?? "", out user);

        internal static void RaiseConnect() => OnConnect?.Invoke();

        /// <summary>
        /// Reads one raw IRC line: "[@tags] :prefix COMMAND #channel [:text]".
        /// </summary>
        public static void ReceiveLine(string line)
        {
            var tags = new Dictionary<string, string>();
            if (line.StartsWith("@"))
            {
                int end = line.IndexOf(' ');
                foreach (string tag in line.Substring(1, end - 1).Split(';'))
                {
                    string[] pair = tag.Split(new[] { '=' }, 2);
                    tags[pair[0]] = pair.Length > 1 ? pair[1].Replace("\\s", " ") : "";
                }

                line = line.Substring(end + 1);
            }

            string prefix = line.StartsWith(":") ? line.Substring(1, line.IndexOf(' ') - 1) : "";
            string rest = prefix.Length > 0 ? line.Substring(prefix.Length + 2) : line;
            int textStart = rest.IndexOf(" :", StringComparison.Ordinal);
            string text = textStart >= 0 ? rest.Substring(textStart + 2) : "";
            string[] words = (textStart >= 0 ? rest.Substring(0, textStart) : rest).Split(' ');
            string channel = words.Length > 1 ? words[1].TrimStart('#') : "";

            // Any other command, PING included, is dropped with no reply, because nothing here
            // holds a connection to answer on; a Twitch IRC client must answer each PING with a
            // PONG.
            switch (words[0])
            {
                case "JOIN":
                    Plugin.Channel.Value = channel;
                    break;
                case "PRIVMSG":
                    TwitchUser user = ReadUser(tags, prefix.Split('!')[0], channel);
                    var message = new TwitchMessage { Channel = channel, User = user, Message = text, Tags = tags };
                    if (int.TryParse(Tag(tags, "bits"), out int bits) && bits > 0)
                    {
                        OnCheer?.Invoke(new TwitchCheerEvent { Channel = channel, User = user, Message = text, Tags = tags, CheerAmount = bits });
                    }

                    OnMessage?.Invoke(message);
                    break;
                case "USERNOTICE":
                    ReceiveUserNotice(tags, channel, text);
                    break;
            }
        }

        private static void ReceiveUserNotice(Dictionary<string, string> tags, string channel, string text)
        {
            TwitchUser user = ReadUser(tags, Tag(tags, "login"), channel);
            string kind = Tag(tags, "msg-id");
            if (kind == "raid")
            {
                int.TryParse(Tag(tags, "msg-param-viewerCount"), out int viewers);
                OnRaid?.Invoke(new TwitchRaidEvent { Channel = channel, User = user, Message = text, Tags = tags, ViewerCount = viewers });
                return;
            }

            SubType? type = kind switch
            {
                "sub" => SubType.Initial,
                "resub" => SubType.Continued,
                "subgift" => SubType.GiftRecipient,
                "submysterygift" => SubType.GiftBomb,
                _ => null,
            };
            if (type == null)
            {
                return;
            }

            string plan = Tag(tags, "msg-param-sub-plan");
            int.TryParse(Tag(tags, "msg-param-cumulative-months"), out int months);
            int.TryParse(Tag(tags, "msg-param-mass-gift-count"), out int gifts);
            OnSub?.Invoke(new TwitchSubEvent
            {
                Channel = channel,
                User = user,
                Message = text,
                Tags = tags,
                Type = type.Value,
                Tier = plan == "Prime" ? SubTier.Prime : plan == "2000" ? SubTier.Tier2 : plan == "3000" ? SubTier.Tier3 : SubTier.Tier1,
                CumulativeMonths = Math.Max(1, months),
                RecipientUser = Tag(tags, "msg-param-recipient-display-name"),
                GiftCount = Math.Max(1, gifts),
            });
        }

        private static string Tag(Dictionary<string, string> tags, string name) => tags.TryGetValue(name, out string value) ? value : "";

        private static TwitchUser ReadUser(Dictionary<string, string> tags, string login, string channel)
        {
            string displayName = Tag(tags, "display-name");
            string username = string.IsNullOrEmpty(login) ? displayName.ToLowerInvariant() : login;
            string badges = Tag(tags, "badges");
            var user = new TwitchUser
            {
                UserId = Tag(tags, "user-id"),
                Username = username,
                DisplayName = string.IsNullOrEmpty(displayName) ? username : displayName,
                Color = Tag(tags, "color"),
                IsModerator = Tag(tags, "mod") == "1" || badges.Contains("moderator/"),
                IsBroadcaster = badges.Contains("broadcaster/") || username.Equals(channel, StringComparison.OrdinalIgnoreCase),
            };
            s_Users[username] = user;
            return user;
        }
    }
}

namespace TwitchChatAPI.Enums
{
    public enum SubTier
    {
        Prime = 0,
        Tier1 = 1,
        Tier2 = 2,
        Tier3 = 3,
    }

    public enum SubType
    {
        Initial,
        Continued,
        GiftRecipient,
        GiftBomb,
    }
}

namespace TwitchChatAPI.Objects
{
    public class TwitchUser
    {
        public string UserId { get; set; }
        public string Username { get; set; }
        public string DisplayName { get; set; }
        public string Color { get; set; }
        public bool IsModerator { get; set; }
        public bool IsBroadcaster { get; set; }
    }

    public class TwitchMessage
    {
        public string Channel { get; set; }
        public TwitchUser User { get; set; }
        public string Message { get; set; }
        public Dictionary<string, string> Tags { get; set; }
    }

    public class TwitchCheerEvent : TwitchMessage
    {
        public int CheerAmount { get; set; }
    }

    public class TwitchSubEvent : TwitchMessage
    {
        public SubType Type { get; set; }
        public SubTier Tier { get; set; }
        public int CumulativeMonths { get; set; }
        public string RecipientUser { get; set; }
        public int GiftCount { get; set; }
    }

    public class TwitchRaidEvent : TwitchMessage
    {
        public int ViewerCount { get; set; }
    }
}
