using System;
using System.Collections;
using System.Collections.Generic;
using com.github.valrovia.TwitchTrolling.MonoBehaviours;
using UnityEngine;

namespace com.github.valrovia.TwitchTrolling.Twitch.Managers
{
    /// <summary>
    /// What viewers bought while events could not play waits here, in order. It plays once events
    /// have been able to play for a few seconds (so a level can settle first), or at once on
    /// !playqueue.
    /// </summary>
    internal static class TwitchEventQueue
    {
        private const float SettleSeconds = 5f;

        private static readonly Queue<(ProductType ProductType, Action Play)> _queue = new();

        public static int Count => _queue.Count;

        public static void Initialize()
        {
            CoroutineRunner.Start(PlayWhenReady_Coroutine());
        }

        public static void Enqueue(ProductType productType, Action play)
        {
            _queue.Enqueue((productType, play));
            Logger.LogInfo($"TwitchEventQueue: Queued {productType}; {_queue.Count} waiting.");
        }

        /// <summary>
        /// Plays everything waiting, as long as events can play; what cannot play stays queued.
        /// </summary>
        public static void PlayQueue()
        {
            while (_queue.Count > 0 && TwitchEventHandler.CanPlayEvents())
            {
                var (productType, play) = _queue.Dequeue();
                Logger.LogInfo($"TwitchEventQueue: Playing queued {productType}.");
                play();
            }
        }

        private static IEnumerator PlayWhenReady_Coroutine()
        {
            float readySince = float.MaxValue;

            while (true)
            {
                yield return null;

                if (!TwitchEventHandler.CanPlayEvents())
                {
                    readySince = float.MaxValue;
                    continue;
                }

                readySince = Math.Min(readySince, Time.time);

                if (_queue.Count > 0 && Time.time - readySince >= SettleSeconds)
                {
                    PlayQueue();
                }
            }
        }
    }
}
