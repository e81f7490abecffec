namespace QUAROBEX
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;
	using DG.Tweening;

	public class PackageUiController : LevelUIController 
	{
		public BaseTool bagTool;
		public CollisionTriggerTool mapTool;
		public BaseTool hatTool;
		public RectTransform hatIconsBar;
		public TalkUIController talkUI;
		public Animator elsaTalk;
		public Spine.Unity.SkeletonAnimation lilyTalk;
		public ScreenCaptureRect screenCaptureRect;

		/// <summary>
		/// m_voicesText, m_soundsPath and m_soundsLength are parallel arrays, each read with the
		/// same dialogue index from 0 to 8.
		/// </summary>
		private string[] m_voicesText = new string[]{
			"Lily! I'm so excited, shall we go now!",
			"No princess, we must first check our bag.",
			"And be sure to take a few necessities.",
			"Ok, so where should we go, I don’t have any travelling tools.",
			"Don’t worry, we can go to a warehouse underground to find the things we need.",
			"Lily! Look! There are so many necessities here I can take.",
			"After the preparation, Elsa and Lily leave the castle.",
			"That’s great, are you ready for your journey?",
			"Of course I am!"
		};
		private string[] m_soundsPath = new string[]{
			FileUtil.pathPrex + "Voice/LevelStory/lv2_Elsa1",
			FileUtil.pathPrex + "Voice/LevelStory/lv2_Lily1",
			FileUtil.pathPrex + "Voice/LevelStory/lv2_Lily2",
			FileUtil.pathPrex + "Voice/LevelStory/lv2_Elsa2",
			FileUtil.pathPrex + "Voice/LevelStory/lv2_Lily3",
			FileUtil.pathPrex + "Voice/LevelStory/lv2_Elsa3",
			FileUtil.pathPrex + "Voice/LevelStory/lv2_aside",
			FileUtil.pathPrex + "Voice/LevelStory/lv2_Lily4",
			FileUtil.pathPrex + "Voice/LevelStory/lv2_Elsa4",
		};
		private float[] m_soundsLength = new float[]{
			3.1f,
			3.6f,
			2.7f,
			4.3f,
			5.8f,
			3.7f,
			4.8f,
			3.41f,
			1.3f,
		};
		protected override void OnEnable()
		{
			base.OnEnable();
			// finishToolAction is assigned rather than added to. The Spine speaker's timeScale of
			// 0 freezes it until the first line sets it to 1.
			finishToolAction = FinishTool;
			lilyTalk.timeScale = 0;
			ShowOtherContentAction += ShowEndTalk;
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			finishToolAction -= FinishTool;
			ShowOtherContentAction -= ShowEndTalk;
		}
		public void UnlockContents()
		{
			UnlockToolIcons(hatIconsBar);
		}
		void FinishTool()
		{
			// Only the hat tool is finished here, and only while the hat bar is the first child of
			// m_secondContent.
			if(m_secondContent.GetChild(0) == hatIconsBar)
			{
				hatTool.FinishTool();
			}
		}

		public IEnumerator ShowTalkText(int index)
		{
			lilyTalk.timeScale = 1;
			talkUI.gameObject.SetActive(true);
			if(index == 6)
			{
				talkUI.ShowDialog(string.Empty,m_voicesText[index],string.Empty);
				elsaTalk.transform.parent.DOLocalMoveX(-1.31f,0.8f);
				lilyTalk.transform.DOLocalMoveX(2.08f,0.8f);
				lilyTalk.gameObject.SetActive(true);
			}
			else if(index == 1 || index == 2 || index == 4 || index == 7)
			{
				talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Lily.png",m_voicesText[index],string.Empty);
			}
			else if(index == 0 || index == 3 || index == 5|| index == 8)
			{
				talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Elsa.png",m_voicesText[index],string.Empty);
			}
			AudioManager.Instance.PlaySoundEffect(m_soundsPath[index], 1f, 0.5f);
			yield return new WaitForSeconds(0.5f);
			switch(index)
			{
			case 0:
				elsaTalk.Play("lv2_1");
				break;
			case 1:
				// Each Spine line clears track 0, resets to the setup pose and plays its speak
				// clip once. When that clip completes, the looping "huxi" clip starts.
				lilyTalk.AnimationState.ClearTrack(0);
				lilyTalk.Skeleton.SetToSetupPose();
				lilyTalk.AnimationState.SetAnimation(0,"level 2_speak1-1",false);
				lilyTalk.AnimationState.GetCurrent(0).Complete += (Spine.TrackEntry track)=>
				{
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.AnimationState.SetAnimation(0,"huxi",true);
				};
				break;
			case 2:
				lilyTalk.AnimationState.ClearTrack(0);
				lilyTalk.Skeleton.SetToSetupPose();
				lilyTalk.AnimationState.SetAnimation(0,"level 2_speak1-2",false);
				lilyTalk.AnimationState.GetCurrent(0).Complete += (Spine.TrackEntry track)=>
				{
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.AnimationState.SetAnimation(0,"huxi",true);
				};
				break;
			case 3:
				elsaTalk.Play("lv2_2");
				break;
			case 4:
				lilyTalk.AnimationState.ClearTrack(0);
				lilyTalk.Skeleton.SetToSetupPose();
				lilyTalk.AnimationState.SetAnimation(0,"level 2_speak2",false);
				lilyTalk.AnimationState.GetCurrent(0).Complete += (Spine.TrackEntry track)=>
				{
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.AnimationState.SetAnimation(0,"huxi",true);
				};
				break;
			case 5:
				elsaTalk.Play("lv2_3");
				break;
			case 7:
				lilyTalk.AnimationState.ClearTrack(0);
				lilyTalk.Skeleton.SetToSetupPose();
				lilyTalk.AnimationState.SetAnimation(0,"level 2_speak3",false);
				lilyTalk.AnimationState.GetCurrent(0).Complete += (Spine.TrackEntry track)=>
				{
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.AnimationState.SetAnimation(0,"huxi",true);
				};
				break;
			case 8:
				elsaTalk.Play("lv2_4");
				break;
			}
			yield return new WaitForSeconds(m_soundsLength[index]);
            talkUI.ShowNextBtn();
            talkUI.onNext = () =>
            {
                talkUI.Hide();
                if (index == 5)
                {
                    elsaTalk.transform.DOLocalMoveX(0f,0.8f);
                    lilyTalk.transform.DOLocalMoveX(7f,0.8f).OnComplete(()=>
                    {
                        StartCoroutine(ShowUI());
                        lilyTalk.gameObject.SetActive(false);
                    });
                }
                else if(index == 8)
                {
                    DelayLevelDone(0.5f);
                }
                else
                {
                    ++index;
                    StartCoroutine(ShowTalkText(index));
                }
            };
		}

		void ShowEndTalk()
		{
			StartCoroutine(ShowTalkTextIEnum());
		}
		IEnumerator ShowTalkTextIEnum()
		{
			firstBar.gameObject.SetActive(false);
			HideBtn();
			yield return new WaitForSeconds(3);
			StartCoroutine(ShowTalkText(6));
		}

		public void OtherToolsEnable()
		{
			Image[] images = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<Image>();
			// Both loops start at 1, so element 0 stays unchanged. For images, element 0 is the
			// Circle object's own Image when it has one.
			for (int i = 1; i < images.Length; i++)
			{
				images[i].color = Color.white;
			}
			for (int i = 1; i < tools.Length; i++)
			{
				tools[i].transform.Find("Image").GetComponent<Image>().color = Color.white;
				tools[i].GetComponent<Image>().raycastTarget = true;
			}
		}
	}
}
