/*
 * Keeps one viewer page on a remote server in step with the game's settings and the streamer's
 * Twitch channel. Initialize hooks the chat connection, records the channel, and asks whether a
 * page exists, using the in-memory page or saved data; the result handlers then adopt that page
 * and push settings and effects. Updates are throttled, sent after a short delay, and carry only
 * what differs from the last payload the server accepted, which the success handlers record in two
 * static fields. Outcomes are raised through static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TwitchChatAPI;
using UnityEngine;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MEvents;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Twitch;
using com.github.valrovia.TwitchTrolling.Website.Objects;

namespace com.github.valrovia.TwitchTrolling.Website;

internal static class PageManager
{
    public static readonly string ConvexUrl = "https://page-backend.example";
    public static readonly string WebsiteUrl = "https://viewer-pages.example";
    public static readonly string CreatePageToken = "YOUR_CREATE_PAGE_TOKEN";

    /// <summary>
    /// Set only by the check-exists and create handlers, and cleared when a check fails; every send
    /// method returns early while it is null.
    /// </summary>
    public static PageData CurrentPage { get; private set; }
    public static bool HasPage => CurrentPage is not null;

    public static event Action<ValidateTwitchChannelResponse> OnValidateTwitchChannelResult;
    public static event Action<CheckPageExistsRequestResponse> OnCheckPageExistsResult;
    public static event Action<ServerResponse<CreatePageResult>> OnCreatePageResult;

    // Properties
    public static ValidateTwitchChannelResponse LastValidateTwitchChannelResponse { get; private set; }



    // Fields
    private static string _previousChannel;
    /// <summary>
    /// Last page payload the server accepted. A fresh payload equal to it is not resent. It stays
    /// null until a create or an update succeeds.
    /// </summary>
    private static PagePayload _lastSentPagePayload;
    /// <summary>
    /// Effects the server is known to hold. It starts empty, so an Update before any Set sends
    /// every current effect.
    /// </summary>
    private static List<EffectPayload> _lastSentEffectsPayload = [];

    /// <summary>
    /// A call within this many seconds of the last accepted call is dropped. For example, calls at
    /// 5.00 s and 5.05 s send once, and a call at 5.12 s is accepted again.
    /// </summary>
    private static float _pageUpdateCooldown = 0.1f;
    private static float _lastPageUpdateCallTime = 0f;



    // Methods
    public static void Initialize()
    {
        // Hook events
        API.OnConnect += HandleTwitchChatAPIOnConnect;
        // Unhooks on quit so the static handler is not left attached to the chat API.
        Application.quitting += () =>
        {
            API.OnConnect -= HandleTwitchChatAPIOnConnect;
        };

        // Lets the connect handler ignore reconnects to the same channel.
        _previousChannel = API.Channel;

        // Check if a page was previously set
        CheckPageExists();
        ValidateTwitchChannel();
    }



    // Request methods
    public static void ValidateTwitchChannel()
    {
        var channel = API.Channel;
        TwitchRequestHelper.ValidateTwitchChannel(channel, HandleValidateTwitchChannelResult);
    }

    public static void CheckPageExists()
    {
        if (HasPage)
        {
            // The in-memory page wins. Saved data is only a fallback, and with neither present no
            // request is made.
            PageRequestHelper.CheckPageExists(CurrentPage, HandleCheckPageExistsResult);
        }
        else if (PageDataSaveHelper.TryLoadData(out var pageData))
        {
            PageRequestHelper.CheckPageExists(pageData, HandleCheckPageExistsResult);
        }
    }

    public static void CreatePage()
    {
        // Only one page is created per session; a loaded or created page blocks this.
        if (HasPage) return;

        var payload = GetPagePayload();
        PageRequestHelper.CreatePage(payload, HandleCreatePageResult);
    }

    public static void UpdatePage()
    {
        UpdatePage(true, EffectsAction.Update);
    }

    /// <summary>
    /// A call dropped by the cooldown is not queued or retried. The delayed coroutine builds its
    /// payload when it fires, so settings changed during the delay are still sent.
    /// realtimeSinceStartup is not affected by Unity's time scale.
    /// </summary>
    private static void UpdatePage(bool updateEffects, EffectsAction effectsAction)
    {
        if (!HasPage) return;

        var delay = _pageUpdateCooldown;
        var currentTime = Time.realtimeSinceStartup;
        if (currentTime - _lastPageUpdateCallTime < delay)
        {
            return;
        }

        _lastPageUpdateCallTime = currentTime;

        // Always delay updating the page payload otherwise rapid calling UpdatePage will consume the rate limit very fast.
        CoroutineRunner.Start(UpdatePageAfterDelay_Coroutine(delay, updateEffects, effectsAction));
    }

    private static IEnumerator UpdatePageAfterDelay_Coroutine(float delay, bool updateEffects = true, EffectsAction effectsAction = EffectsAction.Update)
    {
        yield return new WaitForSeconds(delay);

        var pagePayload = GetPagePayload();
        // Compares against the last payload the server accepted, not the last one attempted. A
        // failed send is therefore retried by the next update.
        if (!pagePayload.Equals(_lastSentPagePayload))
        {
            PageRequestHelper.UpdatePage(CurrentPage, pagePayload, HandleUpdatePageResult);
        }

        // Effects are handled even when the page settings were unchanged and no page request went
        // out.
        if (updateEffects)
        {
            SetOrUpdateEffects(effectsAction);
        }
    }

    public static void SetEffects()
    {
        SetOrUpdateEffects(EffectsAction.Set);
    }

    private static void SetOrUpdateEffects(EffectsAction action)
    {
        if (!HasPage) return;

        List<EffectPayload> effectsPayload;
        if (action == EffectsAction.Set)
        {
            effectsPayload = GetEffectsPayload();
        }
        else
        {
            effectsPayload = GetChangedEffectsPayload();
            // An Update with no differences sends nothing.
            if (effectsPayload.Count == 0) return;
        }

        // The action is captured in the callback so the handler knows whether to replace the
        // recorded list or merge into it.
        PageRequestHelper.SetOrUpdateEffects(action, CurrentPage, effectsPayload, response => HandleSetOrUpdateEffectsResult(response, action));
    }



    // Event handlers
    private static void HandleTwitchChatAPIOnConnect()
    {
        var channel = API.Channel;
        // Channel names are compared ignoring case. A reconnect to the same channel neither
        // revalidates nor updates the page.
        if (channel.Equals(_previousChannel, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        _previousChannel = channel;
        ValidateTwitchChannel();
        UpdatePage();
    }

    private static void HandleValidateTwitchChannelResult(ValidateTwitchChannelResponse response)
    {
        LastValidateTwitchChannelResponse = response;
        OnValidateTwitchChannelResult?.Invoke(response);
    }

    private static void HandleCheckPageExistsResult(CheckPageExistsRequestResponse response)
    {
        if (response.ServerResponse.Success)
        {
            // A page already in memory is kept; the result does not replace it.
            if (!HasPage)
            {
                CurrentPage = response.PageData;
                // Uses Set so the server receives the full effect list for a page adopted from an
                // existing one.
                UpdatePage(true, EffectsAction.Set);
            }
        }
        else
        {
            // A failed check clears the in-memory page. The saved copy is deleted only when the
            // server answered, which the attached page data shows; a check that never reached it
            // keeps the copy for the next start.
            CurrentPage = null;
            if (response.PageData != null)
            {
                PageDataSaveHelper.DeleteData();
            }
        }

        OnCheckPageExistsResult?.Invoke(response);
    }

    private static void HandleCreatePageResult(ServerResponse<CreatePageResult> response)
    {
        if (response.Success)
        {
            CurrentPage = response.Data.ToPageData();
            // The create request carried this payload, so it is recorded as sent. Later updates
            // then skip unchanged settings.
            _lastSentPagePayload = GetPagePayload();
            // Cleared before the Set below, which replaces it on success.
            _lastSentEffectsPayload = [];

            PageDataSaveHelper.SaveData(CurrentPage);
            SetOrUpdateEffects(EffectsAction.Set);

            MessageManager.Instance?.ShowMessage("Please share the page url with your viewers");
            MessageManager.Instance?.ShowMessage("It is recommended that you pin it in your chat");
        }

        OnCreatePageResult?.Invoke(response);
    }
    
    private static void HandleUpdatePageResult(UpdatePageResponse response)
    {
        if (response.ServerResponse.Success)
        {
            // Stores the payload the response reports, which is the one built when the request was
            // sent.
            _lastSentPagePayload = response.PagePayload;
        }
    }

    private static void HandleSetOrUpdateEffectsResult(EffectRequestResponse response, EffectsAction action)
    {
        if (response.ServerResponse.Success)
        {
            // A Set carries the whole list. An Update carries only the changed effects, which
            // replace their earlier entries.
            _lastSentEffectsPayload = action == EffectsAction.Set
                ? response.EffectsPayload
                : [.. _lastSentEffectsPayload.Where(x => !response.EffectsPayload.Any(y => y.Type == x.Type && y.Name == x.Name)), .. response.EffectsPayload];
        }
    }



    // Payload methods
    private static PagePayload GetPagePayload()
    {
        return new PagePayload()
        {
            Username = API.Channel,

            IsHost = SemiFunc.IsMasterClientOrSingleplayer(),

            IsEnemiesEnabled = ConfigManager.Enemy_Enabled.Value,
            IsEventsEnabled = MEventManager.Enabled,
            IsCheerEnabled = TwitchIntegrationManager.IsCheerEventEnabled,
            IsSubEnabled = TwitchIntegrationManager.IsSubEventEnabled,
            IsRaidEnabled = TwitchIntegrationManager.IsRaidEventEnabled,

            Tier1SubEnemyMultiplier = ConfigManager.TwitchSubEvent_Tier1EnemySpawnCountMultiplier.Value,
            Tier2SubEnemyMultiplier = ConfigManager.TwitchSubEvent_Tier2EnemySpawnCountMultiplier.Value,
            Tier3SubEnemyMultiplier = ConfigManager.TwitchSubEvent_Tier3EnemySpawnCountMultiplier.Value,

            RaidViewersPerEnemy = ConfigManager.TwitchRaidEvent_ViewersPerRandomEnemy.Value,
            RaidMaxEnemySpawnCount = ConfigManager.TwitchRaidEvent_MaxEnemySpawnCount.Value
        };
    }

    private static List<EffectPayload> GetEffectsPayload()
    {
        var enemiesEffects = EnemyConfigManager.GetEffectsPayload();
        var eventsEffects = MEventManager.GetEffectsPayload();
       
        // Enemy effects come first, then event effects. The capacity is sized to both counts.
        var effects = new List<EffectPayload>(enemiesEffects.Count + eventsEffects.Count);
        effects.AddRange(enemiesEffects);
        effects.AddRange(eventsEffects);

        return effects;
    }

    private static List<EffectPayload> GetChangedEffectsPayload()
    {
        var lastEffects = _lastSentEffectsPayload;
        var currentEffects = GetEffectsPayload();

        var changedEffects = new List<EffectPayload>();

        foreach (var currentEffect in currentEffects)
        {
            // Full equality is used, so any differing field marks an effect as changed. Only
            // current effects are scanned, so an effect that has disappeared is not reported.
            bool foundMatch = lastEffects.Any(x => x.Equals(currentEffect));
            if (!foundMatch)
            {
                changedEffects.Add(currentEffect);
            }
        }

        return changedEffects;
    }
}
