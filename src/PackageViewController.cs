/*
 * Holds the package scene's sprites and the handlers that collision-trigger tools call when
 * dropped on their targets. Each handler clears the tool's indicators and ends its drag before
 * acting. Bag and map open popups that finish the tool later. Rope and cloak finish at once and
 * destroy the hovered collider. Hat applies variant 1 and opens the hat bar.
 */
namespace QUAROBEX
{
	using UnityEngine;

	public class PackageViewController : MonoBehaviour
	{
		public SpriteRenderer bg;
		public SpriteRenderer front;
		public SpriteRenderer belt;
		public Transform rope;
		public SpriteRenderer hatUp;
		public SpriteRenderer hatDown;
		public SpriteRenderer cloakUp;
		public SpriteRenderer cloakDown;
		public Transform map;
		public ParticleSystem hatReplaceParticle;

		public void Init(){
			bg.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv2.png", ResManager.AssetPath.StreamingAssets).sprite;
			front.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/front.png", ResManager.AssetPath.StreamingAssets).sprite;
		}

		public void OnBagToolHover(CollisionTriggerTool tool)
		{
			// Only the indicator named after the hovered collider is removed here. The tool is
			// finished later by BagPopup.OnClose.
			tool.removeIndicator(tool.currentCollider.name);
			tool.drager.OnEndDrag(null);
			BasePopUp.Show<BagPopup>(FileUtil.pathPrex + "Popup/BagPopup",tool.transform);
		}
		public void OnRopeToolHover(CollisionTriggerTool tool)
		{
			tool.removeIndicator(tool.currentCollider.name);
			tool.drager.OnEndDrag(null);
			// The rope is applied directly: it is shown, the tool is finished, and the hovered
			// collider is destroyed.
			rope.gameObject.SetActive(true);
			tool.FinishTool();
			Destroy(tool.currentCollider);
		}
		public void OnHatToolHovet(CollisionTriggerTool tool)
		{
			tool.removeIndicators();
			tool.drager.OnEndDrag(null);
			// ChangeHat already stores hatIndex, so the assignment below sets the same value 1
			// again.
			ChangeHat(1);
			PackageManager.Instance.uiController.ShowSecondBar(PackageManager.Instance.uiController.hatIconsBar);
			GameData.Instance.hatIndex = 1;
		}
		public void ChangeHat(int i)
		{
			// Both hat halves are swapped to variant i, with a sound and a particle burst, and i
			// is stored in GameData.
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/hat_up" + i + ".png", hatUp);
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/hat_down" + i + ".png", hatDown);
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
			hatReplaceParticle.Play();
			GameData.Instance.hatIndex = i;
		}
		public void OnCloakToolHover(CollisionTriggerTool tool)
		{
			tool.removeIndicators();
			tool.drager.OnEndDrag(null);
			tool.FinishTool();
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/cloak_up.png", cloakUp);
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/cloak_down.png", cloakDown);
			Destroy(tool.currentCollider);
		}
		public void OnMapToolHover(CollisionTriggerTool tool)
		{
			tool.removeIndicators();
			tool.drager.OnEndDrag(null);
			// The map tool is finished in MapPopup.CheckComplete once three areas are done.
			BasePopUp.Show<MapPopup>(FileUtil.pathPrex + "Popup/MapPopup",tool.transform);
		}
	}
}
