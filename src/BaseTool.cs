using Plugins.Billing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// A tool on the first bar, dragged with its UGUIDrag. The kinds of tool react to the drag
    /// through the OnTool* hooks.
    /// </summary>
    public class BaseTool : MonoBehaviour
    {
        public UGUIDrag drager;
        public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.None;
        public string startDragVoicePath;
        private bool m_isUnlocked;
        private bool m_isFinished;

        /// <summary>
        /// A premium tool stays locked until it is unlocked or the full version is owned.
        /// </summary>
        private bool isLocked
        {
            get
            {
                return !m_isUnlocked && iapShopType != IapPopUp.IapShopType.None &&
                       !BillingService.IsOwned(IapPopUp.FullVersionId);
            }
        }

        protected virtual void Start()
        {
            if (drager == null) drager = GetComponent<UGUIDrag>();
            drager.OnBeginDragAction += OnDragerBeginDrag;
            drager.OnDragAction += OnDragerDrag;
            drager.OnEndDragAction += OnDragerEndDrag;
            ShowLock(isLocked);
        }

        private void Update()
        {
            if (drager != null && drager.isDragging) OnToolHold();
        }

        public void Unlock()
        {
            m_isUnlocked = true;
            ShowLock(false);
        }

        void ShowLock(bool show)
        {
            Transform lockMark = transform.Find("Lock");
            if (lockMark != null) lockMark.gameObject.SetActive(show);
        }

        /// <summary>
        /// Turned off, the tool stops following the pointer until it is back in place.
        /// </summary>
        public void SetDragEnable(bool enable)
        {
            drager.SetDragEnable(enable);
        }

        /// <summary>
        /// Reports the tool done (once), sends it back, greys it and stops further drags.
        /// </summary>
        public void FinishTool()
        {
            if (m_isFinished) return;
            m_isFinished = true;
            Messenger.DispatchEvent<string>("event_tool_done", gameObject.name);
            drager.BackPosition();
            drager.enabled = false;
            Transform icon = transform.Find("Image");
            if (icon != null && icon.GetComponent<Image>() != null) icon.GetComponent<Image>().color = Color.gray;
            Image image = GetComponent<Image>();
            if (image != null) image.raycastTarget = false;
        }

        void OnDragerBeginDrag(UGUIDrag d, PointerEventData eventData)
        {
            if (isLocked)
            {
                d.BackPosition();
                BasePopUp.Show<IapPopUp>(FileUtil.pathPrex + "IapPopUp", transform);
                return;
            }
            if (!string.IsNullOrEmpty(startDragVoicePath))
            {
                AudioManager.Instance.PlaySoundEffect(startDragVoicePath);
            }
            OnToolBeginDrag(eventData);
        }

        void OnDragerDrag(UGUIDrag d, PointerEventData eventData)
        {
            OnToolDrag(eventData);
        }

        void OnDragerEndDrag(UGUIDrag d, PointerEventData eventData)
        {
            OnToolEndDrag(eventData);
        }

        /// <summary>
        /// The trigger point (tip) of the tool in world space.
        /// </summary>
        protected Vector3 triggerPoint
        {
            get { return drager.triggerPoint; }
        }

        protected Vector3 triggerScreenPoint
        {
            get { return Camera.main.WorldToScreenPoint(drager.triggerPoint); }
        }

        protected virtual void OnToolBeginDrag(PointerEventData eventData) { }

        protected virtual void OnToolDrag(PointerEventData eventData) { }

        /// <summary>
        /// Runs every frame while the tool is dragged, moved or not.
        /// </summary>
        protected virtual void OnToolHold() { }

        protected virtual void OnToolEndDrag(PointerEventData eventData) { }
    }
}
