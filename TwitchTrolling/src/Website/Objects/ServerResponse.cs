/*
 * Models the success, data and error envelope of a server reply, with factories for success with
 * or without data and for failure.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public class ServerResponse<T>
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        public static ServerResponse<T> Succeeded() => new ServerResponse<T> { Success = true };
        public static ServerResponse<T> Succeeded(T data) => new ServerResponse<T> { Success = true, Data = data };
        /// <summary>
        /// A failed response leaves Data at its default, and a successful one leaves Error null.
        /// </summary>
        public static ServerResponse<T> Failed(string error) => new ServerResponse<T> { Success = false, Error = error };
    }

    /// <summary>
    /// Fixes Data to a JObject; its factories hide the base ones with new so they return this
    /// non-generic type, which the other response wrappers store.
    /// </summary>
    public class ServerResponse : ServerResponse<JObject>
    {
        public static new ServerResponse Succeeded() => new ServerResponse { Success = true };
        public static new ServerResponse Succeeded(JObject data) => new ServerResponse { Success = true, Data = data };
        public static new ServerResponse Failed(string error) => new ServerResponse { Success = false, Error = error };
    }
}
