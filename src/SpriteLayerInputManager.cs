using UnityEngine;
using UnityEngine.Events;

namespace QUAROBEX
{
    /// <summary>
    /// Turns a tap on a 2D sprite collider (pressed and released over the same one) into a
    /// TouchEvent for onClick.
    /// </summary>
    public class SpriteLayerInputManager : MonoBehaviour
    {
        public class TouchEvent
        {
            public GameObject pointerOnObject;
        }

        public UnityEvent<TouchEvent> onClick = new UnityEvent<TouchEvent>();
        private GameObject m_downObject;

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_downObject = ObjectUnderPointer();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                GameObject upObject = ObjectUnderPointer();
                if (upObject != null && upObject == m_downObject)
                {
                    onClick.Invoke(new TouchEvent { pointerOnObject = upObject });
                }
                m_downObject = null;
            }
        }

        private GameObject ObjectUnderPointer()
        {
            // An open popup covers the sprites.
            if (Camera.main == null || BasePopUp.isAnyOpen) return null;
            Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            return col ? col.gameObject : null;
        }
    }
}
