/*
 * Gives non-MonoBehaviour code a place to run coroutines. The first Start creates one hidden
 * object that survives scene loads, and later calls reuse it. Stop never creates that object.
 */
using System.Collections;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour, on one object kept across scene loads.
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
        private static CoroutineRunner _instance;

        private static CoroutineRunner Instance
        {
            get
            {
                // Unity's == also reports a destroyed object as null, so a runner that was
                // destroyed is created again.
                if (_instance == null)
                {
                    var gameObject = new GameObject("TwitchTrolling CoroutineRunner");
                    DontDestroyOnLoad(gameObject);
                    _instance = gameObject.AddComponent<CoroutineRunner>();
                }

                return _instance;
            }
        }

        public static Coroutine Start(IEnumerator routine)
        {
            // A null routine returns null without creating the runner.
            return routine == null ? null : Instance.StartCoroutine(routine);
        }

        public static void Stop(Coroutine routine)
        {
            // With no runner, nothing can be running, so nothing is created just to stop.
            if (routine != null && _instance != null)
            {
                _instance.StopCoroutine(routine);
            }
        }
    }
}
