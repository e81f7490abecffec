namespace QUAROBEX
{
	using UnityEngine;

	/// <summary>
	/// Manager for level 3, laid out the same way as PackageManager.
	/// </summary>
	public class ReindeerManager : GamePageManager
	{
		public ReindeerPageController pageViewController;
		public ReindeerUiController uiController;

		public static ReindeerManager Instance;

		void Awake()
		{
			Instance = this;
		}

		protected override void Init()
		{
			UnlockManager.currentLv = 3;
			MapPageManager.lvInCount++;
			pageViewController.Init ();
		}

		protected override void OnLoadingRemoved ()
		{
			// Index 2 is the third entry in LevelScenes, for level 3.
			ShowSceneLock(MyScenesConfigs.LevelScenes[2],()=>{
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
