/*
 * Tracks which registered 2D collider a dragged tool's tip is over. Start caches the default
 * sprite and collects the colliders under collidersContainer; each drag start collects them again
 * and clears the current target. Drag events and the per-frame hold both run CheckHover, which
 * takes the first enabled registered collider at triggerPoint and passes it, or null, to the
 * virtual Hover that subclasses such as CollisionStayTool replace. The indicator methods toggle
 * each collider's Indicator child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// A drag tool that reports when its trigger point is over one of the colliders under
    /// collidersContainer. Hover is raised once per frame while it stays over a target.
    /// </summary>
    public class CollisionTriggerTool : BaseTool
    {
        /// <summary>
        /// Serializable lets Unity show and save the event in the Inspector.
        /// </summary>
        [Serializable]
        public class CollisionTriggerToolEvent : UnityEvent<CollisionTriggerTool> { }

        public Transform collidersContainer;
        public Image tool_default_Image;
        public CollisionTriggerToolEvent onBeginDrag = new CollisionTriggerToolEvent();
        public CollisionTriggerToolEvent onHover = new CollisionTriggerToolEvent();
        public CollisionTriggerToolEvent onEndDrag = new CollisionTriggerToolEvent();

        /// <summary>
        /// Snapshot of the targets, filled at Start and at each drag start; colliders added
        /// mid-drag are not checked until the next drag.
        /// </summary>
        private List<Collider2D> m_colliders = new List<Collider2D>();
        private Collider2D m_currentCollider;
        private Sprite m_cacheDefaultSprite;
        private bool m_isShowToolTips;
        /// <summary>
        /// -1 matches no frame, so the first check always reaches Hover.
        /// </summary>
        private int m_hoverFrame = -1;
        /// <summary>
        /// Result of the last check, null included; this, not currentCollider, is what the
        /// once-a-frame rule compares.
        /// </summary>
        private Collider2D m_hoverCollider;

        /// <summary>
        /// The last target hovered during the current drag; null until one is hovered.
        /// </summary>
        public Collider2D currentCollider
        {
            get { return m_currentCollider; }
            // Protected so that subclasses such as CollisionStayTool can set or clear the target.
            protected set { m_currentCollider = value; }
        }

        public Sprite cacheDefaultSprite
        {
            get { return m_cacheDefaultSprite; }
        }

        public bool IsShowToolTips
        {
            get { return m_isShowToolTips; }
            set { m_isShowToolTips = value; }
        }

        protected override void Start()
        {
            base.Start();
            if (tool_default_Image != null) m_cacheDefaultSprite = tool_default_Image.sprite;
            UpdateContainer();
        }

        public void UpdateContainer()
        {
            m_colliders.Clear();
            if (collidersContainer != null)
            {
                // Inactive children are skipped, and a collider on the container itself is
                // included.
                m_colliders.AddRange(collidersContainer.GetComponentsInChildren<Collider2D>());
            }
        }

        protected override void OnToolBeginDrag(PointerEventData eventData)
        {
            UpdateContainer();
            m_currentCollider = null;
            m_hoverCollider = null;
            onBeginDrag.Invoke(this);
        }

        protected override void OnToolDrag(PointerEventData eventData)
        {
            CheckHover();
        }

        protected override void OnToolHold()
        {
            CheckHover();
        }

        protected override void OnToolEndDrag(PointerEventData eventData)
        {
            onEndDrag.Invoke(this);
        }

        void CheckHover()
        {
            Collider2D col = null;
            // When several registered colliders overlap the point, only the first one returned
            // counts.
            foreach (Collider2D hit in Physics2D.OverlapPointAll(triggerPoint))
            {
                if (hit.enabled && m_colliders.Contains(hit))
                {
                    col = hit;
                    break;
                }
            }
            // The same target is reported at most once a frame, however many drag events arrive.
            if (col != null && col == m_hoverCollider && m_hoverFrame == Time.frameCount) return;
            // Null is not deduplicated, so every check with nothing under the tip reaches Hover.
            m_hoverFrame = Time.frameCount;
            m_hoverCollider = col;
            Hover(col);
        }

        /// <summary>
        /// col is the target under the trigger point, or null.
        /// </summary>
        protected virtual void Hover(Collider2D col)
        {
            // Null is ignored, so after the tip leaves a target, currentCollider still names it
            // until the next drag starts.
            if (col == null) return;
            m_currentCollider = col;
            onHover.Invoke(this);
        }

        public void showIndicators()
        {
            foreach (Collider2D col in m_colliders)
            {
                showIndicator(col);
            }
        }

        public void showIndicator(Collider2D col)
        {
            SetIndicator(col, true);
        }

        public void removeIndicators()
        {
            foreach (Collider2D col in m_colliders)
            {
                SetIndicator(col, false);
            }
        }

        public void removeIndicator(string colliderName)
        {
            foreach (Collider2D col in m_colliders)
            {
                // Every registered collider with that name is turned off, not just the first.
                if (col != null && col.name == colliderName) SetIndicator(col, false);
            }
        }

        void SetIndicator(Collider2D col, bool show)
        {
            if (col == null) return;
            // Find looks only at direct children named Indicator.
            Transform indicator = col.transform.Find("Indicator");
            if (indicator != null) indicator.gameObject.SetActive(show);
        }
    }
}
