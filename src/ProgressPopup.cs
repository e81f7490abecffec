using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// Shows how many of the level's tools are finished, as "finished/total".
    /// </summary>
    public class ProgressPopup : BasePopUp
    {
        public static LevelUIController uiController;
        public Text txtProgress;

        protected override void OnStart()
        {
            base.OnStart();
            txtProgress.text = uiController.toolsFinishedCount + "/" + uiController.toolsCount;
        }
    }
}
