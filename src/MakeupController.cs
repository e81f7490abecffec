/*
 * Drives the level's makeup and dress-up display on the character. Init sets the background, gives
 * each makeup paint canvas its first texture, then applies the dress-up choices stored in
 * GameData. Scribble-tool callbacks count completions per area, and when the count reaches its
 * threshold they play effects, reveal the whole texture, hook the tool's drag events and record
 * index 1 in GameData. The Change methods swap the texture or sprite for a picked index and store
 * that index. End-drag handlers block input for one second, and tween-start handlers open the
 * matching icon bar through MakeupManager's UI controller.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
    public class MakeupController : MonoBehaviour
    {
        public SpriteRenderer bg;
        public Transform princess;
        public SpriteRenderer leftBall;
        public SpriteRenderer rightBall;
        public RenderTexturePainter eyelashCanvas;
        public RenderTexturePainter eyeshadowCanvas;
        public RenderTexturePainter eyelinerCanvas;
        public RenderTexturePainter topMouthCanvas;
        public RenderTexturePainter buttomMouthCanvas;
        public ParticleSystem eyeBallParticle;
        public ParticleSystem mouthParticle;
        public SpriteRenderer rightEarings;
        public SpriteRenderer leftEarings;
        public SpriteRenderer hairBack;
        public SpriteRenderer hairFront;
        public SpriteRenderer fringe;
        public SpriteRenderer fringeShadow;
        public SpriteRenderer dress;
        public SpriteRenderer dressBack;
        public SpriteRenderer shoes;

        /// <summary>
        /// Per-area completion counters. Setup runs only when a counter equals its threshold
        /// exactly, so later completions are still counted but trigger nothing.
        /// </summary>
        private int m_eyelinercompleteCount;
        private int m_eyelashcompleteCount;
        private int m_eyeshadowCompleteCount;
        private int m_lipstickCompleteCount;


        public void Init()
        {
            // The background sprite is read straight from the asset returned for the level image
            // under streaming assets.
            bg.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv5.png", ResManager.AssetPath.StreamingAssets).sprite;

            // Each load passes its texture to a callback that sets the canvas's source texture.
            // The "1" files are the starting styles, which the CheckComplete handlers later record
            // as index 1.
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/eyeliner1.png", obj => eyelinerCanvas.sourceTexture = obj, true, true);
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/eyelash1.png", obj => eyelashCanvas.sourceTexture = obj, true, true);
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/eyeshadow1.png", obj => eyeshadowCanvas.sourceTexture = obj, true, true);
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/mouthTop1.png", obj => topMouthCanvas.sourceTexture = obj, true, true);
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/mouthButtom1.png", obj => buttomMouthCanvas.sourceTexture = obj, true, true);


            // Dress-up layers are applied after the makeup canvases have been given their texture
            // loads.
            LoadDressup();
        }

        /// <summary>
        /// Index 0 in GameData keeps the default art for that slot. Any other index is built into a
        /// file name, so hairIndex 3 loads "Dressup/hair3.png".
        /// </summary>
        void LoadDressup()
        {
            if (GameData.Instance.earingsIndex != 0)
            {
                // Both ears use the same earring file. Only the right-side load passes a callback,
                // and that callback hides the skeleton's own earring mesh.
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/earings" + GameData.Instance.earingsIndex + ".png", rightEarings, () =>
                {
                    princess.Find("slots/earring/earring").GetComponent<MeshRenderer>().enabled = false;
                });
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/earings" + GameData.Instance.earingsIndex + ".png", leftEarings);
            }

            if (GameData.Instance.hairIndex != 0)
            {
                // The front-hair callback hides both the under and upper hair meshes of the
                // skeleton, so only the replacement sprite shows.
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/hair" + GameData.Instance.hairIndex + ".png", hairFront, () =>
                {
                    princess.Find("slots/hair_under/hair_under").GetComponent<MeshRenderer>().enabled = false;
                    princess.Find("slots/hair_upper/hair_upper").GetComponent<MeshRenderer>().enabled = false;
                });
                // The fringe shadow is loaded for any nonzero hair index, whatever the fringe
                // choice is.
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/fringe_shadow.png", fringeShadow);

                // Only hair 1 and 2 use a back layer. Any other index hides the layer so an
                // earlier back sprite does not stay visible.
                if (GameData.Instance.hairIndex == 1 || GameData.Instance.hairIndex == 2)
                {

                    hairBack.gameObject.SetActive(true);
                    SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/hairBack.png", hairBack);
                }
                else
                {
                    hairBack.gameObject.SetActive(false);
                }
            }

            if (GameData.Instance.fringeIndex != 0)
            {
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/fringe" + GameData.Instance.fringeIndex + ".png", fringe);
            }

            if (GameData.Instance.dressIndex != 0)
            {
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/dress" + GameData.Instance.dressIndex + ".png", dress);
                // Dresses 3 and 4 also get a back piece named with a "_1" suffix, so dressIndex 4
                // loads "dress4_1.png". Other dresses hide that piece.
                if (GameData.Instance.dressIndex == 3 || GameData.Instance.dressIndex == 4)
                {
                    dressBack.gameObject.SetActive(true);
                    SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/dress" + GameData.Instance.dressIndex + "_1.png", dressBack);
                }
                else
                {
                    dressBack.gameObject.SetActive(false);
                }

            }

            if (GameData.Instance.shoesIndex != 0)
            {
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Dressup/shoes" + GameData.Instance.shoesIndex + ".png", shoes);
            }
        }


        /// <summary>
        /// The eyeball tool paints nothing: on hover it drops its hint indicators and returns to
        /// where it started.
        /// </summary>
        public void OnEyeBallToolHover(CollisionTriggerTool tool)
        {
            tool.removeIndicators();
            tool.drager.BackPosition();
        }
        /// <summary>
        /// The picked sprite is loaded into the left eye, and the callback then copies it to the
        /// right eye, so both eyes always match.
        /// </summary>
        public void ChangeEyeBall(int i)
        {
            SoundConfigs.RoundPlaySound(0.3f, FileUtil.pathPrex + "Voice/Level6/eyeball");
            eyeBallParticle.Play();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Makeup/eyeball" + i + ".png", leftBall, () => rightBall.sprite = leftBall.sprite);
            GameData.Instance.eyeballIndex = i;
        }


        /// <summary>
        /// The first completed eyeliner scribble finishes the stroke. It shows the full texture,
        /// plays a particle at the canvas and a sound, and hooks the drag events that open the
        /// eyeliner style bar.
        /// </summary>
        public void OnEyelinerToolCheckComplete(ScribbleTool tool)
        {
            m_eyelinercompleteCount++;
            if (m_eyelinercompleteCount == 1)
            {
                ParticleManager.ParticlePlay(FileUtil.pathPrex + "SelectParticle", transform, eyelinerCanvas.transform.position);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
                tool.painterCanvas.ShowScribbleComplete();

                UGUIDrag drager = tool.drager;
                // Removing each handler before adding it keeps it registered at most once on this
                // dragger.
                drager.OnEndDragAction -= OnEyelinerToolEndDrag;
                drager.OnEndDragAction += OnEyelinerToolEndDrag;
                drager.OnTweenStartAction -= OnEyelinerToolTweenBack;
                drager.OnTweenStartAction += OnEyelinerToolTweenBack;
                // With the start voice path cleared, later drags of this tool no longer have a
                // start voice to play.
                tool.startDragVoicePath = null;
                // Records index 1, the eyeliner texture that Init loaded first.
                GameData.Instance.eyelinerIndex = 1;
            }
        }
        /// <summary>
        /// Raises the blocking layer after the drag ends. The coroutine removes it one second
        /// later.
        /// </summary>
        void OnEyelinerToolEndDrag(UGUIDrag drager, UnityEngine.EventSystems.PointerEventData arg2)
        {
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(removeBlockLayer());
        }
        /// <summary>
        /// When the tool starts tweening back, the eyeliner style bar is opened.
        /// </summary>
        void OnEyelinerToolTweenBack(UGUIDrag drager)
        {
            MakeupManager.Instance.uiController.ShowSecondBar(MakeupManager.Instance.uiController.eyelinerIconsBar);
        }
        /// <summary>
        /// Loads eyeliner style i into the canvas. The callback also calls ShowScribbleComplete, so
        /// the new style appears fully painted without scribbling again.
        /// </summary>
        public void ChangeEyeliner(int i)
        {
            SoundConfigs.RoundPlaySound(0.4f, FileUtil.pathPrex + "Voice/Level6/eyeliner");
            // The eyeball particle system is reused as the feedback effect for the eye makeup
            // changes.
            eyeBallParticle.Play();
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/eyeliner" + i + ".png", obj =>
            {
                eyelinerCanvas.sourceTexture = obj;
                eyelinerCanvas.ShowScribbleComplete();
            }, true, true);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            GameData.Instance.eyelinerIndex = i;
        }

        /// <summary>
        /// Same flow as the eyeliner, applied to the eyelash canvas and the eyelash style bar.
        /// </summary>
        public void OnEyelashToolCheckComplete(ScribbleTool tool)
        {
            m_eyelashcompleteCount++;
            if (m_eyelashcompleteCount == 1)
            {
                ParticleManager.ParticlePlay(FileUtil.pathPrex + "SelectParticle", transform, eyelashCanvas.transform.position);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
                tool.painterCanvas.ShowScribbleComplete();

                UGUIDrag drager = tool.drager;
                drager.OnEndDragAction -= OnEyelashToolEndDrag;
                drager.OnEndDragAction += OnEyelashToolEndDrag;
                drager.OnTweenStartAction -= OnEyelashToolTweenBack;
                drager.OnTweenStartAction += OnEyelashToolTweenBack;
                tool.startDragVoicePath = null;
                GameData.Instance.eyelashIndex = 1;
            }
        }
        void OnEyelashToolEndDrag(UGUIDrag drager, UnityEngine.EventSystems.PointerEventData arg2)
        {
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(removeBlockLayer());
        }
        void OnEyelashToolTweenBack(UGUIDrag drager)
        {
            MakeupManager.Instance.uiController.ShowSecondBar(MakeupManager.Instance.uiController.eyelashIconsBar);
        }
        /// <summary>
        /// Loads eyelash style i and shows it fully painted once the texture arrives, then stores i
        /// in GameData.
        /// </summary>
        public void ChangeEyelash(int i)
        {
            Debug.Log(FileUtil.pathPrex + "Makeup/eyelash" + i + ".png  00000000");
            SoundConfigs.RoundPlaySound(0.4f, FileUtil.pathPrex + "Voice/Level6/eyelash");
            eyeBallParticle.Play();
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/eyelash" + i + ".png", obj =>
            {
                eyelashCanvas.sourceTexture = obj;
                eyelashCanvas.ShowScribbleComplete();
            }, true, true);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            GameData.Instance.eyelashIndex = i;
        }

        /// <summary>
        /// Same flow as the eyeliner, applied to the eyeshadow canvas and the eyeshadow style bar.
        /// </summary>
        public void OnEyeshadowToolCheckComplete(ScribbleTool tool)
        {
            m_eyeshadowCompleteCount++;
            if (m_eyeshadowCompleteCount == 1)
            {
                ParticleManager.ParticlePlay(FileUtil.pathPrex + "SelectParticle", transform, eyeshadowCanvas.transform.position);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
                tool.painterCanvas.ShowScribbleComplete();

                UGUIDrag drager = tool.drager;
                drager.OnEndDragAction -= OnEyeshadowToolEndDrag;
                drager.OnEndDragAction += OnEyeshadowToolEndDrag;
                drager.OnTweenStartAction -= OnEyeshadowToolTweenBack;
                drager.OnTweenStartAction += OnEyeshadowToolTweenBack;
                tool.startDragVoicePath = null;
                GameData.Instance.eyeshadowIndex = 1;
            }
        }
        void OnEyeshadowToolEndDrag(UGUIDrag drager, UnityEngine.EventSystems.PointerEventData arg2)
        {
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(removeBlockLayer());
        }
        void OnEyeshadowToolTweenBack(UGUIDrag drager)
        {
            MakeupManager.Instance.uiController.ShowSecondBar(MakeupManager.Instance.uiController.eyeshadowIconsBar);
        }
        /// <summary>
        /// Unlike the eyeliner and eyelash changes, this only replaces the eyeshadow canvas's
        /// source texture and does not call ShowScribbleComplete.
        /// </summary>
        public void ChangeEyeshadow(int i)
        {
            SoundConfigs.RoundPlaySound(0.4f, FileUtil.pathPrex + "Voice/Level6/eyeshadow");
            eyeBallParticle.Play();
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/eyeshadow" + i + ".png", obj => eyeshadowCanvas.sourceTexture = obj, true, true);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            GameData.Instance.eyeshadowIndex = i;
        }

        /// <summary>
        /// The lipstick tool reports one completion per completed scribble, and setup waits for the
        /// second report. It then completes every canvas the tool paints and plays the particle at
        /// the top mouth canvas.
        /// </summary>
        public void OnLipstickToolCheckComplete(MultiScribbleTool tool)
        {
            m_lipstickCompleteCount++;
            if (m_lipstickCompleteCount == 2)
            {
                ParticleManager.ParticlePlay(FileUtil.pathPrex + "SelectParticle", transform, topMouthCanvas.transform.position);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
                foreach (var item in tool.painterCanvas)
                {
                    item.ShowScribbleComplete();
                }

                UGUIDrag drager = tool.drager;
                drager.OnEndDragAction -= OnLipstickToolEndDrag;
                drager.OnEndDragAction += OnLipstickToolEndDrag;
                drager.OnTweenStartAction -= OnLipstickToolTweenBack;
                drager.OnTweenStartAction += OnLipstickToolTweenBack;
                tool.startDragVoicePath = null;
                GameData.Instance.lipstickIndex = 1;
            }
        }
        void OnLipstickToolEndDrag(UGUIDrag drager, UnityEngine.EventSystems.PointerEventData arg2)
        {
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(removeBlockLayer());
        }

        /// <summary>
        /// Waits one second of scaled game time (WaitForSeconds), then calls BlockLayer.Remove(0f).
        /// Every end-drag handler here shares this delay.
        /// </summary>
        IEnumerator removeBlockLayer()
        {
            yield return new WaitForSeconds(1);
            BlockLayer.Remove(0f);
        }
        void OnLipstickToolTweenBack(UGUIDrag drager)
        {
            MakeupManager.Instance.uiController.ShowSecondBar(MakeupManager.Instance.uiController.mouthIconsBar);
        }
        /// <summary>
        /// The same index picks both lip textures, so lipstick 2 loads "mouthTop2.png" and
        /// "mouthButtom2.png". This change uses the mouth particle instead of the eyeball one.
        /// </summary>
        public void ChangeLipstick(int i)
        {
            SoundConfigs.RoundPlaySound(0.4f, FileUtil.pathPrex + "Voice/Level6/lipstick");
            mouthParticle.Play();
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/mouthTop" + i + ".png", obj => topMouthCanvas.sourceTexture = obj, true, true);
            ResManager.Instance.LoadTexture2DFromStreamingAsset(FileUtil.pathPrex + "Makeup/mouthButtom" + i + ".png", obj => buttomMouthCanvas.sourceTexture = obj, true, true);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            GameData.Instance.lipstickIndex = i;
        }

        /// <summary>
        /// The nail tool ends its drag at once, passing no pointer event, and opens the nail popup
        /// with the tool's transform.
        /// </summary>
        public void OnNailToolHover(CollisionTriggerTool tool)
        {
            tool.drager.OnEndDrag(null);
            BasePopUp.Show<NailPopup>(FileUtil.pathPrex + "Popup/NailPopup", tool.transform);
        }
    }
}
