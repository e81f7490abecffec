/*
 * Popup for styling a nail, where the player picks a cover shape, a color and stickers from three
 * icon bars. A cover shape is loaded into a SpriteRenderer whose polygon collider is rebuilt to
 * fit, then copied onto the UI image. Stickers are created as draggable sprites and are kept only
 * when dropped over a collider on the UI layer. Closing the popup finishes the makeup scene's nail
 * tool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
public class NailPopup : BasePopUp
{
    public RectTransform colorIconsBar;
    public RectTransform nailIconsBar;
    public RectTransform decorationIconsBar;

    public Image nailCover;
    public Image nailColor;
    public SpriteRenderer nailCoverCol;
    public Transform hand;
    public Transform stickerContainer;

    public Image bg;

    /// <summary>
    /// Each flag makes a first-time action happen once per popup instance: enabling nailColor, and
    /// showing the hand hint.
    /// </summary>
    private bool m_isChangedColor;
    private bool m_isAddedsticker;

    //解锁颜色和图标
    protected override void OnUnlockContents()
    {
        UnlockToolIcons(colorIconsBar);
        UnlockToolIcons(nailIconsBar);
        UnlockToolIcons(decorationIconsBar);
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The popup starts with cover variant 1, assigned at once through GetAsset.
        nailCover.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "Makeup/nailCover1.png",
                                                        ResManager.AssetPath.StreamingAssets).sprite;
		bg.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/nail_popup.png",
			                                        ResManager.AssetPath.StreamingAssets).sprite;
    }

    //播放第二个Bar的入场动画
    protected override void OnShow()
    {
        base.OnShow();
        ShowSecondBar(nailIconsBar);
    }

    public void ChangeNailCover(int i)
    {
        // i selects Makeup/nailCover{i}.png, and the same file feeds both the collider sprite and
        // the UI image.
        SoundConfigs.RoundPlaySound(0.3f,
                                    FileUtil.pathPrex + "Voice/Level6/nailTweezerWonderful");
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny", volume: 1);
        SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                          FileUtil.pathPrex + "Makeup/nailCover" + i + ".png",
                                          nailCoverCol,
                                          false,
                                          () =>
                                          {
                                              //将sprite也赋值到手上的指甲覆盖图片
                                              nailCover.sprite = nailCoverCol.sprite;
                                              //重新根据sprite形状添加碰撞盒
                                              if (nailCoverCol.GetComponent<PolygonCollider2D>())
                                              {
                                                  // Destroy takes effect at the end of the frame, so
                                                  // the old and new PolygonCollider2D coexist until
                                                  // then. The new collider takes its outline from the
                                                  // sprite set just before it is added.
                                                  Destroy(nailCoverCol.GetComponent<PolygonCollider2D>());
                                              }
                                              nailCoverCol.gameObject.AddComponent<PolygonCollider2D>();
                                          });
    }

    public void ChangeNailColor(int i)
    {
        SoundConfigs.RoundPlaySound(0.3f,
                                    FileUtil.pathPrex + "Voice/Level6/nailOil");
        AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny", volume: 1);
        SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                                          FileUtil.pathPrex + "Makeup/nailColor" + i + ".png",
                                          nailColor,
                                          () =>
                                          {
                                              // nailColor stays disabled until the first color
                                              // loads; after that, loads only swap its sprite.
                                              if (!m_isChangedColor)
                                              {
                                                  m_isChangedColor = true;
                                                  nailColor.enabled = true;
                                              }
                                          });
    }

    public void Addsticker(GameObject go)
    {
        SoundConfigs.RoundPlaySound(0.3f,
                                    FileUtil.pathPrex + "Voice/Level6/nailStick");
        // The hand hint plays only for the first sticker of this popup instance.
        if (!m_isAddedsticker)
        {
            ShowHand();
            m_isAddedsticker = true;
        }
        // At most 20 stickers can exist in the container; any further request only plays the error
        // sound.
        if (stickerContainer.childCount < 20)
        {
            Image icon = go.transform.Find("Icon").GetComponent<Image>();

            // The sticker takes the name and sprite of the clicked button's Icon child, which must
            // exist and carry an Image.
            GameObject sticker = new GameObject(icon.sprite.name);
            sticker.transform.parent = stickerContainer;
            sticker.transform.localPosition = Vector3.zero;
            sticker.transform.localScale = Vector3.one;

            SpriteRenderer stickerSr = sticker.AddComponent<SpriteRenderer>();
            // The sticker sits on SpriteDragLayer, and the drag raycast is limited to that layer,
            // so placed stickers can be picked up again.
            sticker.layer = LayerMask.NameToLayer("SpriteDragLayer");
            stickerSr.sprite = icon.sprite;
            stickerSr.sortingLayerName = "UI";
            stickerSr.sortingOrder = 8;
            // A fixed 0.5 by 0.5 trigger box gives the drag raycast the same target size for every
            // sticker sprite.
            sticker.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            sticker.GetComponent<BoxCollider2D>().isTrigger = true;

            SpriteDrag drager = sticker.AddComponent<SpriteDrag>();
            drager.dragRayCastMask = 1 << LayerMask.NameToLayer("SpriteDragLayer");
            drager.dragCheckUGUI = false;
            drager.dragOffsetZ = -1;
            drager.isDragOriginPoint = true;
            drager.dragOffset = new Vector2(-0.15f, 0.15f);
            drager.OnEndDragAction += (obj) =>
            {
                obj.transform.localScale = Vector3.one;
                //如果不在范围上，销毁贴纸
                Collider2D[] tempDragColliders = Physics2D.OverlapPointAll(obj.transform.position,
                                                                        1 << LayerMask.NameToLayer("UI"));
                if (tempDragColliders == null || tempDragColliders.Length == 0)
                {
                    // The sticker shrinks away and is destroyed when the tween completes.
                    Transform temp = obj.transform;
                    temp.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutBounce).OnComplete(() =>
                    {
                        Destroy(temp.gameObject);
                    });
                }
            };
            drager.OnDragAction += (obj) =>
            {
                Collider2D[] tempDragColliders = Physics2D.OverlapPointAll(obj.transform.position, 1 << LayerMask.NameToLayer("UI"));
                if (tempDragColliders == null || tempDragColliders.Length == 0)
                {
                    // Off target, sin of the integer frame count times 0.1 is added to x and y on
                    // each drag update, and 1 to z, so the sticker wobbles. Over a UI-layer
                    // collider the scale is set to 1.2.
                    float temp = Mathf.Sin(Time.frameCount) * 0.1F;
                    drager.transform.localScale += new Vector3(temp, temp, 1);
                }
                else
                {
                    obj.transform.localScale = Vector3.one * 1.2F;
                }
            };
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/Error", 1, 0.2F);
        }
    }

    public void ShowHand()
    {
        hand.gameObject.SetActive(true);
        // The hint starts 0.5 units right of the sticker container and moves to local (1, 1.5)
        // over one second. It plays twice, then deactivates itself.
        hand.position = new Vector3(stickerContainer.position.x + 0.5F, stickerContainer.position.y);
        hand.DOLocalMove(new Vector2(1, 1.5F), 1).SetLoops(2).OnComplete(() =>
        {
            hand.gameObject.SetActive(false);
        });
    }

    public void HideHand()
    {
        // Killing the tweens stops their OnComplete from running after the hand has already been
        // hidden.
        hand.DOKill();
        hand.gameObject.SetActive(false);
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Depends on the MakeupManager singleton still existing when the popup closes.
        MakeupManager.Instance.uiController.nailTool.FinishTool();
    }
}
}
