// Stand-in for the Unity engine: UnityEngine.UI components (plain state; nothing is drawn).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        /// <summary>As in Unity, kept within 0..1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public bool resizeTextForBestFit;
    }

    /// <summary>Receives pointer-down and pointer-up like Unity's Selectable, so a press on it stops there.</summary>
    public class Selectable : Behaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        internal bool CanClick { get { return interactable && isActiveAndEnabled; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// The pointer button in eventData is ignored here, so any click invokes onClick; Unity's
        /// Button reacts only to a left click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (CanClick) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public bool isOn;
        /// <summary>
        /// isOn is a plain field here, so a click flips it without raising any event, while Unity's
        /// Toggle.isOn setter also invokes onValueChanged.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (CanClick) isOn = !isOn; }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Shadow : Behaviour
    {
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }

    public abstract class LayoutGroup : Behaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
    }

    public class GraphicRaycaster : Behaviour { }
}
