// Stand-in for the Unity engine's UI (UnityEngine.UI): graphics, texts, images, buttons, toggles, scroll views and the
// layout group base; only the members the game calls. Nothing renders and no layout pass runs: a UI element keeps what
// is set on it, a button's click runs its listeners and a toggle that changes raises onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public struct UIVertex { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = new Color (1f, 1f, 1f, 1f);

        [Obsolete]
        protected virtual void OnFillVBO (List<UIVertex> vbo) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent ();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent ();

        bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke (value);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public bool vertical { get; set; } = true;

        // (0, 1) is the top of the list, where a list starts.
        public Vector2 normalizedPosition { get; set; } = new Vector2 (0f, 1f);
    }

    public static class LayoutUtility
    {
        // No element of the stand-in declares a layout size, so every size is the engine's default, 0.
        public static float GetMinSize (RectTransform rect, int axis) { return 0f; }
        public static float GetPreferredSize (RectTransform rect, int axis) { return 0f; }
        public static float GetFlexibleSize (RectTransform rect, int axis) { return 0f; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset ();
        public RectOffset padding { get { return m_Padding; } set { SetProperty (ref m_Padding, value); } }

        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { SetProperty (ref m_ChildAlignment, value); } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        readonly List<RectTransform> m_RectChildren = new List<RectTransform> ();
        protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

        Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

        // Collects the active RectTransform children, which the axis passes then lay out.
        public virtual void CalculateLayoutInputHorizontal ()
        {
            m_RectChildren.Clear ();
            foreach (Transform child in rectTransform) {
                RectTransform rect = child as RectTransform;
                if (rect != null && rect.gameObject.activeSelf)
                    m_RectChildren.Add (rect);
            }
        }

        public abstract void CalculateLayoutInputVertical ();
        public abstract void SetLayoutHorizontal ();
        public abstract void SetLayoutVertical ();

        protected float GetTotalMinSize (int axis) { return m_TotalMinSize[axis]; }
        protected float GetTotalPreferredSize (int axis) { return m_TotalPreferredSize[axis]; }
        protected float GetTotalFlexibleSize (int axis) { return m_TotalFlexibleSize[axis]; }

        protected void SetLayoutInputForAxis (float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0) {
                m_TotalMinSize.x = totalMin;
                m_TotalPreferredSize.x = totalPreferred;
                m_TotalFlexibleSize.x = totalFlexible;
            } else {
                m_TotalMinSize.y = totalMin;
                m_TotalPreferredSize.y = totalPreferred;
                m_TotalFlexibleSize.y = totalFlexible;
            }
        }

        // Where the children start along the axis: after the padding, shifted by the alignment's share of the space left.
        protected float GetStartOffset (int axis, float requiredSpaceWithoutPadding)
        {
            float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float surplusSpace = rectTransform.rect.size[axis] - requiredSpace;
            float alignmentOnAxis = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + surplusSpace * alignmentOnAxis;
        }

        // Nothing is drawn, so a child's place is not kept.
        protected void SetChildAlongAxis (RectTransform rect, int axis, float pos, float size) { }

        protected void SetProperty<T> (ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals (newValue)))
                return;
            currentValue = newValue;
        }
    }
}
