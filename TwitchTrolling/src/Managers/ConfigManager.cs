/*
 * Declares every BepInEx setting the mod reads, binds each one at startup, and connects change
 * handlers so that editing a setting refreshes whatever depends on it. Initialize stores the
 * ConfigFile, binds all entries, and then runs a font size reset that happens only once. The entry
 * properties stay null until Initialize has run. Settings that affect the page call
 * PageManager.UpdatePage, message layout settings notify MessageManager and MessageItem, and
 * nametag settings notify EnemyNametag. Both the font reset and the per-player overrides use a
 * boolean flag in Plugin.LocalSave, so each applies once per saved state.
 */
using BepInEx.Configuration;
using com.github.valrovia.TwitchTrolling.Enums;
using com.github.valrovia.TwitchTrolling.Helpers;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Website;

namespace com.github.valrovia.TwitchTrolling.Managers;

internal static class ConfigManager
{
    /// <summary>
    /// Assigned only in Initialize, because the setter is private.
    /// </summary>
    public static ConfigFile ConfigFile { get; private set; }

    // - Misc -
    public static ConfigEntry<bool> Misc_ExtendedLogging { get; private set; }

    // - Twitch Integration -
    public static ConfigEntry<bool> TwitchIntegration_Enabled { get; private set; }

    // - Twitch Sub Event -
    public static ConfigEntry<bool> TwitchSubEvent_Enabled { get; private set; }
    /// <summary>
    /// The three tier multipliers each have a range of 1 to 30, with defaults of 1, 5 and 10 for
    /// tiers 1, 2 and 3.
    /// </summary>
    public static ConfigEntry<int> TwitchSubEvent_Tier1EnemySpawnCountMultiplier { get; private set; }
    public static ConfigEntry<int> TwitchSubEvent_Tier2EnemySpawnCountMultiplier { get; private set; }
    public static ConfigEntry<int> TwitchSubEvent_Tier3EnemySpawnCountMultiplier { get; private set; }

    // - Twitch Cheer Event -
    public static ConfigEntry<bool> TwitchCheerEvent_Enabled { get; private set; }
    /// <summary>
    /// The toggle and the threshold are separate entries, so the threshold (1 to 1000, default 350)
    /// is kept even while the toggle is off.
    /// </summary>
    public static ConfigEntry<bool> TwitchCheerEvent_EnableBitsForRandomEnemy { get; private set; }
    public static ConfigEntry<int> TwitchCheerEvent_BitsForRandomEnemy { get; private set; }

    // - Twitch Raid Event -
    public static ConfigEntry<bool> TwitchRaidEvent_Enabled { get; private set; }
    /// <summary>
    /// Viewers per enemy and the spawn cap are each limited to 1 to 100, with defaults of 5 and 20.
    /// </summary>
    public static ConfigEntry<int> TwitchRaidEvent_ViewersPerRandomEnemy { get; private set; }
    public static ConfigEntry<int> TwitchRaidEvent_MaxEnemySpawnCount { get; private set; }

    // - Enemy -
    public static ConfigEntry<bool> Enemy_Enabled { get; private set; }
    public static ConfigEntry<bool> Enemy_SpawnDespawned { get; private set; }
    /// <summary>
    /// Each distance is limited only by its own AcceptableValueRange: min is 0 to 100 (default 25)
    /// and max is 0 to 500 (default 300).
    /// </summary>
    public static ConfigEntry<float> Enemy_MinSpawnDistance { get; private set; }
    public static ConfigEntry<float> Enemy_MaxSpawnDistance { get; private set; }

    // - Event -
    public static ConfigEntry<bool> Event_Enabled { get; private set; }
    /// <summary>
    /// The toggle and the bit amount (1 to 1000, default 150) are stored separately, like the cheer
    /// enemy settings.
    /// </summary>
    public static ConfigEntry<bool> Event_EnableBitsForRandomEvent { get; private set; }
    public static ConfigEntry<int> Event_BitsForRandomEvent { get; private set; }

    // - Message -
    public static ConfigEntry<bool> Message_Enabled { get; private set; }
    /// <summary>
    /// Duration is limited to 1 to 60 seconds and font size to 10 to 100.
    /// </summary>
    public static ConfigEntry<float> Message_Duration { get; private set; }
    public static ConfigEntry<int> Message_FontSize { get; private set; }
    /// <summary>
    /// Background transparency uses a 0 to 255 range, with a default of 192.
    /// </summary>
    public static ConfigEntry<int> Message_BackgroundTransparency { get; private set; }
    public static ConfigEntry<ScreenAnchor> Message_ScreenAnchor { get; private set; }
    /// <summary>
    /// XOffset is limited to 0 to 960 and YOffset to 0 to 540, both measured from the screen edge
    /// set by Message_ScreenAnchor.
    /// </summary>
    public static ConfigEntry<int> Message_XOffset { get; private set; }
    public static ConfigEntry<int> Message_YOffset { get; private set; }

