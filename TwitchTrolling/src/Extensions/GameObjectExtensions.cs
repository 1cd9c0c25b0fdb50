using com.github.valrovia.MetadataUtils.Extensions;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Extensions
{
    internal static class GameObjectExtensions
    {
        public const string ViewerDataKey = "ViewerData";

        /// <summary>
        /// Marks an object as spawned for the viewer, in its MetadataUtils metadata.
        /// </summary>
        public static void SetViewerMetadata(this GameObject gameObject, ViewerData viewerData)
        {
            if (gameObject == null)
            {
                return;
            }

            gameObject.GetOrCreateMetadata().Set(ViewerDataKey, viewerData);
        }
    }
}
