/*
 * Runs the level's story dialogue and its decoration tool phase. ShowTalkText plays one numbered
 * line with portrait, voice and character animation, waits for the voice length, then points the
 * Next button at what follows. Indices 0 to 5 chain from the scene start, and after index 5 the
 * characters leave and the tool UI opens. ShowEndTalk, hooked to ShowOtherContentAction, resumes
 * at index 6, and index 7 ends the level with a black fade and loads MapScene.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace QUAROBEX
{
public class DessertUiController : LevelUIController
{
	public TalkUIController talkUI;
	public Animator elsaTalk;
	public SkeletonAnimation joeTalk;
	public SkeletonAnimation lilyTalk;
    public RectTransform fruitIconsBar;
    public RectTransform foodIconsBar;
    public RectTransform flowerIconsBar;
	public RectTransform candelabrumIconsBar;

	public BaseTool fruitTool;
	public BaseTool foodTool;
	public BaseTool flowerTool;
	public BaseTool candelabrumTool;
	public Image black;

	private bool m_isShowIconsBar;
	/// <summary>
	/// Set at dialogue index 3 to bg1's parent and deactivated at index 5, so index 5 relies on
	/// index 3 having run earlier in the same chain.
	/// </summary>
	private GameObject m_streetGroup;
    /// <summary>
    /// Lines, clip paths and lengths use the same index, one entry for each of the eight lines.
    /// </summary>
    private string[] m_voicesText = {
		"When they go to the square in the city, Elsa saw a guy looking at her. " +
		"He was very handsome, and someone told her that he is actually a prince.",
		"Hello, my name is Joe, nice to meet you! You are so beautiful. Would you mind attending my party at the castle?",
		"Sure, it would be my pleasure. I am Elsa, and this is my friend Lily, nice to meet you!",
		"When Elsa and Lily attend the royal party, Joe is very warm-hearted and asks them what they would like.",
		"Do you want some fruit drinks?",
		"That' s nice!",
		"Elsa, I need to tell you something, we need to go home now.",
		"but…            \nWhen will we meet again."};
	private string[] m_soundsPath = {
		FileUtil.pathPrex + "Voice/LevelStory/lv7_Aside1",
		FileUtil.pathPrex + "Voice/LevelStory/lv7_Joe1",
		FileUtil.pathPrex + "Voice/LevelStory/lv7_Elsa1",
		FileUtil.pathPrex + "Voice/LevelStory/lv7_Aside2",
		FileUtil.pathPrex + "Voice/LevelStory/lv7_Joe2",
		FileUtil.pathPrex + "Voice/LevelStory/lv7_Elsa2",
		FileUtil.pathPrex + "Voice/LevelStory/lv7_Lily",
		FileUtil.pathPrex + "Voice/LevelStory/lv7_Elsa3"};
	/// <summary>
	/// Seconds waited after the 0.5 s start delay before Next appears. For example, index 0 shows
	/// Next 0.5 + 9.7 = 10.2 s after the line starts.
	/// </summary>
	private float[] m_soundsLength = {9.7f, 8.45f, 5.8f, 7.2f, 1.5f, 1.2f, 5.4f, 2.9f};

	protected override void OnEnable()
	{
		base.OnEnable();
		// The finish handler is assigned, replacing any previous one, while the content handler is
		// added with +=. OnDisable removes both.
		finishToolAction = FinishTool;
		ShowOtherContentAction += ShowEndTalk;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		finishToolAction -= FinishTool;
		ShowOtherContentAction -= ShowEndTalk;
	}

	public void UnlockDecorations()
	{
		UnlockToolIcons(fruitIconsBar);
		UnlockToolIcons(foodIconsBar);
		UnlockToolIcons(flowerIconsBar);
		UnlockToolIcons(candelabrumIconsBar);
	}

	private void UnlockToolIcons(Transform icons)
	{
		// Unity's object bool check skips a missing bar. The true argument includes inactive
		// icons, so hidden entries are unlocked as well.
		if (icons)
		{
			foreach (ToolIconButton tib in icons.GetComponentsInChildren<ToolIconButton>(true))
			{
				tib.Unlock(false);
			}
		}
	}

	private void FinishTool()
    {
		// The first child of m_secondContent identifies which icon bar is showing, and only that
		// bar's tool is finished. If none of the four bars is first, nothing happens.
		if (m_secondContent.GetChild(0) == fruitIconsBar)
        {
            fruitTool.FinishTool();
        }
        else if (m_secondContent.GetChild(0) == foodIconsBar)
        {
            foodTool.FinishTool();
        }
        else if (m_secondContent.GetChild(0) == flowerIconsBar)
        {
            flowerTool.FinishTool();
        }
        else if (m_secondContent.GetChild(0) == candelabrumIconsBar)
        {
            candelabrumTool.FinishTool();
        }
    }

	public IEnumerator ShowTalkText(int index)
	{
        talkUI.gameObject.SetActive(true);
		// Narration indices 0 and 3 show no portrait; 2, 5 and 7 use Elsa's, 1 and 4 Joe's, and 6
		// Lily's.
		if (index == 0)
		{
			talkUI.ShowDialog("", m_voicesText[index], "");
        }
		else if(index == 3)
		{
            talkUI.ShowDialog("", m_voicesText[index], "");
			// The parent is captured before bg1 is destroyed, so index 5 can still hide the whole
			// group.
			m_streetGroup = DessertManager.Instance.pageViewController.bg1.transform.parent.gameObject;
			DessertManager.Instance.pageViewController.bg1.DOFade(0, 1.5F).OnComplete(() =>
			{
                Destroy(DessertManager.Instance.pageViewController.bg1.gameObject);
			});
        }
		else if (index == 2 || index == 5 || index == 7)
        {
            talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Elsa.png", m_voicesText[index], "");
        }
		else if (index == 1 || index == 4)
		{
            talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Joe.png", m_voicesText[index], "");
        }
		else if (index == 6)
		{
            talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Lily.png", m_voicesText[index], "");
		}
		AudioManager.Instance.PlaySoundEffect(m_soundsPath[index], 1, 0.5F);

		// Character animations start half a second after the voice begins.
		yield return new WaitForSeconds(0.5F);
		switch (index)
		{
			case 1:
				joeTalk.AnimationState.ClearTrack(0);
				joeTalk.Skeleton.SetToSetupPose();
				joeTalk.AnimationState.SetAnimation(0, "wilian-speak1", false);
				// Once the one-shot speaking animation completes, the track is cleared and the
				// looping huxi animation takes over. The handler is attached only to this track
				// entry.
				joeTalk.AnimationState.GetCurrent(0).Complete += delegate 
				{
					joeTalk.AnimationState.ClearTrack(0);
					joeTalk.AnimationState.SetAnimation(0, "huxi", true);
				};
				break;
			case 2:
				elsaTalk.Play("lv7_1");
				break;
			case 4:
				joeTalk.AnimationState.ClearTrack(0);
				joeTalk.Skeleton.SetToSetupPose();
				joeTalk.AnimationState.SetAnimation(0, "wilian-speak2", false);
				joeTalk.AnimationState.GetCurrent(0).Complete += delegate
				{
					joeTalk.AnimationState.ClearTrack(0);
					joeTalk.AnimationState.SetAnimation(0, "huxi", true);
				};
				break;
			case 5:
				elsaTalk.Play("lv7_2");
				break;
			case 6:
				lilyTalk.AnimationState.ClearTrack(0);
				lilyTalk.Skeleton.SetToSetupPose();
				lilyTalk.AnimationState.SetAnimation(0, "level 7_speak1", false);
				lilyTalk.AnimationState.GetCurrent(0).Complete += delegate
				{
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
				};
				break;
			case 7:
				elsaTalk.Play("lv7_3");
				break;
		}

        yield return new WaitForSeconds(m_soundsLength[index]);
        talkUI.ShowNextBtn();

		// Replaced on every line, so Next always answers the latest line.
		talkUI.onNext = () =>
        {
            talkUI.Hide();
			if (index == 5)
			{
				// After index 5 all three characters slide out over 0.8 s. The tool UI opens and
				// the street group is hidden only when Joe's move completes.
				lilyTalk.transform.DOLocalMove(new Vector2(6f, -2.7f), 0.8f);
				elsaTalk.transform.DOLocalMoveX(-10f, 0.8f);
				joeTalk.transform.DOLocalMoveX(-10f, 0.8f).OnComplete(() => {
					StartCoroutine(ShowUI());
                    m_streetGroup.SetActive(false);
                });

			}
			else if (index == 7)
			{
				DelayLevelDone(0.5F);
                black.gameObject.SetActive(true);
                // The black image starts fading in 4 s after Next and takes 1.5 s, so the closing
                // text, music and map loading begin about 5.5 s in.
                black.DOFade(1, 1.5F).SetDelay(4F).OnComplete(() => {
                    AudioManager.Instance.PlayMusic(FileUtil.pathPrex + "Effect/type", 1F, true, false, true);
                    black.transform.GetChild(0).GetComponent<Text>().text = "Stay tuned to our next app...";
                    black.transform.GetChild(0).GetComponent<TypewriterEffect>().StartEffect();
                    AudioManager.Instance.PlayMusic(FileUtil.pathPrex + "Voice/Preview/ending3", 1F, false, false, true);
                    Loading.Create("MapScene", 5F);
                    StartCoroutine(StopTypeMusic());
                });
			}
			else
			{
                // Any other index moves to the next line, so 0–4 and 6 chain this way.
                index++;
                StartCoroutine(ShowTalkText(index));
            }
		};
	}

	private IEnumerator StopTypeMusic()
    {
        // Stops the typing sound 2.1 s after the closing text effect starts.
        yield return new WaitForSeconds(2.1F);
        AudioManager.Instance.StopMusicByPath(FileUtil.pathPrex + "Effect/type");
    }

	private void ShowEndTalk()
	{
        // Slides Lily and Elsa to their closing positions over 0.8 s while the coroutine below
        // resumes the dialogue.
        lilyTalk.transform.DOLocalMoveX(1.8f, 0.8f);
        elsaTalk.transform.DOLocalMoveX(-1.35f, 0.8f);
        StartCoroutine(ShowTalkTextIEnum());
	}

	private IEnumerator ShowTalkTextIEnum()
	{
        // The first bar and the buttons are hidden before the one-second pause, so they are gone
        // when dialogue index 6 starts.
        firstBar.gameObject.SetActive(false);
		HideBtn();
		yield return new WaitForSeconds(1f);
		StartCoroutine(ShowTalkText(6));
	}
}
}