    // - Death Message -
    public static ConfigEntry<bool> DeathMessage_Enabled { get; private set; }
    /// <summary>
    /// The death message has its own duration (default 8), font size (1 to 100, default 30) and
    /// background transparency (default 229), separate from the normal message settings.
    /// </summary>
    public static ConfigEntry<bool> DeathMessage_ShowPlatformIcon { get; private set; }
    public static ConfigEntry<float> DeathMessage_Duration { get; private set; }
    public static ConfigEntry<int> DeathMessage_FontSize { get; private set; }
    public static ConfigEntry<int> DeathMessage_BackgroundTransparency { get; private set; }

    // - Message Colors -
    public static ConfigEntry<string> MessageColors_EnemyNameColor { get; private set; }
    public static ConfigEntry<string> MessageColors_EventNameColor { get; private set; }
    public static ConfigEntry<string> MessageColors_ExplosionNameColor { get; private set; }
    /// <summary>
    /// Read these computed properties rather than the raw string entries. Each one passes the
    /// stored text to ColorHelper.GetValidHexColor, with the entry's DefaultValue as the fallback.
    /// </summary>
    public static string MessageColors_EnemyNameColor_Value => ColorHelper.GetValidHexColor(MessageColors_EnemyNameColor?.Value, MessageColors_EnemyNameColor.DefaultValue);
    public static string MessageColors_EventNameColor_Value => ColorHelper.GetValidHexColor(MessageColors_EventNameColor?.Value, MessageColors_EventNameColor.DefaultValue);
    public static string MessageColors_ExplosionNameColor_Value => ColorHelper.GetValidHexColor(MessageColors_ExplosionNameColor?.Value, MessageColors_ExplosionNameColor.DefaultValue);

    // - Enemy Nametag -
    public static ConfigEntry<bool> EnemyNametag_Enabled { get; private set; }
    public static ConfigEntry<bool> EnemyNametag_ShowPlatformIcon { get; private set; }
    /// <summary>
    /// The size multiplier is limited to 0.25 to 5, with a default of 0.75.
    /// </summary>
    public static ConfigEntry<float> EnemyNametag_SizeMultiplier { get; private set; }
    public static ConfigEntry<int> EnemyNametag_BackgroundTransparency { get; private set; }

    // - Twitch Chat Commands -
    public static ConfigEntry<bool> TwitchChatCommands_Enabled { get; private set; }
    /// <summary>
    /// The prefix is a free string with a default of "!"; nothing here validates its length or
    /// content.
    /// </summary>
    public static ConfigEntry<string> TwitchChatCommands_Prefix { get; private set; }

    /// <summary>
    /// The order matters: the ConfigFile is stored first, the entries are then bound, and
    /// ForceResetFontSizes runs last because it writes to Message_FontSize and
    /// DeathMessage_FontSize, which are null until they are bound.
    /// </summary>
    public static void Initialize(ConfigFile configFile)
    {
        ConfigFile = configFile;

        BindConfigs();
        ForceResetFontSizes();
    }

