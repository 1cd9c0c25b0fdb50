// Stand-in for Unity's UI and TextMeshPro: RectTransform, Canvas, Image, VerticalLayoutGroup,
// TextMeshProUGUI and Color. The renderer's part is a static event raised with each active text
// that appears or changes, which the host prints.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
        public Vector2 anchoredPosition;
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperRight,
        LowerLeft,
        LowerRight,
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);

        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public class Canvas : Behaviour
    {
    }

    public class Sprite : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class VerticalLayoutGroup : Behaviour
    {
        public TextAnchor childAlignment;
    }
}

namespace TMPro
{
    using UnityEngine;

    public enum TextAlignmentOptions
    {
        Left,
        Right,
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField]
        private string _text = "";

        /// <summary>
        /// The renderer's part: raised when an active text appears or changes.
        /// </summary>
        public static event Action<TextMeshProUGUI> Rendered;

        public float fontSize = 36f;
        public Color color = Color.white;
        public TextAlignmentOptions alignment;

        public string text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                if (isActiveAndEnabled)
                {
                    Rendered?.Invoke(this);
                }
            }
        }

        private void OnEnable()
        {
            Rendered?.Invoke(this);
        }
    }
}
