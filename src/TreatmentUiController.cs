/*
 * Runs the level's spoken dialogue and its closing sequence. ShowTalkText(index) shows entry index
 * from three parallel arrays and plays a speaking animation, then makes the next button either
 * chain to the following entry, hand over to the treatment UI after entry 2, or finish the level
 * after entry 4. ShowEndTalk, raised through ShowOtherContentAction, brings both characters back
 * and resumes at entry 3, while Update returns lilyTalk to its hurt idle when a speaking clip
 * ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

namespace QUAROBEX
{
    public class TreatmentUiController : LevelUIController
    {
        public BaseTool herbTool;
        public BaseTool medicineTool;
        public TalkUIController talkUI;
        public Animator elsaTalk;
        public Animator lilyTalk;

        bool m_isSpeak;
        /// <summary>
        /// Read by the same index as m_soundsPath and m_soundsLength, so the three arrays must keep
        /// the same length and order.
        /// </summary>
        private string[] m_voicesText =
               new string[] {"The wind is so strong, Lily is freezing.",
                             "Oh my gosh!",
                             "You got hurt by ice, I must save you. Just stay there and don’t move.",
                             "I feel so much better now, thank you my dear Princess.",
                              "You don’t have to say that, now, let’s start our new journey!"};
        private string[] m_soundsPath =
              new string[] {FileUtil.pathPrex + "Voice/LevelStory/lv4_aside",
                            FileUtil.pathPrex + "Voice/LevelStory/lv4_Lily1",
                            FileUtil.pathPrex + "Voice/LevelStory/lv4_Elsa1",
                            FileUtil.pathPrex + "Voice/LevelStory/lv4_Lily2",
                            FileUtil.pathPrex + "Voice/LevelStory/lv4_Elsa2"

              };
        /// <summary>
        /// Seconds waited after the 0.5 s start delay before the next button appears; for index 2
        /// the button shows 0.5 + 4.7 = 5.2 s after the call.
        /// </summary>
        private float[] m_soundsLength =
          new float[] { 4.1f, //0
                        1.5f, //1
                        4.7f, //2
                        4.4f, //3
                        3.7f //4
                      };
        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps one ShowEndTalk handler attached
        /// while the object is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            ShowOtherContentAction += ShowEndTalk;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ShowOtherContentAction -= ShowEndTalk;
        }
        /// <summary>
        /// m_isSpeak is set only for entries 1 and 3. Once either speak clip reaches normalizedTime
        /// 1, the animator switches to huxi hurt.
        /// </summary>
        void Update()
        {
            if (m_isSpeak)
            {
                AnimatorStateInfo lt = lilyTalk.GetCurrentAnimatorStateInfo(0);
                if (lt.normalizedTime >= 1)
                {
                    if (lt.IsName("level 4_speak1") || lt.IsName("level 4_speak2"))
                    {
                        m_isSpeak = false;
                        lilyTalk.Play("huxi hurt");
                    }
                }
            }
        }
        public IEnumerator ShowTalkText(int index)
        {
            talkUI.gameObject.SetActive(true);
            // Entry 0 has no speaker portrait and slides both characters into view.
            if (index == 0)
            {
                talkUI.ShowDialog(string.Empty, m_voicesText[index], string.Empty);
                elsaTalk.transform.DOLocalMoveX(-141, 0.8f);
                lilyTalk.transform.DOLocalMoveX(1.4f, 0.8f);
            }
            else if (index == 1 || index == 3)
            {
                talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Lily.png", m_voicesText[index], string.Empty);
            }
            else if (index == 2 || index == 4)
            {

                talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Elsa.png", m_voicesText[index], string.Empty);
            }

            AudioManager.Instance.PlaySoundEffect(m_soundsPath[index], 1, 0.5f);

            yield return new WaitForSeconds(0.5f);
            switch (index)
            {
                case 1:
                    lilyTalk.Play("level 4_speak1");
                    m_isSpeak = true;
                    break;
                case 2:
                    elsaTalk.Play("lv4_1");
                    break;
                case 3:
                    lilyTalk.Play("level 4_speak2");
                    m_isSpeak = true;
                    break;
                case 4:
                    elsaTalk.Play("lv4_2");
                    break;
            }
            yield return new WaitForSeconds(m_soundsLength[index]);
            talkUI.ShowNextBtn();
            // The closure captures index, so incrementing it here passes the next entry to the
            // chained call: 0 leads to 1, 1 to 2, and 3 to 4.
            talkUI.onNext = () =>
            {
                talkUI.Hide();
                if (index == 2)
                {
               

                    // After entry 2 the elsaTalk object slides out and lilyTalk is enlarged and
                    // moved. Only when that move completes does the tool UI start and elsaTalk get
                    // hidden.
                    elsaTalk.transform.DOLocalMoveX(-600, 0.8f);
                    lilyTalk.transform.DOScale(1.8f, 0.8f);
                    lilyTalk.transform.DOLocalMove(new Vector2(0.3f, -12.8f), 0.8f).OnComplete(()=> {
                        StartCoroutine(ShowUI());
                        elsaTalk.gameObject.SetActive(false);
                    });
         
                }
                else if (index == 4)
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
        /// Resets lilyTalk to its plain idle and moves both characters back to the dialogue layout,
        /// then continues with entry 3.
        /// </summary>
        void ShowEndTalk()
        {
            lilyTalk.Play("huxi");
            elsaTalk.gameObject.SetActive(true);
            elsaTalk.transform.DOLocalMoveX(-141, 0.8f);
            lilyTalk.transform.DOScale(0.6f, 0.8f);
            lilyTalk.transform.DOLocalMove(new Vector2(1.8f, -2.8f), 0.8f).OnComplete(() => {
                StartCoroutine(ShowTalkTextIEnum());
            });
        }

        /// <summary>
        /// Hides the first bar and the buttons, waits one second, then starts entry 3.
        /// </summary>
        IEnumerator ShowTalkTextIEnum()
        {
            firstBar.gameObject.SetActive(false);
            HideBtn();
            yield return new WaitForSeconds(1f);
            StartCoroutine(ShowTalkText(3));

        }

    }
}
