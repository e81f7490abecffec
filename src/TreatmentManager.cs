/*
 * Sets up the treatment level. Awake publishes the instance, and Init marks level 4 as current,
 * counts one level entry and initialises the controller. After loading, the scene lock is shown,
 * and its callback starts dialogue entry 0; OnDestroy clears the instance.
 */
using Common;
using Common.Toolkit;
using UnityEngine;


namespace QUAROBEX
{
	public class TreatmentManager : GamePageManager
	{
		public TreatmentController pageViewController;
		public TreatmentUiController uiController;
		public static TreatmentManager Instance;

        private void Awake()
        {
            Instance = this;
        }
        protected override void Init ()
		{
            UnlockManager.currentLv = 4;
            MapPageManager.lvInCount++;
			pageViewController.Init ();
		}

		protected override void OnLoadingRemoved ()
		{
			ShowSceneLock (MyScenesConfigs.LevelScenes [3],()=> {
				StartCoroutine (uiController.ShowTalkText (0));
			});
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			Instance = null;
			Destroy (gameObject);
		}
	}
}
