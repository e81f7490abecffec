/*
 * Drives the dialogue and menu layer around the reindeer minigame. ShowTalkText shows one line
 * with a portrait and voice, plays the speaker's animation, waits for the clip length and on Next
 * moves to the following index. Index 3 closes the opening conversation by switching to the game
 * view, and index 6 finishes the level. The page controller calls ShowEndTalk after a successful
 * run; it switches back to the orthographic dialogue view and resumes at index 4. ShowUI slides
 * the menu buttons in, HideBtn slides them out, and LevelDone raises unlock progress before
 * loading the map.
 */
using System.Collections;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Spine.Unity;

namespace QUAROBEX
{
    public class ReindeerUiController : MonoBehaviour
    {
        public RectTransform btnMap;
        public RectTransform btnMoreGame;
        public RectTransform btnStore;

        public Camera perspectiveCamera;
        public Camera orthographicCamera;

        public TalkUIController talkUI;

        public Animator elsaTalk;
        public SkeletonAnimation lilyTalk;

        /// <summary>
        /// The text, voice-path and length arrays are parallel, indexed by the same line index
        /// 0..6, so all three need the same seven entries.
        /// </summary>
        private string[] m_voicesText = new string[] {
            "Look! Reindeer is there, he can help us.",
            "Of course Princess, but the wind is so strong.",
            "If you can keep the reindeer’s balance in the wind, I can use magic to send you away safely.",
            "OK, Let’s try to balance the reindeer.",
            "Look! The city is behind the mountain!",
            "Yes! I am so excited!",
            "But, the wind suddenly became stronger."
        };

        private string[] m_soundsPath = new string[]{
            FileUtil.pathPrex + "Voice/LevelStory/lv3_Elsa1",
            FileUtil.pathPrex + "Voice/LevelStory/lv3_Lily1",
            FileUtil.pathPrex + "Voice/LevelStory/lv3_Lily2",
            FileUtil.pathPrex + "Voice/LevelStory/lv3_Elsa2",
            FileUtil.pathPrex + "Voice/LevelStory/lv3_Lily3",
            FileUtil.pathPrex + "Voice/LevelStory/lv3_Elsa3",
            FileUtil.pathPrex + "Voice/LevelStory/lv3_Elsa4"
        };

        /// <summary>
        /// Seconds to wait after each line before the Next button appears.
        /// </summary>
        private float[] m_soundsLength = new float[] { 3.22f, 3.30f, 5.90f, 2.40f, 2.79f, 2.55f, 2.55f };

        public IEnumerator ShowTalkText(int index)
        {
            talkUI.gameObject.SetActive(true);

            if (index == 1 || index == 2 || index == 4)
            {
                talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Lily.png", m_voicesText[index]);
            }
            else if (index == 0 || index == 3 || index == 5 || index == 6)
            {
                talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Elsa.png", m_voicesText[index]);
            }

            AudioManager.Instance.PlaySoundEffect(m_soundsPath[index], 1.0f, 0.5f);

            // The speaker animation starts half a second after the dialog and voice.
            yield return new WaitForSeconds(0.5f);
            switch (index)
            {
                case 0:
                    elsaTalk.Play("lv3_1");
                    break;

                case 1:
                    // Clearing track 0 and resetting to the setup pose keeps the previous
                    // animation from leaving bones offset. The speak clip then plays once, and its
                    // Complete handler switches to the looping "huxi" animation.
                    lilyTalk.AnimationState.ClearTrack(0);
                    lilyTalk.Skeleton.SetToSetupPose(); // <-- reset the skeleton
                    lilyTalk.AnimationState.SetAnimation(0, "level 3_speak1", false);
                    lilyTalk.AnimationState.GetCurrent(0).Complete += (Spine.TrackEntry track) =>
                    {
                        lilyTalk.AnimationState.ClearTrack(0);
                        lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
                    };
                    break;

                case 2:
                    lilyTalk.AnimationState.ClearTrack(0);
                    lilyTalk.Skeleton.SetToSetupPose(); // <-- reset the skeleton
                    lilyTalk.AnimationState.SetAnimation(0, "level 3_speak2", false);
                    lilyTalk.AnimationState.GetCurrent(0).Complete += (Spine.TrackEntry track) =>
                    {
                        lilyTalk.AnimationState.ClearTrack(0);
                        lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
                    };
                    break;

                case 3:
                    elsaTalk.Play("lv3_2");
                    break;

                case 4:
                    lilyTalk.AnimationState.ClearTrack(0);
                    lilyTalk.Skeleton.SetToSetupPose(); // <-- reset the skeleton
                    lilyTalk.AnimationState.SetAnimation(0, "level 3_speak3", false);
                    lilyTalk.AnimationState.GetCurrent(0).Complete += (Spine.TrackEntry track) =>
                    {
                        lilyTalk.AnimationState.ClearTrack(0);
                        lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
                    };
                    break;

                case 5:
                    elsaTalk.Play("lv3_3");
                    break;

                case 6:
                    elsaTalk.Play("lv3_4");
                    break;
                default:
                    break;
            }

            // The Next button appears only after the clip's listed length has passed.
            yield return new WaitForSeconds(m_soundsLength[index]);
            talkUI.ShowNextBtn();
            // Assigning with = replaces the previous line's handler, so Next only ever acts for
            // the line currently shown.
            talkUI.onNext = () =>
            {
                talkUI.Hide();
                if (index == 3)
                {
                    //播放elsa退下，lily转身
                    elsaTalk.transform.DOLocalMoveX(-600, .8f);
                    // The scene switch waits for this 0.8 s tween. It enables the game UI, hides
                    // both speakers, moves the canvas to the perspective camera, shows View2,
                    // hides the Deer under bg1 and opens the help popup.
                    lilyTalk.transform.DOLocalMoveX(7, .8f).OnComplete(() =>
                    {
                        StartCoroutine(ShowUI());
                        //初始化场景二
                        transform.Find("ReindeerUi").gameObject.SetActive(true);
                        elsaTalk.gameObject.SetActive(false);
                        lilyTalk.transform.parent.gameObject.SetActive(false);
                        perspectiveCamera.gameObject.SetActive(true);
                        orthographicCamera.gameObject.SetActive(false);
                        transform.GetComponent<Canvas>().worldCamera = perspectiveCamera;
                        ReindeerManager.Instance.pageViewController.transform.Find("View2").gameObject.SetActive(true);
                        ReindeerManager.Instance.pageViewController.bg1.transform.Find("Deer").gameObject.SetActive(false);
                        BasePopUp.Show<HelpPopup>(FileUtil.pathPrex + "Popup/HelpPopup", transform);
                    });
                }
                else if (index == 6)
                {
                    DelayLevelDone(.5f);
                }
                else
                {
                    index++;
                    StartCoroutine(ShowTalkText(index));
                }
            };
        }

