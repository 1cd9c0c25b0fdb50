/*
 * Shows on-screen messages about viewer actions, using a fixed pool of reused UI items. On Start
 * it removes any children under the message list, positions the list from config, then creates 30
 * inactive items as its children. Each message takes the item that has gone longest unused, fills
 * and re-enables it, and moves it to the end of the list. The item is then returned to the back of
 * the queue, so the 31st message reuses the first message's item. Spawn and event messages are
 * formatted with colored names before reaching ShowMessage, which does nothing when messages are
 * disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.github.valrovia.TwitchTrolling.Enums;
using com.github.valrovia.TwitchTrolling.Extensions;
using com.github.valrovia.TwitchTrolling.Managers;
using com.github.valrovia.TwitchTrolling.MEvents.BaseEvents;
using com.github.valrovia.TwitchTrolling.Objects;
using com.github.valrovia.TwitchTrolling.Twitch.Objects;

namespace com.github.valrovia.TwitchTrolling.MonoBehaviours
{
    public class MessageManager : MonoBehaviour
    {
        public static MessageManager Instance { get; private set; }
        public static bool IsEnabled => ConfigManager.Message_Enabled.Value;

        /// <summary>
        /// Items are put back in the queue right after use, so once CreatePool has run, the front
        /// of the queue is always the item that has gone longest without reuse.
        /// </summary>
        private readonly Queue<RectTransform> _pool = new Queue<RectTransform>();
        private readonly int _poolSize = 30;

        [SerializeField] private RectTransform _messageListTransform;
        [SerializeField] public RectTransform _messageItemPrefab;

        private void Awake()
        {
            // A second instance destroys its own game object, leaving the first one as Instance.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        private void Start()
        {
            // The child count is read before the pool exists, so DeleteMessages removes only
            // children that were already there; the pool items are added afterwards.
            DeleteMessages();
            ApplyConfigSettings();
            CreatePool();
        }

        private void DeleteMessages()
        {
            int childCount = _messageListTransform.childCount;

            // The loop runs from the last child to the first, and each child is only queued for
            // destruction by Destroy.
            for (int i = childCount - 1; i >= 0; i--)
            {
                Transform child = _messageListTransform.GetChild(i);

                if (child != null)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        private void CreatePool()
        {
            for (int i = 0; i < _poolSize; i++)
            {
                RectTransform messageItem = Instantiate(_messageItemPrefab);
                messageItem.SetParent(_messageListTransform);
                messageItem.gameObject.SetActive(false);

                _pool.Enqueue(messageItem);
            }
        }

        public void ShowSpawnEnemyMessage(ViewerSpawnData viewerSpawnData)
        {
            string enemyName;

            // With no target name, a TotalSpawnCount of 3 gives "3x random enemies" and a count of
            // 1 gives "1x random enemy". A named target uses the name as given, whatever the
            // count.
            if (string.IsNullOrEmpty(viewerSpawnData.TargetEnemyName))
            {
                if (viewerSpawnData.TotalSpawnCount > 1)
                {
                    enemyName = "random enemies";
                }
                else
                {
                    enemyName = "random enemy";
                }
            }
            else
            {
                enemyName = viewerSpawnData.TargetEnemyName;
            }

            string viewerName = viewerSpawnData.Viewer.GetDisplayNameWithColor();
            // Produces text of the form "<colored viewer> spawned 2x <colored enemy name>
            // <SpawnReason>".
            string message = $"{viewerName} spawned {viewerSpawnData.TotalSpawnCount}x {enemyName.RichColor(ConfigManager.MessageColors_EnemyNameColor_Value)} {viewerSpawnData.SpawnReason}";

            ShowMessage(message);
        }

        public void ShowExecuteMEventMessage(ViewerData viewerData, MEvent mEvent)
        {
            // The overloads chain together. This one takes the event's configured bits price, so a
            // price of 133 gives the reason "by cheering 133 bits".
            ShowExecuteMEventMessage(viewerData, mEvent, mEvent.BitsPrice.Value);
        }

        public void ShowExecuteMEventMessage(ViewerData viewerData, MEvent mEvent, int bitsPaid)
        {
            ShowExecuteMEventMessage(viewerData, mEvent, $"by cheering {bitsPaid} bits");
        }

        public void ShowExecuteMEventMessage(ViewerData viewerData, MEvent mEvent, string reason)
        {
            string viewerName = viewerData.GetDisplayNameWithColor();
            string message = $"{viewerName} triggered {mEvent.Name.RichColor(ConfigManager.MessageColors_EventNameColor_Value)} {reason}";
            
            ShowMessage(message);
        }

        public void ShowMessage(string message)
        {
            ShowMessage(message, new MessageSettings());
        }

        public void ShowMessage(string message, MessageSettings messageSettings)
        {
            // The disabled check sits here, so every kind of message is dropped the same way and
            // the pool is left untouched.
            if (!IsEnabled)
            {
                return;
            }

            SpawnMessageItemFromPool(message, messageSettings);
        }

        private RectTransform SpawnMessageItemFromPool(string text, MessageSettings messageSettings)
        {
            // The pool is empty only before CreatePool has run in Start, because every item taken
            // out is put back.
            if (_pool.Count == 0)
            {
                Logger.LogError("MessageManager: Failed to spawn MessageItem from pool. MessageItem pool is empty.");
                return null;
            }

            RectTransform messageItem = _pool.Dequeue();

            // An item that has been destroyed is dropped from the rotation without being
            // re-enqueued, which permanently shrinks the pool by one.
            if (messageItem == null)
            {
                return null;
            }

            // Turning the item off and then on again makes Unity run its OnEnable logic again,
            // even if it was still visible from an earlier message.
            messageItem.gameObject.SetActive(false);

            if (messageItem.TryGetComponent(out MessageItem messageItemComponent))
            {
                messageItemComponent.ApplySettings(messageSettings);
                messageItemComponent.SetText(text);
            }

            messageItem.gameObject.SetActive(true);
            // Moving the item to the last sibling places the newest message at the end of the
            // vertical layout.
            messageItem.SetAsLastSibling();

            // Putting the item at the back of the queue means it is reused only after every other
            // pool item.
            _pool.Enqueue(messageItem);
            return messageItem;
        }

        private void ApplyConfigSettings()
        {
            ApplyMessageListSettings();
        }

        private void ApplyMessageListSettings()
        {
            if (_messageListTransform == null)
            {
                return;
            }

            if (!_messageListTransform.TryGetComponent(out VerticalLayoutGroup layoutGroup))
            {
                return;
            }

            ScreenAnchor screenAnchor = ConfigManager.Message_ScreenAnchor.Value;
            float x = ConfigManager.Message_XOffset.Value;
            float y = ConfigManager.Message_YOffset.Value;
            // Offsets are entered as distances inward from the chosen corner, and the code flips
            // the sign where the inward direction is negative. For example, TopRight with X 10 and
            // Y 20 gives an anchoredPosition of (-10, -20), while BottomLeft keeps both values
            // positive.
            float xOffset = x;
            float yOffset = y;

            switch (screenAnchor)
            {
                case ScreenAnchor.BottomRight:
                    xOffset = x * -1;
                    break;
                case ScreenAnchor.TopRight:
                    xOffset = x * -1;
                    yOffset = y * -1;
                    break;
                case ScreenAnchor.TopLeft:
                    yOffset = y * -1;
                    break;
            }

            // The child alignment follows the same corner, so messages stack from that corner.
            switch (screenAnchor)
            {
                case ScreenAnchor.BottomRight:
                    layoutGroup.childAlignment = TextAnchor.LowerRight;
                    break;
                case ScreenAnchor.BottomLeft:
                    layoutGroup.childAlignment = TextAnchor.LowerLeft;
                    break;
                case ScreenAnchor.TopRight:
                    layoutGroup.childAlignment = TextAnchor.UpperRight;
                    break;
                case ScreenAnchor.TopLeft:
                    layoutGroup.childAlignment = TextAnchor.UpperLeft;
                    break;
            }

            // The anchors and the pivot are all set to the same corner, which pins the list there.
            // TopLeft, and any other value, falls through to (0, 1).
            Vector2 anchor = screenAnchor switch
            {
                ScreenAnchor.BottomRight => new Vector2(1, 0),
                ScreenAnchor.BottomLeft => new Vector2(0, 0),
                ScreenAnchor.TopRight => new Vector2(1, 1),
                _ => new Vector2(0, 1),
            };

            _messageListTransform.anchorMin = anchor;
            _messageListTransform.anchorMax = anchor;
            _messageListTransform.pivot = anchor;
            _messageListTransform.anchoredPosition = new Vector2(xOffset, yOffset);
        }

        /// <summary>
        /// Does nothing when no instance exists. It only repositions the list; the pool and
        /// existing messages are left as they are.
        /// </summary>
        public static void OnConfigSettingsChanged()
        {
            Instance?.ApplyConfigSettings();
        }
    }
}
