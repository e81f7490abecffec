// Stand-in for Unity's engine (UnityEngine.UI and Canvas): graphics, text, buttons and toggles.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        protected bool Clickable => isActiveAndEnabled && interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// The event data is ignored, so any mouse button clicks. Unity's Button reacts only to the
        /// left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (Clickable) onClick.Invoke(); }
    }

    public class ToggleGroup : UIBehaviour { }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool m_IsOn;

        // Turning a grouped toggle on turns off the others of its group (searched in its root's hierarchy).
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null)
                {
                    foreach (Toggle t in transform.root.GetComponentsInChildren<Toggle>(true))
                        if (t != this && t.group == group) t.isOn = false;
                }
                onValueChanged.Invoke(value);
            }
        }

        // A click turns a grouped toggle on (it stays on); a free toggle flips.
        public void OnPointerClick(PointerEventData eventData) { if (Clickable) isOn = group != null || !isOn; }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}
