using Plugins.Billing;
using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// The store: sells the full version. Only a paid purchase unlocks anything.
    /// </summary>
    public class IapPopUp : BasePopUp
    {
        public enum IapShopType
        {
            None,
            Full_Level
        }

        public const string FullVersionId = "full_version";
        public static IapPopUp Instance;
        public Button btnFullVersion;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            btnFullVersion.onClick.AddListener(BuyFullVersion);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (Instance == this) Instance = null;
        }

        /// <summary>
        /// Already owned: nothing left to buy.
        /// </summary>
        protected override void OnUnlockContents()
        {
            btnFullVersion.interactable = false;
        }

        public void BuyFullVersion()
        {
            BillingService.Purchase(FullVersionId, ok =>
            {
                if (!ok)
                {
                    Debug.Log("iap: purchase failed: " + FullVersionId);
                    return;
                }
                Debug.Log("iap: purchased " + FullVersionId);
                // The open level's manager and popups unlock their icons on this event.
                Messenger.DispatchEvent("event_unlock_level");
                // The premium first-bar tools: not every manager's OnUnlockContents reaches them.
                foreach (LevelUIController ui in FindObjectsOfType<LevelUIController>())
                {
                    ui.UnlockLevels();
                }
                if (this) Close();
            });
        }
    }
}
