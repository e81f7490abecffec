using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// The rate prompt on the map; rating records the flag so the prompt is not shown again.
    /// </summary>
    public class RateUsWhy : BasePopUp
    {
        public Button btnRate;

        protected override void Awake()
        {
            base.Awake();
            btnRate.onClick.AddListener(Rate);
        }

        public void Rate()
        {
            Debug.Log("rate: rated");
            UnlockManager.instance.SetRateused();
            Close();
        }
    }
}
