using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MEvents;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Twitch.ChatCommands;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using TwitchChatAPI;
using TwitchChatAPI.Enums;
using TwitchChatAPI.Objects;

namespace com.github.valrovia.TwitchTrolling.Twitch.Managers
{
    /// <summary>
    /// Turns chat messages into commands, and cheers, subs and raids into enemies and events. What
    /// arrives while events cannot play waits in TwitchEventQueue.
    /// </summary>
    internal static class TwitchEventHandler
    {
        public static void Initialize()
        {
            API.OnMessage += TwitchCommandManager.Dispatch;
            API.OnCheer += HandleCheer;
            API.OnSub += HandleSub;
            API.OnRaid += HandleRaid;
        }

        /// <summary>
        /// On the host or in singleplayer, in a level (not the menu or the truck), with the local
        /// player alive.
        /// </summary>
        public static bool CanPlayEvents()
        {
            PlayerAvatar localPlayer = PlayerHelper.GetLocalPlayer();

            return SemiFunc.IsMasterClientOrSingleplayer() && SemiFunc.RunIsLevel() && localPlayer != null && !localPlayer.deadSet;
        }

        /// <summary>
        /// An exact enemy price buys that enemy, else an exact event price that event, else the
        /// random-event price a random event. Other bits add up per viewer, and each whole
        /// random-enemy price in the total spawns a random enemy, while one can spawn.
        /// </summary>
        public static void HandleCheer(TwitchCheerEvent cheerEvent)
        {
            if (!TwitchIntegrationManager.IsCheerEventEnabled) return;

            int bits = cheerEvent.CheerAmount;
            var viewer = new ViewerData(cheerEvent.User);
            string reason = $"by cheering {bits} bits";

            if (ConfigManager.Enemy_Enabled.Value && EnemyConfigManager.TryGetEnemyByBitsPrice(bits, out var enemyConfig))
            {
                SpawnEnemies(ProductType.Enemy, new ViewerSpawnData(viewer, enemyConfig.SpawnCount.Value, reason, enemyConfig.Name));
                return;
            }

            if (MEventManager.Enabled && MEventManager.TryGetEvent(bits, out MEvent mEvent))
            {
                Play(ProductType.Event, () => mEvent.ExecuteEvent(viewer, PlayerHelper.GetLocalPlayer(), bits));
                return;
            }

            if (MEventManager.Enabled && ConfigManager.Event_EnableBitsForRandomEvent.Value && bits == ConfigManager.Event_BitsForRandomEvent.Value && MEventManager.HasEvents())
            {
                Play(ProductType.RandomEvent, () =>
                {
                    if (MEventManager.TryGetRandomEvent(out MEvent randomEvent))
                    {
                        randomEvent.ExecuteEvent(viewer, PlayerHelper.GetLocalPlayer(), bits);
                    }
                });
                return;
            }

            int total = AccumulatedBitManger.Add(viewer.DisplayName, bits);
            int price = ConfigManager.TwitchCheerEvent_BitsForRandomEnemy.Value;

            if (!ConfigManager.TwitchCheerEvent_EnableBitsForRandomEnemy.Value || !ConfigManager.Enemy_Enabled.Value || EnemyConfigManager.EnabledEnemyConfigs.Count == 0 || total < price) return;

            int spawnCount = total / price;
            AccumulatedBitManger.Add(viewer.DisplayName, -spawnCount * price);
            SpawnEnemies(ProductType.RandomEnemy, new ViewerSpawnData(viewer, spawnCount, reason));
        }

        /// <summary>
        /// Random enemies: the tier's multiplier, times the gift count of a gift bomb.
        /// </summary>
        public static void HandleSub(TwitchSubEvent subEvent)
        {
            if (!TwitchIntegrationManager.IsSubEventEnabled) return;

            int multiplier = subEvent.Tier switch
            {
                SubTier.Tier2 => ConfigManager.TwitchSubEvent_Tier2EnemySpawnCountMultiplier.Value,
                SubTier.Tier3 => ConfigManager.TwitchSubEvent_Tier3EnemySpawnCountMultiplier.Value,
                _ => ConfigManager.TwitchSubEvent_Tier1EnemySpawnCountMultiplier.Value,
            };

            string reason = subEvent.Type switch
            {
                SubType.Continued => $"by resubscribing for {subEvent.CumulativeMonths} months",
                SubType.GiftRecipient => $"by gifting a sub to {subEvent.RecipientUser}",
                SubType.GiftBomb => $"by gifting {subEvent.GiftCount} subs",
                _ => "by subscribing",
            };

            int gifts = subEvent.Type == SubType.GiftBomb ? subEvent.GiftCount : 1;
            SpawnEnemies(ProductType.RandomEnemy, new ViewerSpawnData(new ViewerData(subEvent.User), multiplier * gifts, reason));
        }

        /// <summary>
        /// One random enemy per ViewersPerRandomEnemy viewers, at most MaxEnemySpawnCount.
        /// </summary>
        public static void HandleRaid(TwitchRaidEvent raidEvent)
        {
            if (!TwitchIntegrationManager.IsRaidEventEnabled) return;

            int spawnCount = System.Math.Min(raidEvent.ViewerCount / ConfigManager.TwitchRaidEvent_ViewersPerRandomEnemy.Value, ConfigManager.TwitchRaidEvent_MaxEnemySpawnCount.Value);

            if (spawnCount < 1) return;

            SpawnEnemies(ProductType.RandomEnemy, new ViewerSpawnData(new ViewerData(raidEvent.User), spawnCount, $"by raiding with {raidEvent.ViewerCount} viewers"));
        }

        private static void SpawnEnemies(ProductType productType, ViewerSpawnData viewerSpawnData)
        {
            Play(productType, () => EnemyManager.SpawnEnemy(viewerSpawnData));
        }

        private static void Play(ProductType productType, System.Action play)
        {
            if (CanPlayEvents())
            {
                play();
                return;
            }

            TwitchEventQueue.Enqueue(productType, play);
        }
    }
}
