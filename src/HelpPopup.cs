/*
 * Loads the help background on start and, on close, sets the reindeer page's deer state to Ready.
 */
namespace QUAROBEX
{
	using UnityEngine;
	using UnityEngine.UI;

	public class HelpPopup : BasePopUp {
		public Image bg;
		protected override void OnStart()
		{
			base.OnStart();
			bg.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv3_help.png", ResManager.AssetPath.StreamingAssets).sprite;
			onCloseEvent.AddListener(()=>{
				ReindeerManager.Instance.pageViewController.deerState = DeerState.Ready;
			});
		}
	}
}
