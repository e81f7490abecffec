using UnityEngine;

namespace QUAROBEX
{
    public class TidyRoomManager : GamePageManager
    {
        public static TidyRoomManager Instance;

        public TidyRoomPageController pageViewController;
        public TidyRoomUiController uiController;

        void Awake()
        {
            Instance = this;
        }
        
        protected override void Init()
        {
            UnlockManager.currentLv = 1;
            // The shared level-entry counter is raised once for each Init.
            MapPageManager.lvInCount++;
            
            uiController.Init();
        }

        protected override void OnLoadingRemoved()
        {
            StartCoroutine(uiController.ShowTalkText(0));
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockDecorations();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;
        }
    }
}
