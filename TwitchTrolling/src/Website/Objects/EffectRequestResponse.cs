/*
 * Bundles a server response with the list of effect payloads it carried.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace com.github.valrovia.TwitchTrolling.Website.Objects
{
    public class EffectRequestResponse
    {
        public ServerResponse ServerResponse { get; set; }
        /// <summary>
        /// The constructor overwrites this empty-list default, so passing null leaves
        /// EffectsPayload null.
        /// </summary>
        public List<EffectPayload> EffectsPayload { get; set; } = [];

        public EffectRequestResponse(ServerResponse serverResponse, List<EffectPayload> effectsPayload)
        {
            this.ServerResponse = serverResponse;
            this.EffectsPayload = effectsPayload;
        }
    }
}
