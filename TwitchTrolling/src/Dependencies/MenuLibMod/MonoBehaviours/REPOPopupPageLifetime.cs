/*
 * Tracks which popup pages are currently enabled, so other code can find an open menu page by
 * searching Instances. The page component is looked up once and cached. Enabling the object adds
 * the page if it is not already listed, and disabling removes it.
 */
using System.Collections.Generic;
using MenuLib.MonoBehaviors;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Dependencies.MenuLibMod.MonoBehaviours
{
    public class REPOPopupPageLifetime : MonoBehaviour
    {
        /// <summary>
        /// Shared by every lifetime component, so it lists enabled pages from all popup objects at
        /// once.
        /// </summary>
        private static readonly List<REPOPopupPage> _instances = [];

        public static IReadOnlyList<REPOPopupPage> Instances => _instances;

        private REPOPopupPage _page;

        public REPOPopupPage Page
        {
            get
            {
                if (_page == null)
                {
                    _page = GetComponent<REPOPopupPage>();
                }

                return _page;
            }
        }

        private void OnEnable()
        {
            if (!_instances.Contains(Page))
            {
                _instances.Add(Page);
            }
        }

        private void OnDisable()
        {
            _instances.Remove(Page);
        }
    }
}