        public void ShowEndTalk()
        {
            StartCoroutine(ShowTalkTextIEnum());
        }

        private IEnumerator ShowTalkTextIEnum()
        {
            HideBtn();
            transform.Find("ReindeerUi").gameObject.SetActive(false);
            ReindeerManager.Instance.pageViewController.transform.Find("View1").gameObject.SetActive(true);
            ReindeerManager.Instance.pageViewController.transform.Find("View2").gameObject.SetActive(false);
            perspectiveCamera.gameObject.SetActive(false);
            orthographicCamera.gameObject.SetActive(true);
            transform.GetComponent<Canvas>().worldCamera = orthographicCamera;
            elsaTalk.gameObject.SetActive(true);
            elsaTalk.transform.DOLocalMoveX(-141, .8f);
            lilyTalk.transform.DOLocalMoveX(1.28f, .8f);
            yield return new WaitForSeconds(1f);
            StartCoroutine(ShowTalkText(4));
        }

        void Start()
        {
            InitBtn();
        }

        public IEnumerator ShowUI()
        {
            yield return new WaitForSeconds(.5f);
            // The buttons drop with staggered delays: map at once, store after 0.2 s and more-game
            // after 0.5 s.
            btnMap.DOAnchorPosY(-75, .2f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1.0f, 0.1f);
            btnStore.DOAnchorPosY(-75, .2f).SetEase(Ease.OutBack).SetDelay(.2f);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1.0f, 0.3f);
            btnMoreGame.DOAnchorPosY(-180, .2f).SetEase(Ease.OutBack).SetDelay(.5f);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1.0f, 0.8f);
        }

        private void InitBtn()
        {
            // Only the map and store buttons are hooked here; OnClickBtn tells them apart by
            // GameObject name.
            EventTriggerListener.Get(btnMap.gameObject).OnClick += OnClickBtn;
            EventTriggerListener.Get(btnStore.gameObject).OnClick += OnClickBtn;
        }

        /// <summary>
        /// Clicks from objects whose name matches no case are ignored.
        /// </summary>
        private void OnClickBtn(GameObject go, PointerEventData eventData)
        {
            switch (go.name)
            {
                case "HomeBtn":
                    ClickHome();
                    break;
                case "MapBtn":
                    ClickMap();
                    break;
                case "StoreBtn":
                    ClickStore();
                    break;
            }
        }

        private void ClickMap()
        {
            ConfirmPopUpController confirmPopUp = ConfirmPopUpController.CreateAlert();
            // Each new alert gets a font size 5 larger than its default. Only a confirming answer
            // loads MapScene.
            confirmPopUp.txtInfo.fontSize += 5;
            confirmPopUp.Show(string.Empty, obj =>
            {
                if (obj)
                {
                    Loading.Create("MapScene");
                }
            });
        }

        private void ClickHome()
        {
            Loading.Create("HomeScene");
        }

        private void ClickStore()
        {
            BasePopUp.Show<IapPopUp>(FileUtil.pathPrex + "IapPopUp", btnStore);
        }

        private void HideBtn()
        {
            // Moves all three buttons back up; the more-game button leaves 0.2 s after the others.
            btnStore.DOAnchorPosY(100f, .2f);
            btnMap.DOAnchorPosY(100f, .2f);
            btnMoreGame.DOAnchorPosY(50f, .2f).SetDelay(.2f);
        }

        public void DelayLevelDone(float delay)
        {
            StartCoroutine(LevelDone(delay));
        }

        static Action<bool> gz;
        /// <summary>
        /// Waits the given delay, records unlock progress, plays the particle effect and sound,
        /// then starts loading MapScene and saves the level-complete count in the same frame.
        /// </summary>
        IEnumerator LevelDone(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Levels below the last (7) unlock a next level; the stored level only rises, so
            // replaying an earlier level never lowers progress.
            if (UnlockManager.currentLv < MapPageManager.totalLv)
            {
                if (UnlockManager.instance.GetUnlockMapLevel() < UnlockManager.currentLv + 1)
                {
                    // Example: finishing level 3 with 3 stored unlocked writes 4 to both the
                    // shared data and UnlockManager; with 5 stored nothing changes.
                    BasePageManager.sharedData["UnlockedMap"] = UnlockManager.currentLv + 1;
                    UnlockManager.instance.SetUnlockMapLevel(UnlockManager.currentLv + 1);
                }
            }

            transform.Find("LevelFinishParticle").GetComponent<ParticleSystem>().Play();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Effect/MagicWand");
            Loading.Create("MapScene", 3.0f);
            UnlockManager.instance.SaveLvCompleteCount();
        }
    }
}
