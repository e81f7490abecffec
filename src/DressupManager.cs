/*
 * Acts as the dress-up level's manager. A static Instance is set in Awake and cleared on destroy,
 * so the view and UI controllers can reach each other. Init records level 5 and starts the view,
 * and dialogue begins once the loading screen and scene lock are done.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace QUAROBEX
{
    public class DressupManager : GamePageManager
    {
        public static DressupManager Instance;
        public DressupController pageViewController;
        public DressupUiController uiController;


        void Awake()
        {
            Instance = this;
        }

        protected override void Init()
        {
            UnlockManager.currentLv = 5;
            MapPageManager.lvInCount++;
            pageViewController.Init();
        }

        protected override void OnLoadingRemoved()
        {
            
            // The first dialogue line (index 0) starts only in the scene-lock callback.
            ShowSceneLock(MyScenesConfigs.LevelScenes[4],()=>
            {
                StartCoroutine(uiController.ShowTalkText(0));
            });
        }

        protected override void OnUnlockContents()
        {
            base.OnUnlockContents();
            uiController.UnlockDecorations();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;
            // Destroys the whole GameObject, not just this component.
            Destroy(gameObject);
        }
    }
}
