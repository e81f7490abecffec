using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace QUAROBEX
{
    public class MakeupUiController : LevelUIController
    {
        public TalkUIController talkUI;
        public Animator elsaTalk;
        public SkeletonAnimation lilyTalk;


        public RectTransform eyeballIconsBar;
        public RectTransform eyelashIconsBar;
        public RectTransform eyelinerIconsBar;
        public RectTransform eyeshadowIconsBar;
        public RectTransform mouthIconsBar;
        public BaseTool eyeballTool;
        public BaseTool eyelashTool;
        public BaseTool eyelinerTool;
        public BaseTool eyeshadowTool;
        public BaseTool mouthTool;
        public BaseTool nailTool;

        /// <summary>
        /// The three arrays share one index: 0 is the narration, 1 is Elsa and 2 is Lily. Each
        /// length is the wait in seconds before the Next button appears.
        /// </summary>
        private string[] m_voicesText = new string[]
        {
            "When Elsa changes her clothes and hairstyle, they leave to go walking in the city and find there is a lovely cosmetic shop nearby.",
            "Lily, I want to try new types of cosmetics and nail polish colors!",
            "You look beautiful."
        };

        string[] m_soundsPath = new string[]
        {
            FileUtil.pathPrex + "Voice/LevelStory/lv6_aside",
            FileUtil.pathPrex + "Voice/LevelStory/lv6_Elsa",
            FileUtil.pathPrex + "Voice/LevelStory/lv6_Lily",
        };

        float[] m_soundsLength = new float[]
        {
            9.1f,
            3.8f,
            3.11f,
        };


        protected override void OnEnable()
        {
            base.OnEnable();
            // finishToolAction is assigned, which replaces any earlier handler, while ShowEndStory
            // is added to ShowOtherContentAction.
            finishToolAction = FinishTool;
            ShowOtherContentAction += ShowEndStory;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            finishToolAction -= FinishTool;
            ShowOtherContentAction -= ShowEndStory;
        }

        public void UnlockDecorations()
        {
            UnlockToolIcons(eyeballIconsBar);
            UnlockToolIcons(eyelashIconsBar);
            UnlockToolIcons(eyelinerIconsBar);
            UnlockToolIcons(eyeshadowIconsBar);
            UnlockToolIcons(mouthIconsBar);
        }

        /// <summary>
        /// Matches the first child of the second content area against each icon bar. If none
        /// matches, nothing is finished, and the nail tool is never finished here.
        /// </summary>
        void FinishTool()
        {
            if (m_secondContent.GetChild(0) == eyeballIconsBar)
            {
                eyeballTool.FinishTool();
            }
            else if (m_secondContent.GetChild(0) == eyelashIconsBar)
            {
                eyelashTool.FinishTool();
            }
            else if (m_secondContent.GetChild(0) == eyelinerIconsBar)
            {
                eyelinerTool.FinishTool();
            }
            else if (m_secondContent.GetChild(0) == eyeshadowIconsBar)
            {
                eyeshadowTool.FinishTool();
            }
            else if (m_secondContent.GetChild(0) == mouthIconsBar)
            {
                mouthTool.FinishTool();
            }
        }

        /// <summary>
        /// Shows line index with its portrait and plays its voice. After 0.5 s it starts the
        /// speaker's animation, then waits the line length before showing Next. For index 0, Next
        /// appears after 0.5 + 9.1 s.
        /// </summary>
        public IEnumerator ShowTalkText(int index)
        {
            talkUI.gameObject.SetActive(true);
            if (index == 0)
            {
                talkUI.ShowDialog(string.Empty, m_voicesText[index], string.Empty);
            }
            else if (index == 1)
            {
                talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Elsa.png", m_voicesText[index], string.Empty);
            }
            else if (index == 2)
            {
                talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Lily.png", m_voicesText[index], string.Empty);
            }
            AudioManager.Instance.PlaySoundEffect(m_soundsPath[index], 1f, 0.5f, true);
            yield return new WaitForSeconds(.5f);
            if (index == 1)
            {
                elsaTalk.Play("lv6_1");
            }
            else if (index == 2)
            {
                // The track is cleared and the skeleton reset to its setup pose so the speak
                // animation starts clean. When it completes, the looping "huxi" animation takes
                // over.
                lilyTalk.AnimationState.ClearTrack(0);
                lilyTalk.Skeleton.SetToSetupPose();
                lilyTalk.AnimationState.SetAnimation(0, "level 6_speak1", false);
                lilyTalk.AnimationState.GetCurrent(0).Complete += track =>
                {
                    lilyTalk.AnimationState.ClearTrack(0);
                    lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
                };
            }

            yield return new WaitForSeconds(m_soundsLength[index]);
            talkUI.ShowNextBtn();
            // onNext is assigned, not added, so each press runs only the current line's step.
            // Index 0 moves on to 1, index 1 opens the tool UI and index 2 finishes the level
            // after 0.5 s.
            talkUI.onNext = delegate ()
            {
                talkUI.Hide();
                if (index == 1)
                {
                    StartCoroutine(ShowUI());
                }
                else if (index == 2)
                {
                    DelayLevelDone(0.5f);
                }
                else
                {
                    index++;
                    StartCoroutine(ShowTalkText(index));
                }
            };
        }

        /// <summary>
        /// Shows Lily and over 0.8 s moves and scales Elsa to make room. When Lily's move
        /// completes, the end dialog sequence starts.
        /// </summary>
        void ShowEndStory()
        {
            lilyTalk.gameObject.SetActive(true);
            elsaTalk.transform.DOScale(Vector3.one * 0.48f, .8f);
            elsaTalk.transform.DOLocalMove(new Vector2(-1.41f, -4.5f), .8f);
            lilyTalk.transform.DOLocalMoveX(1.86f, .8f).OnComplete(() =>
            {
                StartCoroutine(ShowTalkTextIEnum());
            });
        }

        /// <summary>
        /// Hides the first bar and the buttons, waits one second, then plays Lily's closing line,
        /// index 2.
        /// </summary>
        IEnumerator ShowTalkTextIEnum()
        {
            firstBar.gameObject.SetActive(false);
            HideBtn();
            yield return new WaitForSeconds(1);
            StartCoroutine(ShowTalkText(2));
        }
    }
}
