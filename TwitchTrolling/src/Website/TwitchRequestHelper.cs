/*
 * Checks in the background whether a Twitch login belongs to an eligible live channel and reports
 * the outcome through a callback. ValidateTwitchChannel starts a coroutine that looks the login up
 * through a Twitch user lookup service. The coroutine rejects the channel if the request fails, no
 * user is found, the reply cannot be parsed, or the user is banned, is neither affiliate nor
 * partner, is offline, or streams outside the R.E.P.O. category. Each rejection logs its reason
 * and passes it to the callback as a failed result; a channel that passes every check gets a
 * success.
 */
using BepInEx;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using com.github.valrovia.TwitchTrolling.Website.Objects;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using UnityEngine.Networking;

namespace com.github.valrovia.TwitchTrolling.Website
{
    internal static class TwitchRequestHelper
    {
        /// <summary>
        /// Returns at once; the callback runs later from the coroutine with the first failing
        /// check's message, or with success.
        /// </summary>
        public static void ValidateTwitchChannel(string username, Action<ValidateTwitchChannelResponse> resultCallback)
        {
            CoroutineRunner.Start(ValidateTwitchChannel_Coroutine(username, resultCallback));
        }

        private static IEnumerator ValidateTwitchChannel_Coroutine(string username, Action<ValidateTwitchChannelResponse> resultCallback)
        {
            // The name SampleStreamer, in any letter case, passes without a network request.
            if (username.Equals("SampleStreamer", StringComparison.OrdinalIgnoreCase))
            {
                resultCallback?.Invoke(ValidateTwitchChannelResponse.Succeeded());
                yield break;
            }

            // Escaping keeps the login a single query value, so a name holding & or spaces cannot
            // add parameters.
            string url = "https://api.ivr.fi/v2/twitch/user?login=" + Uri.EscapeDataString(username);

            using UnityWebRequest request = UnityWebRequest.Get(url);
            // The request identifies itself with the plugin name and version.
            request.SetRequestHeader("User-Agent", $"{MyPluginInfo.PLUGIN_NAME}/{MyPluginInfo.PLUGIN_VERSION}");
            request.downloadHandler = new DownloadHandlerBuffer();

            // Suspends the coroutine until the request completes, so the checks below run on a
            // later frame.
            yield return request.SendWebRequest();

            // Connection, processing and HTTP-status failures get separate messages, and the last
            // branch takes any other non-success state; a 404 reply, for example, reaches the
            // ProtocolError branch as error 404.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                Handle_TwitchValidationError_Callback("Failed to connect to Twitch API server");
                yield break;
            }
            else if (request.result == UnityWebRequest.Result.DataProcessingError)
            {
                Handle_TwitchValidationError_Callback("Failed to process response from Twitch API server");
                yield break;
            }
            else if (request.result == UnityWebRequest.Result.ProtocolError)
            {
                Handle_TwitchValidationError_Callback($"Twitch API server returned error {request.responseCode}");
                yield break;
            }
            else if (request.result != UnityWebRequest.Result.Success)
            {
                Handle_TwitchValidationError_Callback($"Twitch API server returned error {request.responseCode}");
                yield break;
            }

            string response = request.downloadHandler.text;

            // Some functionality requires a valid Twitch channel to be connected.
            // Validate by using a third-party API.
            JArray array;
            JObject user;

            try
            {
                array = JArray.Parse(response);

                // An empty array means no user has that login.
                if (array.Count == 0)
                {
                    Handle_TwitchValidationError_Callback("Twitch user not found");
                    yield break;
                }

                // Only the first element is used; if it is not an object the cast throws and is
                // handled by the catch below.
                user = (JObject)array[0];
            }
            catch (Exception e)
            {
                // The callback gets a short message first, and the exception itself is logged
                // afterwards.
                Handle_TwitchValidationError_Callback("Failed to parse response from Twitch API server");
                Logger.LogError(e, false, false);
                yield break;
            }

            bool isBanned = user.Value<bool>("banned");
            if (isBanned)
            {
                Handle_TwitchValidationError_Callback("Twitch user is banned");
                yield break;
            }

            // A missing roles object is swapped for an empty one, so the role reads below fall
            // back to false instead of failing.
            JObject roles = user.Value<JObject>("roles") ?? new JObject();

            bool isAffiliate = roles.Value<bool?>("isAffiliate") ?? false;
            bool isPartner = roles.Value<bool?>("isPartner") ?? false;

            // Either role is enough; only a user with neither is rejected.
            if (!isAffiliate && !isPartner)
            {
                Handle_TwitchValidationError_Callback("Twitch user is not affiliate or partner");
                yield break;
            }

            // Unlike roles and game, stream gets no empty fallback, because a missing stream is
            // what marks the channel as offline.
            JObject stream = user.Value<JObject>("stream");

            if (stream == null)
            {
                Handle_TwitchValidationError_Callback("Twitch user is not live");
                yield break;
            }

            // A missing game or displayName becomes an empty string, which never equals the
            // required name and so fails the category check.
            JObject game = stream.Value<JObject>("game") ?? new JObject();

            string categoryName = game.Value<string>("displayName") ?? string.Empty;
            string requiredCategoryName = "R.E.P.O.";

            // The match ignores case, so r.e.p.o. passes, but the spelling and dots must otherwise
            // match exactly.
            if (!categoryName.Equals(requiredCategoryName, StringComparison.OrdinalIgnoreCase))
            {
                Handle_TwitchValidationError_Callback($"Twitch user is not in the {requiredCategoryName} category");
                yield break;
            }

            // Reached only after every check above has passed.
            resultCallback?.Invoke(ValidateTwitchChannelResponse.Succeeded());

            // The local function captures resultCallback, so each failure path logs and reports
            // through the same callback without passing it along.
            void Handle_TwitchValidationError_Callback(string message)
            {
                Logger.LogError($"Twitch validation error: {message}", false, true);
                resultCallback?.Invoke(ValidateTwitchChannelResponse.Failed(message));
            }
        }
    }
}
