/*
 * Sets up the makeup level. Awake publishes the static Instance, through which MakeupController
 * reaches uiController. Init sets the current level to 6, increments the level-entry count and
 * runs the page controller's Init. Once loading is removed, the scene lock for LevelScenes[5] is
 * shown, and its callback starts the first dialog.
 */
using UnityEngine;

namespace QUAROBEX
{
    public class MakeupManager : GamePageManager
    {
        public MakeupController pageViewController;
        public MakeupUiController uiController;

        public static MakeupManager Instance;

        private void Awake()
        {
            Instance = this;
        }
        protected override void Init()
        {

            UnlockManager.currentLv = 6;

            MapPageManager.lvInCount ++;

            pageViewController.Init();
        }
        protected override void OnLoadingRemoved()
        {
            ShowSceneLock(MyScenesConfigs.LevelScenes[5], () => StartCoroutine(uiController.ShowTalkText(0)));
        }
        protected override void OnUnlockContents()
        {
            uiController.UnlockDecorations();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Instance is cleared before the object is destroyed, so later lookups see null
            // instead of a destroyed manager.
            Instance = null;
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }
    }
}