    /// <summary>
    /// Each ConfigHelper.Bind call receives a section, a key, a default, a description and
    /// sometimes an AcceptableValueRange. The handlers are added right after their group is bound,
    /// so every run of this method subscribes one more set of handlers.
    /// </summary>
    private static void BindConfigs()
    {
        // - Misc -
        Misc_ExtendedLogging = ConfigHelper.Bind("- Misc -", "ExtendedLogging", false, "Enable extended logging.");

        // - Twitch Integration -
        TwitchIntegration_Enabled = ConfigHelper.Bind("- Twitch Integration -", "Enabled", true, "If enabled, Twitch integration will be enabled to spawn enemies from Subs, Cheers, and Raids.");
        // Turning the whole integration on or off refreshes the page through
        // PageManager.UpdatePage.
        TwitchIntegration_Enabled.SettingChanged += (_, _) => PageManager.UpdatePage();

        // - Twitch Sub Event -
        TwitchSubEvent_Enabled = ConfigHelper.Bind("- Twitch Sub Event -", "Enabled", true, "If enabled, Twitch subs will be able to spawn enemies.");
        TwitchSubEvent_Tier1EnemySpawnCountMultiplier = ConfigHelper.Bind("- Twitch Sub Event -", "Tier1EnemySpawnCountMultiplier", 1, "The amount to multiply the enemy spawn count for tier 1 subs.",  new AcceptableValueRange<int>(1, 30));
        TwitchSubEvent_Tier2EnemySpawnCountMultiplier = ConfigHelper.Bind("- Twitch Sub Event -", "Tier2EnemySpawnCountMultiplier", 5, "The amount to multiply the enemy spawn count for tier 2 subs.", new AcceptableValueRange<int>(1, 30));
        TwitchSubEvent_Tier3EnemySpawnCountMultiplier = ConfigHelper.Bind("- Twitch Sub Event -", "Tier3EnemySpawnCountMultiplier", 10, "The amount to multiply the enemy spawn count for tier 3 subs.", new AcceptableValueRange<int>(1, 30));

        // All four sub settings refresh the page, so a change to any tier multiplier is shown
        // there right away.
        TwitchSubEvent_Enabled.SettingChanged += (_, _) => PageManager.UpdatePage();
        TwitchSubEvent_Tier1EnemySpawnCountMultiplier.SettingChanged += (_, _) => PageManager.UpdatePage();
        TwitchSubEvent_Tier2EnemySpawnCountMultiplier.SettingChanged += (_, _) => PageManager.UpdatePage();
        TwitchSubEvent_Tier3EnemySpawnCountMultiplier.SettingChanged += (_, _) => PageManager.UpdatePage();

        // - Twitch Cheer Event -
        TwitchCheerEvent_Enabled = ConfigHelper.Bind("- Twitch Cheer Event -", "Enabled", true, "If enabled, Twitch cheers will be able to spawn enemies.");
        TwitchCheerEvent_EnableBitsForRandomEnemy = ConfigHelper.Bind("- Twitch Cheer Event -", "EnableBitsForRandomEnemy", true, "If enabled, viewers can spawn random enemies with bits.");
        TwitchCheerEvent_BitsForRandomEnemy = ConfigHelper.Bind("- Twitch Cheer Event -", "BitsForRandomEnemy", 350, "The min amount of bits to spawn a random enemy.", new AcceptableValueRange<int>(1, 1000));

        // The toggle, the random enemy switch and the bit threshold each trigger a page refresh.
        TwitchCheerEvent_Enabled.SettingChanged += (_, _) => PageManager.UpdatePage();
        TwitchCheerEvent_EnableBitsForRandomEnemy.SettingChanged += (_, _) => PageManager.UpdatePage();
        TwitchCheerEvent_BitsForRandomEnemy.SettingChanged += (_, _) => PageManager.UpdatePage();

        // - Twitch Raid Event -
        TwitchRaidEvent_Enabled = ConfigHelper.Bind("- Twitch Raid Event -", "Enabled", true, "If enabled, Twitch raids will be able to spawn enemies.");
        TwitchRaidEvent_ViewersPerRandomEnemy = ConfigHelper.Bind("- Twitch Raid Event -", "ViewersPerRandomEnemy", 5, "The amount of viewers for each random enemy spawn.", new AcceptableValueRange<int>(1, 100));
        TwitchRaidEvent_MaxEnemySpawnCount = ConfigHelper.Bind("- Twitch Raid Event -", "MaxEnemySpawnCount", 20, "The max amount of enemies that can spawn from a raid.", new AcceptableValueRange<int>(1, 100));

        // The toggle and both raid numbers each trigger a page refresh.
        TwitchRaidEvent_Enabled.SettingChanged += (_, _) => PageManager.UpdatePage();
        TwitchRaidEvent_ViewersPerRandomEnemy.SettingChanged += (_, _) => PageManager.UpdatePage();
        TwitchRaidEvent_MaxEnemySpawnCount.SettingChanged += (_, _) => PageManager.UpdatePage();

        // - Enemy -
        Enemy_Enabled = ConfigHelper.Bind("- Enemy -", "Enabled", true, "If enabled, Twitch events will be able to spawn enemies.");
        // SpawnDespawned is off by default.
        Enemy_SpawnDespawned = ConfigHelper.Bind("- Enemy -", "SpawnDespawned", false, "If enabled, enemies will spawn despawned.");
        Enemy_MinSpawnDistance = ConfigHelper.Bind("- Enemy -", "MinSpawnDistance", 25f, "The min distance an enemy can spawn from the local player. (meters)", new AcceptableValueRange<float>(0, 100));
        Enemy_MaxSpawnDistance = ConfigHelper.Bind("- Enemy -", "MaxSpawnDistance", 300f, "The max distance an enemy can spawn from the local player. (meters)", new AcceptableValueRange<float>(0, 500));

        // In this group only Enabled refreshes the page; SpawnDespawned and the two distances have
        // no handler attached.
        Enemy_Enabled.SettingChanged += (_, _) => PageManager.UpdatePage();

        // - Event -
        Event_Enabled = ConfigHelper.Bind("- Event -", "Enabled", true, "If enabled, Twitch cheers will be able to trigger events.");
        Event_EnableBitsForRandomEvent = ConfigHelper.Bind("- Event -", "EnableBitsForRandomEvent", true, "If enabled, viewers can trigger random events with bits.");
        Event_BitsForRandomEvent = ConfigHelper.Bind("- Event -", "BitsForRandomEvent", 150, "The amount of bits to trigger a random event.", new AcceptableValueRange<int>(1, 1000));

        // All three event settings refresh the page, matching the cheer settings.
        Event_Enabled.SettingChanged += (_, _) => PageManager.UpdatePage();
        Event_EnableBitsForRandomEvent.SettingChanged += (_, _) => PageManager.UpdatePage();
        Event_BitsForRandomEvent.SettingChanged += (_, _) => PageManager.UpdatePage();

        // - Message -
        Message_Enabled = ConfigHelper.Bind("- Message -", "Enabled", true, "If enabled, will show messages in the bottom right.");
        // Message_Enabled and Message_Duration get no SettingChanged handler below.
        Message_Duration = ConfigHelper.Bind("- Message -", "Duration", 10f, "The duration of a message. (seconds)", new AcceptableValueRange<float>(1, 60));
        Message_FontSize = ConfigHelper.Bind("- Message -", "FontSize", 25, "The font size of the messages.", new AcceptableValueRange<int>(10, 100));
        Message_BackgroundTransparency = ConfigHelper.Bind("- Message -", "BackgroundTransparency", 192, "The transparency of the message background.", new AcceptableValueRange<int>(0, 255));
        Message_ScreenAnchor = ConfigHelper.Bind("- Message -", "ScreenAnchor", ScreenAnchor.BottomRight, "The anchor for where the messages will show up on your screen.");
        Message_XOffset = ConfigHelper.Bind("- Message -", "XOffset", 50, "The X position offset the messages will show up from the edge of the screen.", new AcceptableValueRange<int>(0, 960));
        Message_YOffset = ConfigHelper.Bind("- Message -", "YOffset", 50, "The Y position offset the messages will show up from the edge of the screen.", new AcceptableValueRange<int>(0, 540));

        // Font size and background transparency notify only MessageItem, while the X and Y offsets
        // notify only MessageManager.
        Message_FontSize.SettingChanged += (_, _) => MessageItem.OnConfigSettingsChanged();
        Message_BackgroundTransparency.SettingChanged += (_, _) => MessageItem.OnConfigSettingsChanged();
        // A change of anchor notifies both classes, MessageManager first and then MessageItem,
        // because the anchor affects both layout and item appearance.
        Message_ScreenAnchor.SettingChanged += (_, _) =>
        {
            MessageManager.OnConfigSettingsChanged();
            MessageItem.OnConfigSettingsChanged();
        };
        Message_XOffset.SettingChanged += (_, _) => MessageManager.OnConfigSettingsChanged();
        Message_YOffset.SettingChanged += (_, _) => MessageManager.OnConfigSettingsChanged();

        // - Death Message -
        DeathMessage_Enabled = ConfigHelper.Bind("- Death Message -", "Enabled", true, "If enabled, will show a message when you die to an enemy spawned from a viewer.");
        DeathMessage_ShowPlatformIcon = ConfigHelper.Bind("- Death Message -", "ShowPlatformIcon", true, "If enabled, will show which platform the enemy was spawned from.");
        DeathMessage_Duration = ConfigHelper.Bind("- Death Message -", "Duration", 8f, "The duration of the death message. (seconds)", new AcceptableValueRange<float>(1, 60));
        DeathMessage_FontSize = ConfigHelper.Bind("- Death Message -", "FontSize", 30, "The font size of the death message.", new AcceptableValueRange<int>(1, 100));
        DeathMessage_BackgroundTransparency = ConfigHelper.Bind("- Death Message -", "BackgroundTransparency", 229, "The transparency of the death message background.", new AcceptableValueRange<int>(0, 255));

        // - Message Colors -
        MessageColors_EnemyNameColor = ConfigHelper.Bind("- Message Colors -", "EnemyNameColor", "#FF0000", "The color of enemy names in messages.");
        MessageColors_EventNameColor = ConfigHelper.Bind("- Message Colors -", "EventNameColor", "#FF0000", "The color of event names in messages.");
        MessageColors_ExplosionNameColor = ConfigHelper.Bind("- Message Colors -", "ExplosionNameColor", "#FF0000", "The color of explosion source names in messages.");

        // - Enemy Nametag -
        EnemyNametag_Enabled = ConfigHelper.Bind("- Enemy Nametag -", "Enabled", true, "If enabled, enemies will spawn with a nametag of the viewer that spawned that enemy.");
        EnemyNametag_ShowPlatformIcon = ConfigHelper.Bind("- Enemy Nametag -", "ShowPlatformIcon", true, "If enabled, nametags will show which platform the enemy was spawned from.");
        EnemyNametag_SizeMultiplier = ConfigHelper.Bind("- Enemy Nametag -", "SizeMultiplier", 0.75f, "The size multiplier for enemy nametags.", new AcceptableValueRange<float>(0.25f, 5f));
        EnemyNametag_BackgroundTransparency = ConfigHelper.Bind("- Enemy Nametag -", "BackgroundTransparency", 192, "The transparency of the nametag background.", new AcceptableValueRange<int>(0, 255));

        // EnemyNametag_Enabled gets no handler. The other three nametag settings call
        // EnemyNametag.OnConfigSettingsChanged.
        EnemyNametag_ShowPlatformIcon.SettingChanged += (_, _) => EnemyNametag.OnConfigSettingsChanged();
        EnemyNametag_SizeMultiplier.SettingChanged += (_, _) => EnemyNametag.OnConfigSettingsChanged();
        EnemyNametag_BackgroundTransparency.SettingChanged += (_, _) => EnemyNametag.OnConfigSettingsChanged();

        // - Twitch Chat Commands -
        TwitchChatCommands_Enabled = ConfigHelper.Bind("- Twitch Chat Commands -", "Enabled", true, "Enable Twitch chat commands.");
        TwitchChatCommands_Prefix = ConfigHelper.Bind("- Twitch Chat Commands -", "Prefix", "!", "The prefix used for the commands.");
    }

