/*
 * Asset that holds the sound-effect entries for all events and can be created from the Unity asset
 * menu. Lookups match the event name ignoring case, take the first match, and return null when
 * nothing matches.
 */
using System;
using System.Linq;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MEvents
{
    [CreateAssetMenu(fileName = "MEventSFXList", menuName = "TwitchTrolling/MEventSFXList")]
    public class MEventSFXList : ScriptableObject
    {
        public MEventSFX[] List = [];

        public MEventSFX GetEventSFX(string eventName)
        {
            return List.FirstOrDefault(x => x.EventName.Equals(eventName, StringComparison.OrdinalIgnoreCase));
        }

        public bool TryGetEventSFX(string eventName, out MEventSFX eventSFX)
        {
            eventSFX = GetEventSFX(eventName);

            return eventSFX != null;
        }
    }
}
