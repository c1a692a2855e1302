// Stand-in for the Unity engine: uGUI (Canvas, CanvasGroup, Graphic, Image, Text, Selectables, layout helpers). Nothing is drawn; values are stored.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay }
    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder;
        Canvas parentCanvas => transform.parent == null ? null : UI.UIUtil.NearestCanvas(transform.parent);
        // The order it is drawn in: a nested canvas draws with its root.
        internal int effectiveSortingOrder { get { var c = this; while (c.parentCanvas != null) c = c.parentCanvas; return c.sortingOrder; } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}

namespace UnityEngine.UI
{
    static class UIUtil
    {
        internal static Canvas NearestCanvas(Transform t)
        {
            for (; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) return c; }
            return null;
        }
        // The enabled CanvasGroups that act on t: its own and its parents', stopping after one that ignores parent groups.
        internal static System.Collections.Generic.List<CanvasGroup> Groups(Transform t)
        {
            var list = new System.Collections.Generic.List<CanvasGroup>();
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled) { list.Add(g); stop |= g.ignoreParentGroups; }
                if (stop) break;
            }
            return list;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Filled }
        public Sprite sprite;
        public Type type = Type.Simple;
        public bool preserveAspect;
        float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle = FontStyle.Normal;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    /// <summary>
    /// GraphicRaycaster, CanvasScaler, VerticalLayoutGroup and ContentSizeFitter have empty bodies
    /// here: nothing is raycast, scaled, laid out or resized, unlike Unity's components of these
    /// names.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : MonoBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour { }

    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : MonoBehaviour { }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : MonoBehaviour { }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        /// <summary>
        /// colors starts as an all-zero block (transparent black) here, whereas a Unity Selectable
        /// starts with ColorBlock.defaultColorBlock, whose normal color is white.
        /// </summary>
        public ColorBlock colors;
        // Interactable itself and through every CanvasGroup that acts on it.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            foreach (var g in UIUtil.Groups(transform)) if (!g.interactable) return false;
            return true;
        }
        // The graphic a pointer hits: targetGraphic, else a Graphic on the same object.
        internal Graphic HitGraphic => targetGraphic != null ? targetGraphic : GetComponent<Graphic>();
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        internal void Press() { if (isActiveAndEnabled && IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        /// <summary>
        /// graphic is only stored here: changing isOn never shows or hides it, whereas Unity's
        /// Toggle fades its graphic in or out.
        /// </summary>
        public Graphic graphic;
        bool m_IsOn;
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(m_IsOn); } }
        internal void Press() { if (isActiveAndEnabled && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float m_MinValue, m_MaxValue = 1f, m_Value;
        bool m_WholeNumbers;
        RectTransform m_FillRect, m_HandleRect;

        /// <summary>
        /// Re-clamping after a min, max or wholeNumbers change calls Set with notify false, so
        /// onValueChanged stays silent here; Unity's Slider sends the callback when such a change
        /// moves the value.
        /// </summary>
        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, false); UpdateVisuals(); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, false); UpdateVisuals(); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value, false); UpdateVisuals(); } }
        public RectTransform fillRect { get => m_FillRect; set { m_FillRect = value; UpdateVisuals(); } }
        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }

        void Set(float input, bool notify)
        {
            float v = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (notify) onValueChanged.Invoke(v);
        }

        // Left to right: the fill's anchors span 0..value and the handle is anchored at value.
        void UpdateVisuals()
        {
            float n = Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            if (m_FillRect != null)
            {
                m_FillRect.anchorMin = new Vector2(0f, m_FillRect.anchorMin.y);
                m_FillRect.anchorMax = new Vector2(n, m_FillRect.anchorMax.y);
            }
            if (m_HandleRect != null)
            {
                m_HandleRect.anchorMin = new Vector2(n, m_HandleRect.anchorMin.y);
                m_HandleRect.anchorMax = new Vector2(n, m_HandleRect.anchorMax.y);
            }
        }
    }
}
