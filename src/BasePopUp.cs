using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Plugins.Billing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// Base of the popups: loads the prefab under the Canvas, scales it in from the button that
    /// opened it, unlocks premium icons where the full version is owned, and closes it.
    /// </summary>
    public class BasePopUp : MonoBehaviour
    {
        public Button btnClose;
        public RectTransform secondBar;
        public UnityEvent onCloseEvent = new UnityEvent();
        protected RectTransform m_secondContent;
        private static List<BasePopUp> m_openPopups = new List<BasePopUp>();
        private Transform m_anchor;
        private bool m_isClosing;

        public RectTransform secondContent
        {
            get { return m_secondContent; }
        }

        /// <summary>
        /// True while any popup exists (destroyed ones are dropped first).
        /// </summary>
        public static bool isAnyOpen
        {
            get
            {
                m_openPopups.RemoveAll(p => p == null);
                return m_openPopups.Count > 0;
            }
        }

        public static T Show<T>(string prefabPath, Transform anchor) where T : BasePopUp
        {
            GameObject go = Instantiate(Resources.Load<GameObject>(prefabPath));
            go.SetActive(true);
            go.transform.SetParent(GameObject.Find("/Canvas").transform, false);
            T popup = go.GetComponent<T>();
            popup.m_anchor = anchor;
            return popup;
        }

        protected virtual void Awake()
        {
            m_openPopups.Add(this);
            if (btnClose) btnClose.onClick.AddListener(Close);
            if (secondBar) m_secondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
            // A purchase made while the popup is open unlocks its contents at once.
            Messenger.AddListener("event_unlock_level", OnUnlockLevel);
        }

        protected virtual void OnDestroy()
        {
            m_openPopups.Remove(this);
            Messenger.RemoveListener("event_unlock_level", OnUnlockLevel);
        }

        protected virtual IEnumerator Start()
        {
            OnStart();
            if (BillingService.IsOwned(IapPopUp.FullVersionId))
            {
                OnUnlockContents();
            }
            // Grows out of the button that opened it and moves to its own place.
            Vector3 scale = transform.localScale;
            Vector3 pos = transform.position;
            if (m_anchor) transform.position = m_anchor.position;
            transform.localScale = Vector3.zero;
            transform.DOMove(pos, 0.3f);
            yield return transform.DOScale(scale, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
            OnShow();
        }

        private void OnUnlockLevel()
        {
            if (this) OnUnlockContents();
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnClose()
        {
        }

        protected virtual void OnUnlockContents()
        {
        }

        public void Close()
        {
            // Only the first call closes, so OnClose and onCloseEvent run once.
            if (m_isClosing) return;
            m_isClosing = true;
            OnClose();
            onCloseEvent.Invoke();
            transform.DOKill();
            transform.DOScale(0, 0.2f).SetEase(Ease.InBack).OnComplete(() => { Destroy(gameObject); });
        }

        public void CloseDelay(float seconds)
        {
            StartCoroutine(DelayClose(seconds));
        }

        private IEnumerator DelayClose(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Close();
        }

        protected void UnlockToolIcons(Transform bar)
        {
            if (bar)
            {
                foreach (ToolIconButton tib in bar.GetComponentsInChildren<ToolIconButton>(true))
                {
                    tib.Unlock(false);
                }
            }
        }

        /// <summary>
        /// Puts bar in the second content as its only shown child, selects its first icon and
        /// slides it down into view.
        /// </summary>
        public void ShowSecondBar(RectTransform bar)
        {
            ClearSecondBarContent();
            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            bar.SetParent(m_secondContent);
            bar.localScale = Vector3.one;
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y);
            m_secondContent.sizeDelta = new Vector2(m_secondContent.sizeDelta.x, bar.sizeDelta.y);
            m_secondContent.anchoredPosition = Vector2.zero;
            bar.GetChild(0).GetComponent<Toggle>().isOn = true;
            bar.DOKill();
            bar.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutBack);
        }

        public void ClearSecondBarContent()
        {
            // The shown bar goes back under the popup, off screen and hidden, to be shown again.
            if (m_secondContent.childCount > 0)
            {
                RectTransform c = m_secondContent.GetChild(0) as RectTransform;
                c.SetParent(transform);
                c.anchoredPosition = new Vector2(2000f, 2000f);
                c.gameObject.SetActive(false);
            }
        }
    }
}