    /// <summary>
    /// The reset runs only while the "ForceResetFontSizes" flag is unset in LocalSave. For example,
    /// a saved Message_FontSize of 60 and a DeathMessage_FontSize of 50 become 25 and 30 on the
    /// first run, and later runs leave the user's values alone.
    /// </summary>
    private static void ForceResetFontSizes()
    {
        var saveKey = "ForceResetFontSizes";

        // If the flag is missing, Load returns the false default, which lets the reset go ahead.
        if (Plugin.LocalSave.Load(saveKey, false)) return;

        // The flag is saved before the values are changed, so the reset counts as done even if a
        // later step throws.
        Plugin.LocalSave.Save(saveKey, true);

        // DefaultValue is typed as object, so it has to be cast back to int before it is assigned.
        // Because the assignment goes through Value, the Message_FontSize handler bound above
        // notifies MessageItem.
        Message_FontSize.Value = (int)Message_FontSize.DefaultValue;
        DeathMessage_FontSize.Value = (int)DeathMessage_FontSize.DefaultValue;
    }

    /// <summary>
    /// This public entry point currently forwards to a single player-specific helper.
    /// </summary>
    public static void TrySetConfigValuesForSpecificPlayers()
    {
        TrySetConfigValuesForNorsaFen();
    }

    private static void TrySetConfigValuesForNorsaFen()
    {
        // The method does nothing unless the local player matches the identity held in
        // PlayerIdentityUtils.
        if (!PlayerIdentityUtils.IsLocalPlayer(PlayerIdentityUtils.NorsaFenIdentity)) return;

        var saveKey = "SetConfigValuesForNorsaFen";

        // The method uses its own LocalSave flag, separate from the font reset flag, so these
        // overrides are applied only once and later edits by the user are kept.
        if (Plugin.LocalSave.Load(saveKey, false)) return;

        Plugin.LocalSave.Save(saveKey, true);

        // Assigning through Value runs the handlers bound above, so MessageManager and MessageItem
        // pick up the new anchor (BottomLeft) and the YOffset of 100.
        Message_ScreenAnchor.Value = ScreenAnchor.BottomLeft;
        Message_YOffset.Value = 100;
    }
}
