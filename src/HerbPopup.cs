using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// Level 4 herb step: one tap puts the herb on and closes; that finishes the herb tool and gives Lily
    /// back the colliders that were on when the popup opened.
    /// </summary>
    public class HerbPopup : BasePopUp
    {
        public Button btnHerb;
        private List<Collider2D> m_lilyColliders = new List<Collider2D>();
        private bool m_isApplied;

        protected override void Awake()
        {
            base.Awake();
            btnHerb.onClick.AddListener(ApplyHerb);
            // Awake runs inside Show, before TreatmentController turns Lily's colliders off.
            foreach (Collider2D col in TreatmentManager.Instance.pageViewController.Lily.GetComponentsInChildren<Collider2D>())
            {
                if (col.enabled) m_lilyColliders.Add(col);
            }
        }

        public void ApplyHerb()
        {
            if (m_isApplied) return;
            m_isApplied = true;
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            ParticleManager.ParticlePlay(FileUtil.pathPrex + "StepParticle", transform, btnHerb.transform.position);
            CloseDelay(0.5f);
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Closed without the herb (close button): the tool stays unfinished and can be used again.
            if (m_isApplied) TreatmentManager.Instance.uiController.herbTool.FinishTool();
            foreach (Collider2D col in m_lilyColliders)
            {
                if (col) col.enabled = true;
            }
        }
    }
}
