/*
 * Runs the map popup: on start it shows the map, registers a paint checker for each child of the
 * map, and plays a voice line and a hint. CheckComplete counts finished areas. On the third call
 * the popup closes after 0.5 seconds, and its close listener finishes the map tool, destroys the
 * tool's collider and shows the map in the scene.
 */
namespace QUAROBEX
{
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;

	public class MapPopup : BasePopUp
	{
		public SpriteRenderer map;
		public AudioClip dragingSound;
		public string dragingSoundPath;
		private string m_dragingSoundId;
		public ScribbleCleanTool tool;
		public RectTransform hand;
		private int completeCount = 0;
		protected override void OnStart()
		{
			base.OnStart();
			map.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "Package/map.png", ResManager.AssetPath.StreamingAssets).sprite;
			for (int i = 0; i < map.transform.childCount; i++)
			{
				map.transform.GetChild(i).GetComponent<PaintCheckerFromTexture>().AddChecker();
			}
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level2/map");
			ShowHand();
		}

		void ShowHand()
		{
			hand.gameObject.SetActive(true);
			// The hand moves to local y -13 over 1 second, restarts 3 times, and then hides.
			hand.DOLocalMoveY(-13, 1).SetLoops(3, LoopType.Restart).OnComplete(() =>
				{
					HideHand();
				});
		}
		void HideHand()
		{
			hand.DOKill();
			hand.gameObject.SetActive(false);
		}

		public void CheckComplete()
		{		
			completeCount++;
			Debug.Log(completeCount + "===mapCheck=====");
			// The test is == 3, so a fourth or later call triggers nothing.
			if (completeCount == 3)
			{
				CloseDelay(0.5f);
				ParticleManager.ParticlePlay(FileUtil.pathPrex + "PopupParticle",transform,transform.position);
				// Ending the tool's drag here drops whatever the player is holding as the popup
				// closes.
				tool.drager.OnEndDrag(null);
				AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Effect/theStarsFlash");
				onCloseEvent.AddListener(() => {
				PackageManager.Instance.uiController.mapTool.FinishTool();
				Destroy(PackageManager.Instance.uiController.mapTool.currentCollider);
				PackageManager.Instance.pageViewController.map.gameObject.SetActive(true);
				});
			}
		}
	}
}
