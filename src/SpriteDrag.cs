using System;
using UnityEngine;

namespace QUAROBEX
{
    /// <summary>
    /// Drags a world-space sprite with the mouse: pressing over its own collider (on a layer of
    /// dragRayCastMask) picks it, it follows while held, and releasing drops it.
    /// </summary>
    public class SpriteDrag : MonoBehaviour
    {
        /// <summary>
        /// Only one sprite is dragged at a time, the first that the press picked.
        /// </summary>
        private static SpriteDrag m_draggingSprite;

        public int dragRayCastMask = ~0;
        /// <summary>
        /// When true, a press over a UI element does not start a drag.
        /// </summary>
        public bool dragCheckUGUI = true;
        public float dragOffsetZ;
        /// <summary>
        /// True: the object's own point follows the pointer (plus dragOffset); false: it keeps the
        /// offset from where it was grabbed.
        /// </summary>
        public bool isDragOriginPoint;
        public Vector2 dragOffset;
        public Action<GameObject> OnDragAction;
        public Action<GameObject> OnEndDragAction;

        private bool m_isDragging;
        private Vector2 m_grabOffset;
        private float m_startZ;

        void Update()
        {
            Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (!m_isDragging)
            {
                if (Input.GetMouseButtonDown(0) && m_draggingSprite == null && IsPointerOverSelf(point)) BeginDrag(point);
                return;
            }
            if (Input.GetMouseButton(0))
            {
                Vector2 p = point + dragOffset + m_grabOffset;
                transform.position = new Vector3(p.x, p.y, m_startZ + dragOffsetZ);
                if (OnDragAction != null) OnDragAction(gameObject);
            }
            else
            {
                m_isDragging = false;
                m_draggingSprite = null;
                Vector3 pos = transform.position;
                transform.position = new Vector3(pos.x, pos.y, m_startZ);
                if (OnEndDragAction != null) OnEndDragAction(gameObject);
            }
        }

        bool IsPointerOverSelf(Vector2 point)
        {
            if (dragCheckUGUI && UnityEngine.EventSystems.EventSystem.current != null &&
                UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return false;
            foreach (Collider2D col in Physics2D.OverlapPointAll(point, dragRayCastMask))
            {
                if (col.gameObject == gameObject) return true;
            }
            return false;
        }

        void BeginDrag(Vector2 point)
        {
            m_isDragging = true;
            m_draggingSprite = this;
            m_startZ = transform.position.z;
            m_grabOffset = isDragOriginPoint ? Vector2.zero : (Vector2)transform.position - point;
        }

        void OnDestroy()
        {
            if (m_draggingSprite == this) m_draggingSprite = null;
        }
    }
}
