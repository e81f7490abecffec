using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QUAROBEX
{
    /// <summary>
    /// Drags a tool (or its dragTarget) with the pointer and tweens it back to where the drag began.
    /// </summary>
    public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Transform dragTarget;
        /// <summary>
        /// Tool position minus trigger point: the trigger point is dragTarget.position - orginToTriggerOffset.
        /// </summary>
        public Vector3 orginToTriggerOffset;
        public float backTime = 0.3f;

        public Action<UGUIDrag, PointerEventData> OnBeginDragAction;
        public Action<UGUIDrag, PointerEventData> OnDragAction;
        public Action<UGUIDrag, PointerEventData> OnEndDragAction;
        public Action<UGUIDrag> OnTweenStartAction;
        public Action<UGUIDrag> OnTweenOverAction;

        private Vector3 m_startPos;
        private bool m_hasStartPos;
        private bool m_isDragging;
        private bool m_isTweening;
        private bool m_dragEnable = true;

        public bool isDragging
        {
            get { return m_isDragging; }
        }

        public Vector3 triggerPoint
        {
            get { return dragTarget.position - orginToTriggerOffset; }
        }

        void Awake()
        {
            if (dragTarget == null) dragTarget = transform;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!m_dragEnable || m_isTweening || m_isDragging) return;
            if (dragTarget == null) dragTarget = transform;
            m_startPos = dragTarget.localPosition;
            m_hasStartPos = true;
            m_isDragging = true;
            if (OnBeginDragAction != null) OnBeginDragAction(this, eventData);
            // A begin handler may refuse the drag (a locked tool), which leaves the tool in place.
            if (m_isDragging) FollowPointer(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!m_isDragging) return;
            FollowPointer(eventData);
            if (OnDragAction != null) OnDragAction(this, eventData);
        }

        /// <summary>
        /// Also called by code with null to drop the tool; a drag already stopped is ignored.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (!m_isDragging) return;
            m_isDragging = false;
            if (OnEndDragAction != null) OnEndDragAction(this, eventData);
            BackPosition();
        }

        void FollowPointer(PointerEventData eventData)
        {
            if (eventData == null || Camera.main == null) return;
            Vector3 p = Camera.main.ScreenToWorldPoint(eventData.position);
            dragTarget.position = new Vector3(p.x, p.y, dragTarget.position.z);
        }

        /// <summary>
        /// Stops following the pointer and tweens back to the local start place (its slot, even if
        /// the bar moved); drag is enabled again once back.
        /// </summary>
        public void BackPosition()
        {
            m_isDragging = false;
            if (m_isTweening) return;
            if (!m_hasStartPos || dragTarget.localPosition == m_startPos)
            {
                m_dragEnable = true;
                return;
            }
            m_isTweening = true;
            if (OnTweenStartAction != null) OnTweenStartAction(this);
            dragTarget.DOLocalMove(m_startPos, backTime).OnComplete(() =>
            {
                m_isTweening = false;
                m_dragEnable = true;
                if (OnTweenOverAction != null) OnTweenOverAction(this);
            });
        }

        public void SetDragEnable(bool enable)
        {
            m_dragEnable = enable;
            if (!enable) m_isDragging = false;
        }
    }
}
