using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// The dialogue box: a portrait, a line of text and a Next button that runs onNext once per tap.
    /// </summary>
    public class TalkUIController : MonoBehaviour
    {
        public Text txtContent;
        public Image portrait;
        public Button btnNext;
        public Action onNext;

        private void Awake()
        {
            btnNext.onClick.AddListener(OnClickNext);
        }

        /// <summary>
        /// An empty portraitPath hides the portrait (narration). The third argument is accepted
        /// for the callers and not shown.
        /// </summary>
        public void ShowDialog(string portraitPath, string text, string third = "")
        {
            Debug.Log("talk: " + text);
            txtContent.text = text;
            if (string.IsNullOrEmpty(portraitPath))
            {
                portrait.gameObject.SetActive(false);
            }
            else
            {
                portrait.sprite = ResManager.Instance.GetAsset(portraitPath, ResManager.AssetPath.StreamingAssets).sprite;
                portrait.gameObject.SetActive(true);
            }
            btnNext.gameObject.SetActive(false);
        }

        public void ShowNextBtn()
        {
            btnNext.gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnClickNext()
        {
            btnNext.gameObject.SetActive(false);
            if (onNext != null) onNext();
        }
    }
}
