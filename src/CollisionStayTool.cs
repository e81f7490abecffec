using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace QUAROBEX
{
    /// <summary>
    /// A drag tool that must be held over a target for stayTime: it reports placing in, placing
    /// out, and the completed stay.
    /// </summary>
    public class CollisionStayTool : CollisionTriggerTool
    {
        [Serializable]
        public class CollisionStayToolEvent : UnityEvent<CollisionStayTool> { }

        public float stayTime = 2f;
        public CollisionStayToolEvent onPlaceIn = new CollisionStayToolEvent();
        public CollisionStayToolEvent onPlaceOut = new CollisionStayToolEvent();
        public CollisionStayToolEvent onStay = new CollisionStayToolEvent();

        private float m_stayTimer;
        private bool m_isStayed;

        protected override void Hover(Collider2D col)
        {
            if (col == currentCollider) return;
            // Place-out is raised while currentCollider is still the target being left.
            if (currentCollider != null) onPlaceOut.Invoke(this);
            currentCollider = col;
            m_stayTimer = 0;
            m_isStayed = false;
            if (col != null) onPlaceIn.Invoke(this);
        }

        protected override void OnToolHold()
        {
            base.OnToolHold();
            if (currentCollider == null || m_isStayed) return;
            m_stayTimer += Time.deltaTime;
            if (m_stayTimer >= stayTime)
            {
                m_isStayed = true;
                onStay.Invoke(this);
            }
        }

        protected override void OnToolEndDrag(PointerEventData eventData)
        {
            toolLeavePlace();
            base.OnToolEndDrag(eventData);
        }

        /// <summary>
        /// The tool leaves its target: place-out is raised (if the target still exists) and the
        /// stay starts over.
        /// </summary>
        public void toolLeavePlace()
        {
            if (currentCollider != null) onPlaceOut.Invoke(this);
            currentCollider = null;
            m_stayTimer = 0;
            m_isStayed = false;
        }
    }
}
