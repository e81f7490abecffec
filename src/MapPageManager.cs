/*
 * Starts the map page's UI and road animations once loading ends, and on every third level entry
 * asks for a rating unless one was given.
 */
using DG.Tweening;
using UnityEngine;

namespace QUAROBEX
{
	public class MapPageManager : GamePageManager
	{
		public MapPageViewController viewController;
		public MapUIController uiController;
		public static int lvInCount=0;
        public static int totalLv = 7;
        private void Awake()
        {
        }

        protected override void Init()
		{
			viewController.Init();
		}

		protected override void OnLoadingRemoved()
		{
			StartCoroutine(uiController.ShowUI());
			StartCoroutine(viewController.ShowAnim());
		    // For example, lvInCount 3 or 6 opens the pop-up; 0 does not.
		    if (lvInCount > 0 && lvInCount % 3 == 0&&!UnlockManager.instance.GetRateused())
		    {
		        BasePopUp.Show<RateUsWhy>(FileUtil.pathPrex +"RateUsWhy",null);
		    }
		        
		}
	}
}
