using UnityEngine;
using UnityEngine.EventSystems;

namespace QUAROBEX
{
    /// <summary>
    /// Press feedback for a UI button: it shrinks a little while held down.
    /// </summary>
    public class UIEffect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Vector3 m_scale;
        private bool m_isPressed;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (m_isPressed) return;
            m_isPressed = true;
            m_scale = transform.localScale;
            transform.localScale = m_scale * 0.9f;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!m_isPressed) return;
            m_isPressed = false;
            transform.localScale = m_scale;
        }
    }
}
