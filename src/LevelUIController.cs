/*
 * Drives a level screen's UI: it slides a main tool bar, a secondary bar and corner buttons in and
 * out with DOTween tweens, and counts tool completions heard through the "event_tool_done"
 * message. Start gathers every BaseTool under toolsBar, and that count is the completion target.
 * OnToolDone records each distinct tool name once, spins the progress button, and when the
 * finished count reaches the target it either schedules LevelDone or invokes
 * ShowOtherContentAction. ShowSecondBar and HideSecondeBar swap one content bar into the secondary
 * scroll content while the main bar moves out and back. BlockLayer.Show and BlockLayer.Remove
 * bracket most animations so input is held off while they play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QUAROBEX
{
    public class LevelUIController : MonoBehaviour
    {
        /// <summary>
        /// The main bar sits at anchored x 85 when shown and x -110 when hidden.
        /// </summary>
        public RectTransform firstBar;
        public RectTransform secondBar;
        public RectTransform btnMap;
        public RectTransform btnMoreGame;
        public RectTransform btnStore;
        public RectTransform btnProgress;
        /// <summary>
        /// Every BaseTool beneath this root, inactive ones included, must report done before the
        /// level counts as finished.
        /// </summary>
        public Transform toolsBar;
        public Action finishToolAction;
        public Action finishLevelAction;
        public Action ShowOtherContentAction;
        /// <summary>
        /// When true, finishing all tools invokes ShowOtherContentAction instead of starting the
        /// level-done sequence.
        /// </summary>
        public bool isFinishedShowOtherContent;
        /// <summary>
        /// When true, ShowSecondBar switches on the Toggle of the inserted bar's first child.
        /// </summary>
        public bool isShowFirstIcon = true;
        /// <summary>
        /// Found in Awake under secondBar and stays null when secondBar is not assigned.
        /// </summary>
        protected RectTransform m_secondContent;
        //道具
        private BaseTool[] m_tools;
        private int m_toolsCount;
        private int m_toolsFinishedCount;
        /// <summary>
        /// Keyed by the name carried in the done event, so a repeated event for the same name is
        /// counted only once.
        /// </summary>
        private Dictionary<string, bool> toolsFinishedDic = new Dictionary<string, bool>();
        public Dictionary<BaseTool, string> toolNameDic = new Dictionary<BaseTool, string>();
        private bool m_isLevelDone;
        public BaseTool[] tools
        {
            get { return m_tools; }
        }

        public int toolsCount
        {
            get { return m_toolsCount; }
        }

        public int toolsFinishedCount
        {
            get { return m_toolsFinishedCount; }
            // Assigning this does not change toolsFinishedDic, and OnToolDone only tests for exact
            // equality with toolsCount, so a value set above the target means completion never
            // fires.
            set { m_toolsFinishedCount = value; }
        }

        public bool isLevelDone
        {
            get { return m_isLevelDone; }
        }

        /// <summary>
        /// Subscribing on enable and unsubscribing on disable means done events reach this
        /// controller only while it is active.
        /// </summary>
        protected virtual void OnEnable()
        {
            //监听道具完成事件
            Messenger.AddListener<string>("event_tool_done", OnToolDone);
        }

        protected virtual void OnDisable()
        {
            //超出作用域 移除监听
            Messenger.RemoveListener<string>("event_tool_done", OnToolDone);
        }

        protected virtual void Awake()
        {
            if (secondBar)
            {
                // The secondary bar stays hidden until ShowSecondBar activates it.
                m_secondContent = secondBar.Find("ScrollBar/Viewport/Content") as RectTransform;
                secondBar.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only tools under firstBar whose shop type is Full_Level are unlocked, and the search
        /// includes inactive children.
        /// </summary>
        public void UnlockLevels()
        {
            //解锁付费工具(这逻辑不应该这样做,这是需求导致的)
            foreach (BaseTool tool in firstBar.GetComponentsInChildren<BaseTool>(true))
            {
                if (tool.iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    tool.Unlock();
                }
            }
        }

        protected void UnlockToolIcons(Transform icons)
        {
            // A null root is ignored, and each button is unlocked with false as its argument.
            if (icons)
            {
                foreach (ToolIconButton tib in icons.GetComponentsInChildren<ToolIconButton>(true))
                {
                    tib.Unlock(false);
                }
            }
        }

        private void Start()
        {
            // Tools are gathered in Start, after OnEnable has subscribed, so a done event that
            // arrives earlier is counted while toolsCount is still 0.
            InitTools();
            InitBtn();
        }

        private void InitBtn()
        {
            EventTriggerListener.Get(btnMap.gameObject).OnClick += OnClickBtn;
            EventTriggerListener.Get(btnStore.gameObject).OnClick += OnClickBtn;
        }

        private void InitTools()
        {
            // The count comes from the first search and the array from the second.
            m_toolsCount = toolsBar.GetComponentsInChildren<BaseTool>(true).Length;
            m_tools = toolsBar.GetComponentsInChildren<BaseTool>(true);
            foreach (var item in tools)
            {
                toolNameDic[item] = item.gameObject.name;
            }
        }

        protected virtual void OnClickIcon(GameObject go, PointerEventData data)
        {
        }

        #region 使用道具回调

        /// <summary>
        /// 显示UI动画
        /// </summary>
        public virtual IEnumerator ShowUI()
        {
            // Input stays blocked from here until the last line, which runs as soon as the button
            // tweens are started, not when they finish.
            BlockLayer.Show("BlockLayer2");
            firstBar.gameObject.SetActive(true);
            for (int i = 0; i < firstBar.childCount; i++)
            {
                // Each child is moved 200 units left now so the later loop can tween it back to
                // its original x.
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                Vector2 childPos = child.anchoredPosition;
                childPos.x -= 200;
                child.anchoredPosition = childPos;
            }

            yield return new WaitForSeconds(0.4f);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1, 0.1f);
            // The children wait until the bar has reached x 85.
            yield return
                firstBar.DOAnchorPosX(85f, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();

            for (int i = 0; i < firstBar.childCount; i++)
            {
                RectTransform child = firstBar.GetChild(i) as RectTransform;
                child.DOAnchorPosX(child.anchoredPosition.x + 200, 0.3f).SetEase(Ease.OutBack);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/button_common3", 1, 0.3f);
                // Children start 0.1 s apart, so five children take 0.5 s to begin.
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(0.5f);

            // Start delays are 0, 0.2, 0.5 and 0.8 s, and HideBtn sends the buttons back to y 100,
            // 100, 50 and x 165.
            btnMap.DOAnchorPosY(-75, 0.2f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1, 0.1f);
            btnStore.DOAnchorPosY(-75, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1, 0.3f);
            btnMoreGame.DOAnchorPosY(-180, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1, 0.8f);
            btnProgress.DOAnchorPosX(-80, 0.2f).SetEase(Ease.OutBack).SetDelay(0.8f);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1, 1.1f);
            BlockLayer.Remove();
        }

        public void HideBtn()
        {
            btnStore.DOAnchorPosY(100, 0.2f);
            btnMap.DOAnchorPosY(100, 0.2f);
            btnMoreGame.DOAnchorPosY(50, 0.2f).SetDelay(0.2f);
            btnProgress.DOAnchorPosX(165, 0.2f);
        }

        public void HideFirstBar(float delay = 0.9f)
        {
            // Killing any running tween stops a show and a hide from moving the bar at the same
            // time.
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1f, 1f);
            // The bar is deactivated only once its slide-out completes.
            firstBar.DOAnchorPosX(-110, 0.8f).SetDelay(delay).SetEase(Ease.InBack)
                .OnComplete(() => { firstBar.gameObject.SetActive(false); });
        }

        public void ShowFirstBar(float delay = 0.9f)
        {
            // Input stays blocked until the slide-in completes.
            BlockLayer.Show("BlockLayer2");
            firstBar.gameObject.SetActive(true);
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1f, 0.9f);
            firstBar.DOAnchorPosX(85, 0.8f).SetDelay(delay).SetEase(Ease.OutBack)
                .OnComplete(() => { BlockLayer.Remove(); });
        }

        public void ShowSecondBar(RectTransform bar)
        {
            BlockLayer.Show("BlockLayer2");
            // Any bar still in the content is parked first, so the content only holds the bar
            // added here.
            ClearSecondBarContent();
            HideFirstBar(0.9f);
            secondBar.gameObject.SetActive(true);
            bar.gameObject.SetActive(true);
            bar.SetParent(m_secondContent);
            bar.localScale = Vector3.one;
            // Starting y equals the bar's height, for example 600 for a bar 600 high, and the
            // final tween brings it to y 0. The content's height is set to match that one bar.
            bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y);
            m_secondContent.sizeDelta = new Vector2(m_secondContent.sizeDelta.x, bar.sizeDelta.y);
            m_secondContent.anchoredPosition = Vector2.zero;
            //display通用 首位的toggle 决定其他
            if (isShowFirstIcon)
            {
                bar.GetChild(0).GetComponent<Toggle>().isOn = true;
            }

            secondBar.DOKill();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1f, 2f);
            // The 2 s delay lets the main bar finish leaving (0.9 s delay plus 0.8 s slide, 1.7 s)
            // before this bar arrives.
            secondBar.DOAnchorPosX(85, 0.7f).SetDelay(2f).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    // Input is released when secondBar arrives, while the inner bar is still
                    // sliding to y 0.
                    BlockLayer.Remove();
                    bar.DOKill();
                    bar.DOAnchorPosY(0, 0.75f).SetEase(Ease.InOutSine).OnComplete(() => { });
                });
        }

        public void HideSecondeBar()
        {
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing", 1, 0.3f);
            secondBar.DOKill();
            // The bar starts after 0.4 s and is gone at 0.8 s, and the main bar starts back at 0.9
            // s. finishToolAction runs only after the hide completes.
            secondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    secondBar.gameObject.SetActive(false);
                    if (finishToolAction != null) finishToolAction();
                    ClearSecondBarContent();
                });
            ShowFirstBar(0.9f);
        }

        /// <summary>
        /// 清理第二个工具栏的内容
        /// </summary>
        public void ClearSecondBarContent()
        {
            // Only child 0 is moved out. It goes under this object at (2000, 2000) and is
            // deactivated so a later ShowSecondBar can take it again.
            if (m_secondContent.childCount > 0)
            {
                RectTransform c = m_secondContent.GetChild(0) as RectTransform;
                c.SetParent(transform);
                c.anchoredPosition = new Vector2(2000f, 2000f);
                c.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 工具使用完毕回调
        /// </summary>
        /// <param name="toolName"></param>
        protected virtual void OnToolDone(string toolName)
        {
            // A name already marked done returns here, so each distinct name adds at most one to
            // the count.
            if (isToolFinished(toolName))
            {
                return;
            }
            Debug.Log("toolDone------>" + toolName);
            toolsFinishedDic[toolName] = true;
            ++m_toolsFinishedCount;
            DelayShowProgressChangeEffect(0.5f);
            // With 3 tools, the third distinct name makes the count 3 and triggers completion, and
            // later names push the count past 3 without triggering it again.
            if (m_toolsFinishedCount == m_toolsCount)
            {
                if (!isFinishedShowOtherContent)
                {
                    DelayLevelDone(2.0f);
                }
                else
                {
                    if (ShowOtherContentAction != null) ShowOtherContentAction();
                }
            }
        }

        public bool isToolFinished(string toolName)
        {
            return toolsFinishedDic.ContainsKey(toolName) && toolsFinishedDic[toolName];
        }

        public void DelayLevelDone(float delay)
        {
            // Input is blocked as soon as completion is scheduled.
            BlockLayer.Show("BlockLayer2");
            StartCoroutine(LevelDone(delay));
        }

        private IEnumerator LevelDone(float delay)
        {
            yield return new WaitForSeconds(delay);
            // The next level is unlocked only when the current level is not the last one and is
            // not already unlocked. For example, with level 3 of 10 and level 3 unlocked, both the
            // shared data and UnlockManager get 4. With 5 already unlocked, nothing changes.
            if (UnlockManager.currentLv < MapPageManager.totalLv &&
                UnlockManager.instance.GetUnlockMapLevel() < UnlockManager.currentLv + 1)
            {
                BasePageManager.sharedData["UnlockedMap"] = UnlockManager.currentLv + 1;
                UnlockManager.instance.SetUnlockMapLevel(UnlockManager.currentLv + 1);
            }

            if (finishLevelAction != null)
                finishLevelAction();
            // The particle effect is placed at the world point under the bottom centre of the
            // screen.
            ParticleManager.ParticlePlay(FileUtil.pathPrex + "LevelFinishParticle", transform,
                Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, 0, 0)));
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Effect/MagicWand");
            // On the final level no scene load is started.
            if (UnlockManager.currentLv != MapPageManager.totalLv)
            {
                Loading.Create("MapScene", 3f);
            }

            UnlockManager.instance.SaveLvCompleteCount();
        }
        #endregion

        private void OnClickBtn(GameObject go, PointerEventData eventData)
        {
            // Handlers are chosen by the clicked GameObject's name, and an unmatched name does
            // nothing.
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
            ConfirmPopUpController confirmPop = ConfirmPopUpController.CreateAlert();
            confirmPop.txtInfo.fontSize += 5;
            // The map scene loads only when the popup reports true.
            confirmPop.Show(string.Empty, obj => { if (obj) Loading.Create("MapScene"); });
        }

        private void ClickHome()
        {
            Loading.Create("HomeScene");
        }

        private void ClickStore()
        {
            BasePopUp.Show<IapPopUp>(FileUtil.pathPrex + "IapPopUp", btnStore);
        }

        #region 关卡进度

        public void ShowProgressPopup(Transform btn)
        {
            // The popup is anchored to btnProgress and reaches this controller through a static
            // field.
            BasePopUp.Show<ProgressPopup>(FileUtil.pathPrex + "ProgressPopup", btnProgress);
            ProgressPopup.uiController = this;
        }

        public void DelayShowProgressChangeEffect(float delay)
        {
            StartCoroutine(ShowProgressChangeEffect(delay));
        }
        /// <summary>
        /// Waits for the delay, spins the progress button one full turn, then spawns a particle
        /// effect at the button.
        /// </summary>
        private IEnumerator ShowProgressChangeEffect(float delay)
        {
            
            yield return new WaitForSeconds(delay);
            btnProgress.DOKill();
            // FastBeyond360 makes the button turn a full 360 degrees instead of taking the
            // shortest path, which would be no turn at all. On completion the rotation is reset to
            // zero.
            btnProgress.DORotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360).OnComplete(() =>
            {
                btnProgress.eulerAngles = Vector3.zero;
            });
            GameObject particle = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(FileUtil.pathPrex + "particles_tools_settlement"));
            // Reparenting with false keeps the local values, and the world position is then set to
            // the button's.
            particle.transform.SetParent(GameObject.Find("/Canvas").transform, false);
            particle.transform.position = btnProgress.transform.position;
        }
        #endregion
    }
}
