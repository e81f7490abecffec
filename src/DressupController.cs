/*
 * Runs the on-stage side of the dress-up scene. Init loads the backgrounds, the bag and the
 * carried items. Each tool callback then swaps one outfit part: it loads an indexed sprite from
 * StreamingAssets, plays a particle and sounds, and stores the chosen index in GameData. While a
 * tool is in use, the princess transform zooms in and out through DOTween, and m_toolHover stops a
 * late zoom-in from showing tool tips. Fringe colouring uses two RenderTexturePainters: the player
 * scribbles on a temporary one, whose result is stamped onto the main canvas when the completion
 * check fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAROBEX
{
    public class DressupController : MonoBehaviour
    {
        public SpriteRenderer bg;
        public SpriteRenderer bg2;
        public Transform princess;

        //物品
        public SpriteRenderer belt;
        public SpriteRenderer hatDown;
        public SpriteRenderer hatUp;
        public SpriteRenderer cloakDown;
        public SpriteRenderer cloakUp;
        public UnityEngine.UI.Image bagImg;

        public Transform bagTransform;

        public SpriteRenderer hairFront;
        public SpriteRenderer hairBack;

        public SpriteRenderer dress;
        public SpriteRenderer dressBack;

        public RenderTexturePainter fringeCanvas;
        public RenderTexturePainter fringeTempPainter;
        public SpriteRenderer fringeShadow;

        public SpriteRenderer leftEarings;
        public SpriteRenderer rightEarings;

        public SpriteRenderer shoes;

        public ParticleSystem earingsReplaceParticle;
        public ParticleSystem hairReplaceParticle;
        public ParticleSystem fringeReplaceParticle;
        public ParticleSystem clothesReplaceParticle;
        public ParticleSystem shoesReplaceParticle;

        /// <summary>
        /// Set only by the earring and comb hover handlers and cleared only by ZoomOut. A ZoomIn
        /// that finishes after a hover then skips showing tool tips.
        /// </summary>
        bool m_toolHover;

        /// <summary>
        /// Called from DressupManager.Init. The background sprites are read straight from the
        /// ResManager result, and then LoadImage fills the bag and item layers.
        /// </summary>
        public void Init()
        {
            bg.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv5_1.png",
                ResManager.AssetPath.StreamingAssets).sprite;
            bg2.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv5.png",
                ResManager.AssetPath.StreamingAssets).sprite;
            LoadImage();
        }

        void LoadImage()
        {
            // When GameData reports a bag screenshot, it is read from disk into the bag Image.
            // Otherwise the bagTransform object is shown in its place.
            if (GameData.Instance.bagScreenShot)
            {
                byte[] bytes;
                string screenPath = "";
                if (Application.platform == RuntimePlatform.OSXEditor ||
                    Application.platform == RuntimePlatform.WindowsEditor)
                {
                    // In the editor dataPath ends in "/Assets" (7 characters), so cutting 7 gives
                    // the project folder: "/proj/Assets" becomes "/proj" and the file read is
                    // "/proj/bag.png".
                    screenPath = Application.dataPath.Substring(0, Application.dataPath.Length - 7) + "/bag.png";
                }
                else
                {
                    screenPath = Application.persistentDataPath + "/bag.png";
                    Debug.Log("ios----" + Application.persistentDataPath);
                }

                // ReadAllBytes throws if the file does not exist, so this branch depends on
                // bagScreenShot being set only when bag.png was written to this path.
                bytes = System.IO.File.ReadAllBytes(screenPath);
                Texture2D t2d = LoadImage(bytes);
                bagImg.enabled = true;
                // The sprite covers the whole texture, pivots at its centre and uses 100 pixels
                // per unit with a FullRect mesh.
                bagImg.sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f),
                    100f, 0, SpriteMeshType.FullRect);
            }
            else
            {
                bagTransform.gameObject.SetActive(true);
            }

            // Belt and hat file names end in the index stored earlier in GameData. Both hat layers
            // share hatIndex, so hatIndex 2 loads hat_down2.png and hat_up2.png. The cloak layers
            // have no index.
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Package/strap" + GameData.Instance.beltIndex + ".png", belt);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Package/hat_down" + GameData.Instance.hatIndex + ".png", hatDown);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Package/hat_up" + GameData.Instance.hatIndex + ".png", hatUp);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Package/cloak_down.png", cloakDown);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Package/cloak_up.png", cloakUp);
        }

        /// <summary>
        /// The starting 32x32 size does not last, because Texture2D.LoadImage resizes the texture
        /// to the decoded image's dimensions.
        /// </summary>
        Texture2D LoadImage(byte[] bytes)
        {
            Texture2D t2d = new Texture2D(32, 32);
            t2d.LoadImage(bytes);
            return t2d;
        }

        #region 缩放动画

        /// <summary>
        /// Tweens the princess to scale 0.8 and local y -10 over 0.3 s. When the move ends, the
        /// tool's tips and indicators appear only if a tool was passed and no hover happened
        /// meanwhile.
        /// </summary>
        public void ZoomIn(CollisionTriggerTool tool = null)
        {
            princess.DOScale(Vector3.one * 0.8f, 0.3f);
            princess.DOLocalMoveY(-10f, 0.3f).OnComplete(() =>
            {
                if (tool != null && !m_toolHover)
                {
                    tool.IsShowToolTips = true;
                    tool.showIndicators();
                }
            });
        }

        /// <summary>
        /// Clears the hover flag and kills every princess tween first, so a pending ZoomIn
        /// completion cannot show tips after this call. It then hides any shown tips and tweens
        /// back to scale 0.48, y -3.98.
        /// </summary>
        public void ZoomOut(CollisionTriggerTool tool = null)
        {
            m_toolHover = false;
            princess.DOKill();
            if (tool != null)
            {
                if (tool.IsShowToolTips)
                {
                    tool.IsShowToolTips = false;
                    tool.removeIndicators();
                }
            }

            princess.DOScale(Vector3.one * 0.48f, 0.3f);
            princess.DOLocalMoveY(-3.98f, 0.3f);
        }

        /// <summary>
        /// The same zoom as ZoomIn but with no tool-tip handling. It pairs with ZoomOut1, which the
        /// colouring tool uses.
        /// </summary>
        public void ZoomIn1()
        {
            princess.DOScale(Vector3.one * 0.8f, 0.3f);
            princess.DOLocalMoveY(-10f, 0.3f);
        }

        public void ZoomOut1()
        {
            princess.DOKill();
            princess.DOScale(Vector3.one * 0.48f, 0.3f);
            princess.DOLocalMoveY(-3.98f, 0.3f);
        }

        #endregion

        #region 耳环操作

        /// <summary>
        /// Marks the hover so a ZoomIn still running won't show tips. It then sends the tool back
        /// and applies earring 1 as the first pick.
        /// </summary>
        public void OnEaringsToolHover(CollisionTriggerTool tool)
        {
            m_toolHover = true;
            tool.removeIndicators();
            tool.drager.BackPosition();
            ChangeEarings(1);
        }

        /// <summary>
        /// Both ears load the same earings{i}.png. Once the right sprite is replaced, the callback
        /// disables the skeleton's own earring mesh under slots/earring/earring, so only the new
        /// sprite stays visible.
        /// </summary>
        public void ChangeEarings(int i)
        {
            SoundConfigs.RoundPlaySound(0.3f, FileUtil.pathPrex + "Voice/Level5/earings");
            earingsReplaceParticle.Play();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");

            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Dressup/earings" + i + ".png", rightEarings, () =>
                {
                    princess.Find("slots/earring/earring").GetComponent<MeshRenderer>().enabled = false;
                });
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Dressup/earings" + i + ".png", leftEarings);

            GameData.Instance.earingsIndex = i;
        }

        #endregion

        #region 发型操作

        /// <summary>
        /// Turns off dragging and places the comb 0.6 left of and 1.5 above the collider it
        /// touched. It then bobs the comb down 1.5 in three 0.8 s yoyo loops (down, up, down). When
        /// that ends, it opens the hair icon bar, returns the tool and applies style 1.
        /// </summary>
        public void OnCombToolHover(CollisionTriggerTool tool)
        {
            m_toolHover = true;
            tool.SetDragEnable(false);
            tool.removeIndicators();
            tool.transform.position =
                new Vector3(tool.currentCollider.transform.position.x - 0.6f,
                    tool.currentCollider.transform.position.y + 1.5f, tool.transform.position.z);
            tool.transform.DOMoveY(tool.transform.position.y - 1.5f, 0.8f).SetLoops(3, LoopType.Yoyo).OnComplete(() =>
            {
                DressupManager.Instance.uiController.ShowSecondBar(DressupManager.Instance.uiController
                    .hairIconsBar);
                tool.drager.BackPosition();
                ChangeHairStyle(1);
            });
        }

        /// <summary>
        /// The callback runs after hairFront is replaced and hides both skeleton hair meshes. The
        /// fringe shadow is loaded for every style.
        /// </summary>
        public void ChangeHairStyle(int i)
        {
            SoundConfigs.RoundPlaySound(0.3f, FileUtil.pathPrex + "Voice/Level5/hairStyle");
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            hairReplaceParticle.Play();
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex +
                "Dressup/hair" + i + ".png", hairFront, () =>
                {
                    princess.Find("slots/hair_under/hair_under").GetComponent<MeshRenderer>().enabled = false;
                    princess.Find("slots/hair_upper/hair_upper").GetComponent<MeshRenderer>().enabled = false;
                });
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Dressup/fringe_shadow.png", fringeShadow);
            // Only styles 1 and 2 use the shared hairBack.png layer. For example, style 3 hides
            // hairBack altogether.
            if (i == 1 || i == 2)
            {
                hairBack.gameObject.SetActive(true);
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                    FileUtil.pathPrex + "Dressup/hairBack.png", hairBack);
            }
            else
            {
                hairBack.gameObject.SetActive(false);
            }

            GameData.Instance.hairIndex = i;
        }

        #endregion

        #region 着色操作

        /// <summary>
        /// Counts completion checks from the colouring tool. Only the first (count 1) applies the
        /// scribble, and later checks are ignored until OnColoringToolTweenBack resets the count to
        /// 0.
        /// </summary>
        int m_completeCount;
        bool m_isPaiterEnable = true;

        /// <summary>
        /// Switches the main canvas to erase mode and starts loading fringe1.png as the source of
        /// both painters. The load finishes in a callback, so the temporary painter can be active
        /// before its texture arrives.
        /// </summary>
        public void OnColoringToolBeginDrag(ScribbleTool tool)
        {
            fringeCanvas.isErase = true;
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Dressup/fringe1.png",
                (obj) =>
                {
                    fringeCanvas.sourceTexture = obj;
                    fringeTempPainter.sourceTexture = obj;
                });
            fringeTempPainter.gameObject.SetActive(true);
        }

        public void OnColoringToolCheckComplete(ScribbleTool tool)
        {
            m_completeCount++;
            // Ends drawing on the temporary painter and switches the main canvas from erase to
            // draw. ClickDraw then stamps the temporary painter's material onto the main render
            // texture at its screen position, at scale 1, before the temporary painter is cleared
            // and hidden.
            if (m_completeCount == 1)
            {
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level5/hairColor");
                fringeTempPainter.EndDraw();
                fringeCanvas.isErase = false;
                fringeTempPainter.ShowScribbleComplete();
                fringeCanvas.ClickDraw(
                    Camera.main.WorldToScreenPoint(fringeTempPainter.transform.position),
                    Camera.main, fringeCanvas.renderTexture, 1f, fringeTempPainter.canvasMat,
                    null);
                fringeTempPainter.ClearCanvas();
                fringeTempPainter.gameObject.SetActive(false);
                ParticleManager.ParticlePlay(FileUtil.pathPrex + "SelectParticle", transform,
                    fringeShadow.transform.position);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
                UGUIDrag dragger = tool.drager;
                dragger.BackPosition();
                // Removing before adding keeps each handler subscribed at most once, however many
                // times this branch runs.
                dragger.OnEndDragAction -= OnColoringToolEndDrag;
                dragger.OnEndDragAction += OnColoringToolEndDrag;
                dragger.OnTweenOverAction -= OnColoringToolTweenBack;
                dragger.OnTweenOverAction += OnColoringToolTweenBack;
                tool.startDragVoicePath = null;
                // Colour 1 matches fringe1.png, the texture loaded when the drag began.
                GameData.Instance.fringeIndex = 1;
            }
        }

        /// <summary>
        /// After each drag ends, shows the BlockLayer2 overlay and starts a coroutine that removes
        /// it one second later.
        /// </summary>
        private void OnColoringToolEndDrag(UGUIDrag drager, UnityEngine.EventSystems.PointerEventData arg2)
        {
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(removeBlockLayer());
        }

        IEnumerator removeBlockLayer()
        {
            yield return new WaitForSeconds(1f);
            BlockLayer.Remove();
        }

        /// <summary>
        /// Runs once after the tool tweens home. It resets the paint checker and the completion
        /// count, unsubscribes itself and opens the colouring icon bar. OnEndDragAction stays
        /// subscribed.
        /// </summary>
        void OnColoringToolTweenBack(UGUIDrag drager)
        {
            fringeTempPainter.GetComponent<PaintCompleteChecker>().Reset();
            m_completeCount = 0;
            drager.OnTweenOverAction -= OnColoringToolTweenBack;
            DressupManager.Instance.uiController.ShowSecondBar(DressupManager.Instance.uiController.coloringIconsBar);
        }

        /// <summary>
        /// fringeIndex is stored at once, while the texture arrives later. The callback sets the
        /// new texture on both painters and has the canvas show the finished scribble with it.
        /// </summary>
        public void ChangeColor(int colorIndex)
        {
            GameData.Instance.fringeIndex = colorIndex;
            fringeReplaceParticle.Play();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            ResManager.Instance.LoadTexture2DFromStreamingAsset(
                FileUtil.pathPrex + "Dressup/fringe" + colorIndex + ".png",
                (obj) =>
                {
                    fringeCanvas.sourceTexture = obj;
                    fringeTempPainter.sourceTexture = obj;
                    fringeCanvas.ShowScribbleComplete();
                });
        }

        #endregion

        #region 衣服操作

        /// <summary>
        /// Unlike the earring and comb hovers, this does not set m_toolHover.
        /// </summary>
        public void OnDressToolHover(CollisionTriggerTool tool)
        {
            tool.removeIndicators();
            tool.drager.BackPosition();
            ChangeDress(1);
        }

        /// <summary>
        /// Only dresses 3 and 4 have a back layer, named with a "_1" suffix. For example, i = 4
        /// loads dress4.png and dress4_1.png, while any other i hides dressBack.
        /// </summary>
        public void ChangeDress(int i)
        {
            SoundConfigs.RoundPlaySound(0.4f, FileUtil.pathPrex + "Voice/Level5/dress");
            clothesReplaceParticle.Play();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Dressup/dress" + i + ".png", dress);
            if (i == 3 || i == 4)
            {
                dressBack.gameObject.SetActive(true);
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                    FileUtil.pathPrex + "Dressup/dress" + i + "_1.png", dressBack);
            }
            else
            {
                dressBack.gameObject.SetActive(false);
            }

            GameData.Instance.dressIndex = i;
        }

        #endregion

        #region 鞋子操作

        public void OnShoesToolHover(CollisionTriggerTool tool)
        {
            tool.removeIndicators();
            tool.drager.BackPosition();
            ChangeShoes(1);
        }

        /// <summary>
        /// Shoes use a single layer, with no back part or skeleton mesh to hide.
        /// </summary>
        public void ChangeShoes(int i)
        {
            SoundConfigs.RoundPlaySound(0.3f, FileUtil.pathPrex + "Voice/Level5/shoes");
            shoesReplaceParticle.Play();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
                FileUtil.pathPrex + "Dressup/shoes" + i + ".png", shoes);
            GameData.Instance.shoesIndex = i;
        }

        #endregion
    }
}
