/*
 * Drives the level's treatment steps. Init loads the background, the outfit sprites and the bag
 * picture. Each tool callback gets a CollisionTriggerTool when a dragged tool begins, touches a
 * target or ends, and finishes that tool after a fixed number of targets. The tweezers follow a
 * small state machine in m_cleanStep that switches the tool's collider container between colTarget
 * and the plate, so each piece is picked up and then dropped on the plate; four drops finish the
 * tweezers. Towel, needle and medicine each finish after three targets, the herb opens a popup,
 * and the necklace finishes on one touch.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using Common;
using Common.Toolkit;
using System.Collections.Generic;

namespace QUAROBEX
{
    public class TreatmentController : MonoBehaviour
    {
        public SpriteRenderer bg1;
        public SpriteRenderer belt;
        public SpriteRenderer hatDown;
        public SpriteRenderer hatUp;
        public SpriteRenderer cloakDown;
        public SpriteRenderer cloakUp;
        public Image bagImg;
        public Transform bagTransform;
        public Animator Lily;
        public Animator ElsaTalk;
        public Transform colTarget;
        public Sprite moveingSprite;
        public Sprite PlaceSprite;
        public Plate plate;

        /// <summary>
        /// Progress of the current tweezers pass; OnTweezersToolBegin resets it to CleanStart, so
        /// every new drag restarts the cycle, even after CleanEnd.
        /// </summary>
        private CleanStep m_cleanStep;
        private CollisionTriggerTool m_tweezersTool;
        /// <summary>
        /// Pieces dropped on the plate; onToPlate finishes the tweezers when this reaches exactly
        /// 4.
        /// </summary>
        private int m_cleanedCount;
        #region 洗伤口变量
        /// <summary>
        /// Spots wiped away by the towel; the third one finishes the towel.
        /// </summary>
        private int m_waterCount;

        /// <summary>
        /// Holes fully stitched; the third one finishes the needle.
        /// </summary>
        private int m_needleToolCount;
        private CollisionTriggerTool m_needleTool;

        private int m_woundCount;
        #endregion

        /// <summary>
        /// Wounds treated with medicine; the third one finishes the medicine tool.
        /// </summary>
        private int m_medicineHoverCount;
        /// <summary>
        /// Stages of one tweezers pass. OnTweezersToolHover moves CleanStart to SpirteIn to
        /// SpirtePlaced, and onToPlate sets CleanEnd.
        /// </summary>
        public enum CleanStep
        {
            None,//未开始拿镊子
            CleanStart,//拿起镊子 
            SpirteIn, //碎片放入镊子中
            SpirtePlaced, //碎片已放入托盘
            CleanEnd//清理完毕
        }
        /// <summary>
        /// Called from TreatmentManager.Init. It swaps in the level background from
        /// StreamingAssets, then loads the outfit and bag pictures.
        /// </summary>
        public void Init()
        {
            bg1.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv4.png",ResManager.AssetPath.StreamingAssets).sprite;
            LoadImage();
        }
        /// <summary>
        /// When GameData reports a bag screenshot, bag.png is read from disk into bagImg; otherwise
        /// bagTransform is shown instead. Belt and hat files are chosen by the indices in GameData,
        /// so beltIndex 2 loads Package/strap2.png, while both cloak sprites use fixed files.
        /// </summary>
        private void LoadImage()
        {
            if (GameData.Instance.bagScreenShot)
            {
                string fileName;

                if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
                {
                    // In the editor dataPath ends in /Assets, which is 7 characters, so cutting
                    // them leaves the project folder and the file is read from its root.
                    fileName = Application.dataPath.Substring(0, Application.dataPath.Length - 7) + "/bag.png";
                }
                else
                {
                    fileName = Application.persistentDataPath + "/bag.png";
                    Debug.Log("ios----" + Application.persistentDataPath);
                }
                // ReadAllBytes throws when the file is missing, so this branch depends on bag.png
                // already existing at that path.
                var bytes = System.IO.File.ReadAllBytes(fileName);
                var texture = LoadImage(bytes);
                bagImg.enabled = true;
                // The sprite pivot is at the centre, with 100 pixels per unit.
                bagImg.sprite = Sprite.Create(texture,
                new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f),
                100);
            }
            else
            {
                bagTransform.gameObject.SetActive(true);
            }
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/strap" + GameData.Instance.beltIndex + ".png", belt);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/hat_down" + GameData.Instance.hatIndex + ".png", hatDown);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/hat_up" + GameData.Instance.hatIndex + ".png", hatUp);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/cloak_down.png", cloakDown);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/cloak_up.png", cloakUp);
        }
        /// <summary>
        /// Texture2D.LoadImage replaces the initial 32x32 size with the decoded image's own
        /// dimensions.
        /// </summary>
        private Texture2D LoadImage(byte[] bytes)
        {

            Texture2D t2d = new Texture2D(32, 32);
            t2d.LoadImage(bytes);
            return t2d;
        }
        /// <summary>
        /// Start of a tweezers drag. It shows the plate and stores the tool for SetTarget and
        /// onToPlate. It then points the tool's colliders at the pick-up targets under colTarget
        /// and resets the step to CleanStart.
        /// </summary>
        public void OnTweezersToolBegin(CollisionTriggerTool tool)
        {
            plate.ShowPlate();
            m_tweezersTool = tool;
            SetTarget(colTarget);
            m_cleanStep = CleanStep.CleanStart;
        }
        /// <summary>
        /// In CleanStart, a touch picks up the piece: the tweezers switch to moveingSprite, the
        /// piece's collider is disabled and scaled to zero so it disappears, its sprite is kept in
        /// PlaceSprite, and the tool is retargeted to the plate. In SpirteIn, a touch is on the
        /// plate: the tool snaps back and the kept sprite is placed, with onToPlate called when
        /// that completes.
        /// </summary>
        public void OnTweezersToolHover(CollisionTriggerTool tool)
        {
            if (m_cleanStep == CleanStep.CleanStart)
            {
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Tools/largemetalclippers");
                tool.tool_default_Image.sprite = moveingSprite;
                tool.tool_default_Image.SetNativeSize();
                tool.removeIndicators();
                SetTarget(plate.transform);
                m_cleanStep = CleanStep.SpirteIn;
                tool.currentCollider.enabled = false;
                tool.currentCollider.transform.localScale = Vector2.zero;
                PlaceSprite = tool.currentCollider.GetComponent<SpriteRenderer>().sprite;
            }
            else if (m_cleanStep == CleanStep.SpirteIn)
            {
                m_cleanStep = CleanStep.SpirtePlaced;
                tool.drager.BackPosition();
                tool.tool_default_Image.sprite = tool.cacheDefaultSprite;
                tool.removeIndicators();
                plate.SetSpriteInPlate(PlaceSprite, onToPlate);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Tools/place");

            }

        }
        /// <summary>
        /// If the drag ends while a piece is still carried (SpirteIn), the piece's collider and
        /// scale are restored so it can be picked up again. In every case the plate hides and the
        /// tweezers sprite resets.
        /// </summary>
        public void OnTweezersToolEnd(CollisionTriggerTool tool)
        {
            if (m_cleanStep == CleanStep.SpirteIn)
            {
                tool.currentCollider.enabled = true;
                tool.currentCollider.transform.localScale = Vector2.one;
            }
            plate.HidePlate();
            tool.tool_default_Image.sprite = tool.cacheDefaultSprite;
        }
        /// <summary>
        /// Needs m_tweezersTool, which OnTweezersToolBegin sets, before it can change the tool's
        /// collider container.
        /// </summary>
        private void SetTarget(Transform target)
        {
            m_tweezersTool.collidersContainer = target;
            m_tweezersTool.UpdateContainer();
        }

        /// <summary>
        /// Callback from Plate.SetSpriteInPlate once a piece lands. The check uses ==, so the tool
        /// finishes on the fourth landing only.
        /// </summary>
        void onToPlate()
        {
            m_cleanStep = CleanStep.CleanEnd;
            plate.HidePlate();


            m_cleanedCount++;
            if (m_cleanedCount == 4)
                m_tweezersTool.FinishTool();
        }
        #region 洗伤口操作

        /// <summary>
        /// Called repeatedly while the towel touches a spot, and each call lowers the spot's alpha
        /// by 0.02. From full opacity, about 46 calls bring it below 0.1, and the spot is then
        /// destroyed with a sound and a particle effect.
        /// </summary>
        public void OnTowelToolHover(CollisionTriggerTool tool)
        {
            SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
            Color cor = sr.color;

            cor.a -= 0.02f;
            sr.color = cor;
            if (cor.a < 0.1f)
            {
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex+ "UI/shiny");
                ParticleManager.ParticlePlay(FileUtil.pathPrex + "StepParticle", transform, tool.currentCollider.transform.position);
                tool.removeIndicator(tool.currentCollider.gameObject.name);
                Destroy(sr.gameObject);
                m_waterCount++;
                // The third wiped spot ends the drag, clears the drag voice and finishes the
                // towel.
                if (m_waterCount == 3)
                {
                    tool.startDragVoicePath = null;
                    tool.drager.OnEndDrag(null);
                    tool.FinishTool();
                }
            }
        }
        #endregion

        #region 针工具操作（缝针工具）
        /// <summary>
        /// Stitches one hole by moving the needle through child points p1 to p6 of the touched
        /// collider, so each hole needs children with those names. Each point is shifted by
        /// orginToTriggerOffset so the tool's trigger, not its origin, lands on it. Dragging stays
        /// disabled for the 3 s sequence (6 moves of 0.5 s), and every second move swaps the hole
        /// sprite to the file named after the hole with suffix _2, _3 or _4.
        /// </summary>
        public void OnNeedleToolHover(CollisionTriggerTool tool)
        {
            SpriteRenderer hole = tool.currentCollider.GetComponent<SpriteRenderer>();
            tool.removeIndicators();
            Vector3 delta = tool.drager.orginToTriggerOffset;

            Vector3 pos1 = tool.currentCollider.transform.Find("p1").position + delta;
            Vector3 pos2 = tool.currentCollider.transform.Find("p2").position + delta;
            Vector3 pos3 = tool.currentCollider.transform.Find("p3").position + delta;
            Vector3 pos4 = tool.currentCollider.transform.Find("p4").position + delta;
            Vector3 pos5 = tool.currentCollider.transform.Find("p5").position + delta;
            Vector3 pos6 = tool.currentCollider.transform.Find("p6").position + delta;

            tool.SetDragEnable(false);

            Transform dragTarget = tool.drager.dragTarget;
            Sequence sqc = DOTween.Sequence();
            sqc.Append(dragTarget.DOMove(pos1, 0.5f));
            sqc.Append(dragTarget.DOMove(pos2, 0.5f).OnComplete(() =>
            {
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Treatment/" + hole.name + "_2.png", hole);

            }));
            sqc.Append(dragTarget.DOMove(pos3, 0.5f));

            sqc.Append(dragTarget.DOMove(pos4, 0.5f).OnComplete(() =>
            {
                SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Treatment/" + hole.name + "_3.png", hole);
            }));
            sqc.Append(dragTarget.DOMove(pos5, 0.5f));

            sqc.Append(
                dragTarget.DOMove(pos6, 0.5f).OnComplete(() => { SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Treatment/" + hole.name + "_4.png", hole); })

            );
            sqc.Play();
            // The needle sound loops as music and is stopped by its path when the sequence
            // completes.
            AudioManager.Instance.PlayMusic(FileUtil.pathPrex + "Effect/needle", 1, true, false);
            // After the last stitch the tool returns and the hole's collider is disabled so it no
            // longer triggers. The hole then fades after a delay, and the third stitched hole
            // finishes the needle.
            sqc.OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByPath(FileUtil.pathPrex + "Effect/needle");
                ParticleManager.ParticlePlay(FileUtil.pathPrex + "StepParticle", transform, tool.currentCollider.transform.position);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");

                tool.drager.BackPosition();
                tool.currentCollider.enabled = false;
                StartCoroutine(DestroyHole(tool.currentCollider));
                m_needleToolCount++;
                if (m_needleToolCount == 3)
                {
                    tool.FinishTool();
                    tool.startDragVoicePath = null;
                    m_needleTool = tool;
                }
            });

        }
        /// <summary>
        /// Waits one second, then fades the hole's sprite to transparent over 0.6 s; the object
        /// itself stays in the scene.
        /// </summary>
        IEnumerator DestroyHole(Collider2D col)
        {
            yield return new WaitForSeconds(1);

            col.GetComponent<SpriteRenderer>().DOFade(0, 0.6f).OnComplete(() => { col = null; });
        }

        /// <summary>
        /// Ends the drag and opens HerbPopup anchored to the tool. It then disables every 2D
        /// collider under the Lily animator so no target on the character reacts afterwards.
        /// </summary>
        public void OnHerbToolHover(CollisionTriggerTool tool)
        {
            tool.removeIndicators();
            tool.drager.OnEndDrag(null);
            BasePopUp.Show<HerbPopup>(FileUtil.pathPrex + "Popup/HerbPopup", tool.transform);
            Collider2D[] cols = Lily.GetComponentsInChildren<Collider2D>();
            for (int i = 0; i < cols.Length; i++)
            {
                cols[i].enabled = false;
            }
        }

        #endregion

        #region 药物工具 

        /// <summary>
        /// Shows the wound's first child, removes its indicator and its collider, and schedules the
        /// wound to fade and be destroyed after 2 s. Unity's Destroy takes effect at the end of the
        /// frame, so the later uses of currentCollider in this call still read the same collider.
        /// </summary>
        public void OnMedicineToolHover(CollisionTriggerTool tool)
        {
            tool.currentCollider.transform.GetChild(0).gameObject.SetActive(true);
            tool.removeIndicator(tool.currentCollider.gameObject.name);
            Destroy(tool.currentCollider);

            StartCoroutine(DelayDestoryWound(2, tool.currentCollider.transform));

            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Tools/Tissue_Use");
            tool.SetDragEnable(false);

            tool.drager.BackPosition();
            tool.removeIndicators();
            // The step particle spawns at the centre of the wound collider's bounds and is
            // parented to this controller.
            var par = GameObject.Instantiate(Resources.Load<ParticleSystem>(FileUtil.pathPrex + "StepParticle"));
            par.transform.SetParent(transform);
            par.transform.position = tool.currentCollider.bounds.center;
            m_medicineHoverCount++;
            if (m_medicineHoverCount == 3)
            {
                tool.FinishTool();
            }
        }
        /// <summary>
        /// Fades the wound and its first child over 1 s, and destroys the wound object when the
        /// child's fade completes.
        /// </summary>
        IEnumerator DelayDestoryWound(float delayTime, Transform wound)
        {
            yield return new WaitForSeconds(delayTime);
            wound.GetComponent<SpriteRenderer>().DOFade(0, 1f);
            wound.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 1f).OnComplete(() => { Destroy(wound.gameObject); });
        }

        #endregion
        #region 项链工具

        /// <summary>
        /// One touch is enough: it enables the mesh at slots/xl/xl under the Lily animator and
        /// finishes the tool.
        /// </summary>
        public void OnNecklaceToolHover(CollisionTriggerTool tool)
        {
            tool.removeIndicators();
            tool.drager.OnEndDrag(null);
            Lily.transform.Find("slots/xl/xl").GetComponent<MeshRenderer>().enabled = true;
            tool.FinishTool();
        }
        #endregion
    }
}
