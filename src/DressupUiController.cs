/*
 * Runs the dress-up level's UI. It plays a five-line intro dialogue, and its last line reveals the
 * princess and starts ShowUI. The finish-tool action is routed to whichever tool owns the icon bar
 * that is the first child of m_secondContent. UnlockDecorations unlocks all five icon bars.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Animator = UnityEngine.Animator;

namespace QUAROBEX
{
    public class DressupUiController : LevelUIController
    {
        public TalkUIController talkUI;
        public Animator elsaTalk;
        public SkeletonAnimation lilyTalk;

        public Transform female;
        public Transform male;

        public RectTransform hairIconsBar;
        public RectTransform dressIconsBar;
        public RectTransform coloringIconsBar;
        public RectTransform earingIconsBar;
        public RectTransform shoesIconsBar;

        public CollisionTriggerTool combTool;
        public CollisionTriggerTool earingTool;
        public BaseTool colorTool;
        public BaseTool dressTool;
        public BaseTool shoesTool;

        /// <summary>
        /// Parallel to m_soundsPath and m_soundsLength: index i gives the line's text, its voice
        /// clip and the seconds to wait before the next button appears.
        /// </summary>
        string[] m_voicesText = new string[]
        {
            "Once Lily started to feel better, Elsa and her arrived at a beautiful northern city. Elsa feels excited because she has never seen so many people in her life.",
            "The costumes people are wearing, and the food people are eating are different from anything she has ever seen in the ice castle.",
            "Lily, this city is so marvelous!",
            "Yes it is, do you want to change your clothes?",
            "Of course! Now, let’s go."
        };

        string[] m_soundsPath = new string[]
        {
            FileUtil.pathPrex + "Voice/LevelStory/lv5_aside1",
            FileUtil.pathPrex + "Voice/LevelStory/lv5_aside2",
            FileUtil.pathPrex + "Voice/LevelStory/lv5_Elsa1",
            FileUtil.pathPrex + "Voice/LevelStory/lv5_Lily",
            FileUtil.pathPrex + "Voice/LevelStory/lv5_Elsa2",
        };

        float[] m_soundsLength = new float[]
        {
            12.2f,
            8.6f,
            3f,
            3.3f,
            2.6f
        };


        protected override void OnEnable()
        {
            base.OnEnable();
            // Assigned with "=", so any handler already on finishToolAction is replaced rather
            // than added to.
            finishToolAction = FinishTool;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            finishToolAction -= FinishTool;
        }

        public void UnlockDecorations()
        {
            UnlockToolIcons(hairIconsBar);
            UnlockToolIcons(coloringIconsBar);
            UnlockToolIcons(earingIconsBar);
            UnlockToolIcons(shoesIconsBar);
            UnlockToolIcons(dressIconsBar);
        }

        /// <summary>
        /// The open bar is found by comparing the first child of m_secondContent. Comb and earrings
        /// zoom out with their tool, colouring uses ZoomOut1 and dress and shoes do not zoom. If no
        /// bar matches, nothing happens.
        /// </summary>
        void FinishTool()
        {
            if (m_secondContent.GetChild(0) == hairIconsBar)
            {
                combTool.FinishTool();
                DressupManager.Instance.pageViewController.ZoomOut(combTool);
            }
            else if (m_secondContent.GetChild(0) == coloringIconsBar)
            {
                colorTool.FinishTool();
                DressupManager.Instance.pageViewController.ZoomOut1();
            }
            else if (m_secondContent.GetChild(0) == dressIconsBar)
            {
                dressTool.FinishTool();
            }
            else if (m_secondContent.GetChild(0) == earingIconsBar)
            {
                earingTool.FinishTool();
                DressupManager.Instance.pageViewController.ZoomOut(earingTool);
            }
            else if (m_secondContent.GetChild(0) == shoesIconsBar)
            {
                shoesTool.FinishTool();
            }
        }

        public IEnumerator ShowTalkText(int index)
        {
            lilyTalk.timeScale = 1;

            talkUI.gameObject.SetActive(true);
            if (index == 1 || index == 0)
            {
                talkUI.ShowDialog(string.Empty, m_voicesText[index], string.Empty);
                if (index == 1)
                {
                    female.gameObject.SetActive(true);
                    male.gameObject.SetActive(true);
                    female.DOLocalMoveX(6, 20).OnComplete(() => { Destroy(female.gameObject); });
                    male.DOLocalMoveX(-6, 20).OnComplete(() => { Destroy(male.gameObject); });
                }
            }
            else if (index == 2 || index == 4)
            {
                if (index == 2)
                {
                    elsaTalk.gameObject.SetActive(true);
                    lilyTalk.gameObject.SetActive(true);
                    elsaTalk.transform.DOLocalMoveX(-141, 0.8f);
                    lilyTalk.transform.DOLocalMoveX(1.4f, 0.8f);
                }

                talkUI.ShowDialog(FileUtil.pathPrex +
                                  "Dialog/Elsa.png", m_voicesText[index], string.Empty);
            }
            else if (index == 3)
            {
                talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Lily.png", m_voicesText[index],
                    string.Empty);
            }

            AudioManager.Instance.PlaySoundEffect(m_soundsPath[index], 1f, 0.5f, true);
            yield return new WaitForSeconds(0.5f);

            if (index == 2)
            {
                elsaTalk.Play("lv5_1");
            }
            else if (index == 3)
            {
                lilyTalk.AnimationState.ClearTrack(0);
                lilyTalk.Skeleton.SetToSetupPose();
                lilyTalk.AnimationState.SetAnimation(0, "level 5_speak1", false);
                // The speak animation plays once, and when it completes Lily switches to the
                // looping "huxi" animation.
                lilyTalk.AnimationState.GetCurrent(0).Complete +=
                    (track) =>
                    {
                        lilyTalk.AnimationState.ClearTrack(0);
                        lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
                    };
            }
            else if (index == 4)
            {
                elsaTalk.Play("lv5_2");
            }

            yield return new WaitForSeconds(m_soundsLength[index]);

            talkUI.ShowNextBtn();
            talkUI.onNext = () =>
            {
                talkUI.Hide();
                if (index == 4)
                {
                    elsaTalk.transform.DOLocalMoveX(-600, 0.8f);
                    lilyTalk.transform.DOLocalMoveX(9f, 0.8f).OnComplete(() =>
                    {
                        StartCoroutine(ShowUI());
                        Destroy(lilyTalk.transform.parent.gameObject);
                        Destroy(elsaTalk.gameObject);
                        DressupManager.Instance.pageViewController.princess.parent.gameObject.SetActive(true);
                    });

                    return;
                }

                index++;
                StartCoroutine(ShowTalkText(index));
            };
        }
    }
}
