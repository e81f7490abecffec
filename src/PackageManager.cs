namespace QUAROBEX
{
	using UnityEngine;

	/// <summary>
	/// Level manager that sets the level number and starts the opening dialogue once loading is
	/// removed.
	/// </summary>
	public class PackageManager : GamePageManager {
		public PackageViewController pageViewController;
		public PackageUiController uiController;

		public static PackageManager Instance;
		void Awake()
		{
			Instance = this;
		}

		protected override void OnUnlockContents()
		{
			uiController.UnlockContents ();
		}
		
		protected override void Init()
		{
			// Level 2; every entry also increases lvInCount.
			UnlockManager.currentLv = 2;
			MapPageManager.lvInCount++;
			pageViewController.Init ();
		}

		protected override void OnLoadingRemoved ()
		{
			// LevelScenes is zero-based, so index 1 is this level's scene.
			ShowSceneLock(MyScenesConfigs.LevelScenes[1],()=>{
				StartCoroutine(uiController.ShowTalkText(0));
			});
		}
		protected override void OnDestroy ()
		{
			base.OnDestroy();
			Instance = null;
			Destroy(gameObject);
		}
	}
}
