using System.Collections.Generic;

namespace com.github.valrovia.TwitchTrolling.Patches
{
    internal static class ItemRubberDuck_Patches
    {
        /// <summary>
        /// The rubber ducks spawned by the event.
        /// </summary>
        public static readonly List<ItemRubberDuck> SpecialRubberDucks = [];
    }
}
