/*
 * Sends HTTP requests to the page server at PageManager.ConvexUrl to check whether a page exists,
 * create it, update it, and set or patch its effects. Each public method hands an iterator to
 * CoroutineRunner, so it returns at once and the result arrives later through the callback. Every
 * coroutine follows the same order: build the URL and JSON body, attach a bearer token, send, turn
 * connection or data-processing errors into a failed response, parse the body with
 * TryParseResponse, log when extended logging is on, then invoke the callback. Transport and parse
 * failures are logged and passed to the same callback as Failed responses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Website.Objects;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace com.github.valrovia.TwitchTrolling.Website;

internal static class PageRequestHelper
{
    /// <summary>
    /// Starts the check and returns at once; the callback runs on a later frame, once the request
    /// completes.
    /// </summary>
    public static void CheckPageExists(PageData pageData, Action<CheckPageExistsRequestResponse> resultCallback)
    {
        CoroutineRunner.Start(CheckPageExists_Coroutine(pageData, resultCallback));
    }

    private static IEnumerator CheckPageExists_Coroutine(PageData pageData, Action<CheckPageExistsRequestResponse> resultCallback)
    {
        // A null pageData ends the coroutine without a request and without ever invoking the
        // callback, so callers waiting on it get nothing.
        if (pageData == null)
        {
            yield break;
        }

        // The id is percent-escaped so characters such as spaces or ampersands cannot split the
        // query string.
        string url = $"{PageManager.ConvexUrl}/page/exists?urlId={Uri.EscapeDataString(pageData.UrlId)}";

        // Disposed when the iterator finishes or is disposed, including on every early yield break
        // below.
        using var request = UnityWebRequest.Get(url);
        request.downloadHandler = new DownloadHandlerBuffer();

        // Suspends the coroutine until the request finishes; the checks below run only afterwards.
        yield return request.SendWebRequest();

        // Only connection and data-processing errors count as transport failures here; an HTTP
        // error status falls through, and its body is parsed as a normal ServerResponse.
        if (request.result == UnityWebRequest.Result.ConnectionError)
        {
            FailedCheckPageExists("Failed to connect to server");
            yield break;
        }

        if (request.result == UnityWebRequest.Result.DataProcessingError)
        {
            FailedCheckPageExists("Failed to process response from server");
            yield break;
        }

        string responseJson = request.downloadHandler.text;

        if (Logger.IsExtendedLoggingEnabled)
        {
            Logger.LogInfo($"[CheckPageExists_Coroutine] Server response:\n\n{responseJson}\n", true);
        }

        // The non-generic overload is chosen because the existence check carries no typed result
        // payload.
        if (!TryParseResponse(responseJson, out var response, out var error))
        {
            FailedCheckPageExists(error);
            yield break;
        }

        if (Logger.IsExtendedLoggingEnabled)
        {
            // Re-serializes the parsed object with indentation, so the log shows what was
            // understood rather than the raw text.
            Logger.LogInfo($"[CheckPageExists_Coroutine] Parsed response:\n\n{JsonConvert.SerializeObject(response, Formatting.Indented)}\n", true);
        }

        // On success the response is paired with the original pageData so the receiver knows which
        // page was checked.
        resultCallback?.Invoke(new CheckPageExistsRequestResponse(response, pageData));
        yield break;

        // Local function that captures resultCallback; on failure the response is paired with null
        // instead of pageData.
        void FailedCheckPageExists(string message)
        {
            Logger.LogError($"Failed to check page exists: {message}", false, true);
            resultCallback?.Invoke(new CheckPageExistsRequestResponse(ServerResponse.Failed(message), null));
        }
    }

    /// <summary>
    /// Creating a page needs no existing PageData, so there is no null guard like the other
    /// requests have.
    /// </summary>
    public static void CreatePage(PagePayload payload, Action<ServerResponse<CreatePageResult>> resultCallback)
    {
        CoroutineRunner.Start(CreatePage_Coroutine(payload, resultCallback));
    }

    private static IEnumerator CreatePage_Coroutine(PagePayload payload, Action<ServerResponse<CreatePageResult>> resultCallback)
    {
        string json = JsonConvert.SerializeObject(payload);

        string url = $"{PageManager.ConvexUrl}/page";

        using var request = new UnityWebRequest(url, "POST");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(json);

        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();

        request.SetRequestHeader("Content-Type", "application/json");
        // Authorizes with the shared PageManager.CreatePageToken, whereas update and effects
        // requests use the page's own AccessToken.
        request.SetRequestHeader("Authorization", $"Bearer {PageManager.CreatePageToken}");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.ConnectionError)
        {
            FailedCreatePage("Failed to connect to server");
            yield break;
        }

        if (request.result == UnityWebRequest.Result.DataProcessingError)
        {
            FailedCreatePage("Failed to process response from server");
            yield break;
        }

        string responseJson = request.downloadHandler.text;

        if (Logger.IsExtendedLoggingEnabled)
        {
            Logger.LogInfo($"[CreatePage_Coroutine] Server response:\n\n{responseJson}\n", true);
        }

        // Parsed as ServerResponse<CreatePageResult> so the typed result reaches the callback
        // unwrapped.
        if (!TryParseResponse<CreatePageResult>(responseJson, out var response, out var error))
        {
            FailedCreatePage(error);
            yield break;
        }

        if (Logger.IsExtendedLoggingEnabled)
        {
            Logger.LogInfo($"[CreatePage_Coroutine] Parsed response:\n\n{JsonConvert.SerializeObject(response, Formatting.Indented)}\n", true);
        }

        // The parsed response goes to the callback as is, with no wrapper object.
        resultCallback?.Invoke(response);
        yield break;

        void FailedCreatePage(string message)
        {
            Logger.LogError($"Failed to create page: {message}", false, true);
            // Failures use the generic Failed so the callback type matches the success path.
            resultCallback?.Invoke(ServerResponse<CreatePageResult>.Failed(message));
        }
    }

    public static void UpdatePage(PageData pageData, PagePayload payload, Action<UpdatePageResponse> resultCallback)
    {
        CoroutineRunner.Start(UpdatePage_Coroutine(pageData, payload, resultCallback));
    }

    private static IEnumerator UpdatePage_Coroutine(PageData pageData, PagePayload payload, Action<UpdatePageResponse> resultCallback)
    {
        // As in the existence check, a null pageData skips the request and the callback entirely.
        if (pageData == null)
        {
            yield break;
        }

        string json = JsonConvert.SerializeObject(payload);

        // PATCH targets the page by escaped urlId in the query, while the body holds the
        // serialized payload.
        string url = $"{PageManager.ConvexUrl}/page?urlId={Uri.EscapeDataString(pageData.UrlId)}";

        using var request = new UnityWebRequest(url, "PATCH");
        byte[] bodyRaw = Encoding.UTF8.GetBytes(json);

        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();

        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("Authorization", $"Bearer {pageData.AccessToken}");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.ConnectionError)
        {
            FailedUpdatePage("Failed to connect to server");
            yield break;
        }

        if (request.result == UnityWebRequest.Result.DataProcessingError)
        {
            FailedUpdatePage("Failed to process response from server");
            yield break;
        }

        string responseJson = request.downloadHandler.text;

        if (Logger.IsExtendedLoggingEnabled)
        {
            Logger.LogInfo($"[UpdatePage_Coroutine] Server response:\n\n{responseJson}\n", true);
        }

        if (!TryParseResponse(responseJson, out var response, out var error))
        {
            FailedUpdatePage(error);
            yield break;
        }

        if (Logger.IsExtendedLoggingEnabled)
        {
            Logger.LogInfo($"[UpdatePage_Coroutine] Parsed response:\n\n{JsonConvert.SerializeObject(response, Formatting.Indented)}\n", true);
        }

        // The submitted payload travels with the response so the receiver can apply what was sent
        // once the server accepts it.
        resultCallback?.Invoke(new UpdatePageResponse(response, payload));
        yield break;

        void FailedUpdatePage(string message)
        {
            Logger.LogError($"Failed to update page: {message}", false, true);
            resultCallback?.Invoke(new UpdatePageResponse(ServerResponse.Failed(message), payload));
        }
    }

    /// <summary>
    /// The action picks the HTTP verb: Set sends PUT and Update sends PATCH to the same effects
    /// endpoint.
    /// </summary>
    public static void SetOrUpdateEffects(EffectsAction action, PageData pageData, List<EffectPayload> payload, Action<EffectRequestResponse> resultCallback)
    {
        CoroutineRunner.Start(SetOrUpdateEffects_Coroutine(action, pageData, payload, resultCallback));
    }

    private static IEnumerator SetOrUpdateEffects_Coroutine(EffectsAction action, PageData pageData, List<EffectPayload> payload, Action<EffectRequestResponse> resultCallback)
    {
        if (pageData == null)
        {
            yield break;
        }

        // An Update with no effects is skipped, with no request and no callback; a Set with an
        // empty list is still sent, so the server receives an empty list.
        if (action == EffectsAction.Update && payload.Count == 0)
        {
            yield break;
        }

        string json = JsonConvert.SerializeObject(payload);

        string url = $"{PageManager.ConvexUrl}/page/effects?urlId={Uri.EscapeDataString(pageData.UrlId)}";

        // Because iterator bodies are deferred, an unsupported action throws here inside the
        // running coroutine, not when SetOrUpdateEffects is called, and only after the guards
        // above pass.
        string method = action switch
        {
            EffectsAction.Set => "PUT",
            EffectsAction.Update => "PATCH",
            _ => throw new ArgumentOutOfRangeException(nameof(action), $"Unsupported action: {action}")
        };

        using var request = new UnityWebRequest(url, method);
        byte[] bodyRaw = Encoding.UTF8.GetBytes(json);

        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();

        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("Authorization", $"Bearer {pageData.AccessToken}");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.ConnectionError)
        {
            FailedSetEffects("Failed to connect to server");
            yield break;
        }

        if (request.result == UnityWebRequest.Result.DataProcessingError)
        {
            FailedSetEffects("Failed to process response from server");
            yield break;
        }

        string responseJson = request.downloadHandler.text;

        if (Logger.IsExtendedLoggingEnabled)
        {
            Logger.LogInfo($"[SetOrUpdateEffects_Coroutine] Server response:\n\n{responseJson}\n", true);
        }

        if (!TryParseResponse(responseJson, out var response, out var error))
        {
            FailedSetEffects(error);
            yield break;
        }

        if (Logger.IsExtendedLoggingEnabled)
        {
            Logger.LogInfo($"[SetOrUpdateEffects_Coroutine] Parsed response:\n\n{JsonConvert.SerializeObject(response, Formatting.Indented)}\n", true);
        }

        // The effect list is returned with the response so the caller can match the result to what
        // was sent.
        resultCallback?.Invoke(new EffectRequestResponse(response, payload));
        yield break;

        void FailedSetEffects(string message)
        {
            // The action name is lowercased into the message, e.g. Set gives "Failed to set page
            // effects: ...".
            Logger.LogError($"Failed to {action.ToString().ToLower()} page effects: {message}", false, true);
            resultCallback?.Invoke(new EffectRequestResponse(ServerResponse.Failed(message), payload));
        }
    }

    /// <summary>
    /// Catches any exception from deserialization and turns it into a false result with a prefixed
    /// message, so malformed JSON never escapes into the coroutine.
    /// </summary>
    private static bool TryParseResponse<T>(string json, out ServerResponse<T> response, out string errorMessage)
    {
        try
        {
            response = JsonConvert.DeserializeObject<ServerResponse<T>>(json);
            errorMessage = null;
            return true;
        }
        catch (Exception ex)
        {
            response = null;
            errorMessage = $"Failed to parse response from server: {ex.Message}";
            return false;
        }
    }

    /// <summary>
    /// Same contract as the generic overload, used for responses that carry no typed result.
    /// </summary>
    private static bool TryParseResponse(string json, out ServerResponse response, out string errorMessage)
    {
        try
        {
            response = JsonConvert.DeserializeObject<ServerResponse>(json);
            errorMessage = null;
            return true;
        }
        catch (Exception ex)
        {
            response = null;
            errorMessage = $"Failed to parse response from server: {ex.Message}";
            return false;
        }
    }
}
