/*
 * Drives the level-1 story dialogue and the room-tidying interactions. ShowTalkText plays eleven
 * lines in turn from three parallel arrays that share one index. Each line waits for its voice
 * clip, then shows a next button whose handler starts the following index. After the last line the
 * talkers slide away and the game layer and ShowUI begin. Tools dropped on targets call the hover
 * handlers: pillow and blanket swap in sprites, the curtain opens an icon bar, the cup needs three
 * clicks and the candle opens CandlePopup. SceneMove and SceneMoveBack pan the background and
 * toggle tool indicators.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.UI;
using DG.Tweening.Core;
using UnityEngine.EventSystems;

namespace QUAROBEX {
	public class TidyRoomUiController : LevelUIController
	{
		public Image bg;
		public TalkUIController talkUI;
		public Animator elsaTalk;
		public SkeletonGraphic lilyTalk;
		
		public Image quilt;
		public Image blanket;
		public Image curtain;

		public Transform cup;
		public Transform hand;

		public Transform candleLight;
		public Transform blackMask;
		public BaseTool curtainTool;
		
		public RectTransform curtainIconsBar;
		public ParticleSystem curtainParticle;
        
		/// <summary>
		/// Entries 0 to 10 of this array, m_soundsPath and m_soundsLength must stay in the same
		/// order and length, because all three are read with the same index.
		/// </summary>
		private string[] m_voicesText = new string[]
		{
			"After one royal ceremony party, Elsa felt tired and decided to stay in her room.",
			"Ok, don’t think too much, I just need a rest.",
			"My dear princess, I've brought some books to you. Would you like to read?",
			"Lily, do you have any new books I could read? I finished all of these books last week.",
			"Of course I do! This is a history book about different cities.",
			"Lily, I feel so bored, and I wanna go outside, what should I do? My parents would be so worried.",
			"Oh, my dear princess, I have travelled to many countries, I can take you outside.",
			"But only for one day! We must turn back and you must go home before tomorrow night!",
			"OK! Let’s plan it! The castle guard Reindeer can send us to other cities, but we must avoid the King, no matter what!",
			"Princess, If we decide to go tonight, we need to make some preparations.",
			"First, we need to do something with your room, so the maids don’t notice."
		};

		private string[] m_soundsPath = new string[]
		{
			FileUtil.pathPrex + "Voice/LevelStory/lv1_aside",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Elsa1",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Lily1",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Elsa2",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Lily2",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Elsa3",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Lily3",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Lily4",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Elsa4",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Lily5",
			FileUtil.pathPrex + "Voice/LevelStory/lv1_Lily6"
		};
		
		/// <summary>
		/// Clip lengths in seconds, used to decide when the next button appears.
		/// </summary>
		private float[] m_soundsLength = new float[]
		{
			6.8f,
			4.3f,
			5.9f,
			5.6f,
			5.1f,
			6.8f,
			5.3f,
			5.6f,
			8f,
			4.9f,
			4.5f
		};
		/// <summary>
		/// Set by the pillow and blanket hovers and cleared by SceneMoveBack; it stops a pending
		/// SceneMove from showing indicators again.
		/// </summary>
		private bool m_toolHover;
		private CollisionTriggerTool m_cupTool;
		/// <summary>
		/// Clicks on the cup so far; the third click empties it.
		/// </summary>
		private int m_clickCupTime;

		protected override void OnEnable()
		{
			base.OnEnable();
			// Plain assignment replaces any delegate already held by finishToolAction; OnDisable
			// removes it again.
			finishToolAction = FinishTool;
			// Keeps the lilyTalk skeleton frozen until ShowTalkText sets its time scale back to 1.
			lilyTalk.timeScale = 0;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			finishToolAction -= FinishTool;
		}

		public void UnlockDecorations()
		{
			UnlockToolIcons(curtainIconsBar);
		}

		private void FinishTool()
		{
			// Finishes curtainTool only while curtainIconsBar is the first child of
			// m_secondContent.
			if (m_secondContent.GetChild(0) == curtainIconsBar)
			{
				curtainTool.FinishTool();
			}
		}

		public IEnumerator ShowTalkText(int index)
		{
			lilyTalk.timeScale = 1;
			talkUI.gameObject.SetActive(true);
			// Index 0 shows no portrait, the listed even indexes plus 7 use the Lily portrait and
			// the rest use Elsa. An index outside 0 to 10 throws when the arrays are read.
			if (index == 0)
			{
				talkUI.ShowDialog(string.Empty, m_voicesText[index], string.Empty);
			}
			else if (index == 2 || index == 4 || index == 6 || index == 7 || index == 9 || index == 10)
			{
				talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Lily.png", m_voicesText[index], string.Empty);
			}
			else if(index == 1 || index == 3 || index == 5 || index == 8)
			{
				talkUI.ShowDialog(FileUtil.pathPrex + "Dialog/Elsa.png", m_voicesText[index], string.Empty);
			}

			AudioManager.Instance.PlaySoundEffect(m_soundsPath[index], 1, 0.5f);
			// Animations start 0.5 s after the voice clip is requested.
			yield return new WaitForSeconds(0.5f);
			switch (index)
			{
				case 1:
					elsaTalk.Play("lv1_1");
					break;
				case 2:
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.Skeleton.SetToSetupPose();
					lilyTalk.AnimationState.SetAnimation(0, "level 1_speak1", false);
					// Lily lines play their speak animation once, then loop "huxi" when it
					// completes.
					lilyTalk.AnimationState.GetCurrent(0).Complete += (track) => { lilyTalk.AnimationState.SetAnimation(0, "huxi", true); };
					break;
				case 3:
					elsaTalk.Play("lv1_2");break;
				case 4:
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.Skeleton.SetToSetupPose();
					lilyTalk.AnimationState.SetAnimation(0, "level 1_speak2", false);
					lilyTalk.AnimationState.GetCurrent(0).Complete += (track) =>
					{
						lilyTalk.AnimationState.ClearTrack(0);
						lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
					};
					break;
				case 5:
					elsaTalk.Play("lv1_3");
					break;
				case 6:
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.Skeleton.SetToSetupPose();
					lilyTalk.AnimationState.SetAnimation(0, "level 1_speak3", false);
					lilyTalk.AnimationState.GetCurrent(0).Complete += (track) =>
					{
						lilyTalk.AnimationState.ClearTrack(0);
						lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
					};
					break;
				case 7:
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.Skeleton.SetToSetupPose();
					lilyTalk.AnimationState.SetAnimation(0, "level 1_speak4", false);
					lilyTalk.AnimationState.GetCurrent(0).Complete += (track) =>
					{
						lilyTalk.AnimationState.ClearTrack(0);
						lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
					};
					break;
				case 8:
					elsaTalk.Play("lv1_4");
					break;
				case 9:
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.Skeleton.SetToSetupPose();
					lilyTalk.AnimationState.SetAnimation(0, "level 1_speak5", false);
					lilyTalk.AnimationState.GetCurrent(0).Complete += (track) =>
					{
						lilyTalk.AnimationState.ClearTrack(0);
						lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
					};
					break;
				case 10:
					lilyTalk.AnimationState.ClearTrack(0);
					lilyTalk.Skeleton.SetToSetupPose();
					lilyTalk.AnimationState.SetAnimation(0, "level 1_speak6", false);
					lilyTalk.AnimationState.GetCurrent(0).Complete += (track) =>
					{
						lilyTalk.AnimationState.ClearTrack(0);
						lilyTalk.AnimationState.SetAnimation(0, "huxi", true);
					};
					break;
			}
			// Example: for index 0 the wait is 6.8 + 0.5 = 7.3 s, so the next button appears 7.8 s
			// after the call.
			yield return new WaitForSeconds(m_soundsLength[index]+0.5f);
			talkUI.ShowNextBtn();
			// onNext is reassigned for every line, so only the current line's handler runs.
			talkUI.onNext = () =>
			{
				talkUI.Hide();
				if (index == 0)
				{
					// After the intro line, both talkers slide into their dialogue spots.
					elsaTalk.transform.DOLocalMoveX(-180, 0.8f);
					lilyTalk.transform.DOLocalMoveX(160, 0.8f);
				}

				// After the last line, both talkers slide off screen. Once Lily's slide ends, the
				// UI starts, both objects are destroyed and bg's GameLayer child is shown. The
				// return stops index 11 from being requested.
				if (index == 10)
				{
					elsaTalk.transform.DOLocalMoveX(-700, 0.8f);
					lilyTalk.transform.DOLocalMoveX(700, 0.8f).OnComplete(() =>
					{
						StartCoroutine(ShowUI());
						Destroy(elsaTalk.gameObject);
						Destroy(lilyTalk.gameObject);
						bg.transform.Find("GameLayer").gameObject.SetActive(true);
					});
					return;
				}
				// The captured index is increased, then the next line starts as a new coroutine.
				index++;
				StartCoroutine(ShowTalkText(index));
			};
		}

		public void Init()
		{
			bg.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv1.png",
				ResManager.AssetPath.StreamingAssets).sprite;
		}

		public void SceneMove(CollisionTriggerTool tool)
		{
			// Tweens anchors and pivot to the right-middle over 0.5 s, moving the background
			// sideways.
			bg.rectTransform.DOAnchorMax(new Vector2(1, 0.5f), 0.5f);
			bg.rectTransform.DOAnchorMin(new Vector2(1, 0.5f), 0.5f);
			bg.rectTransform.DOPivot(new Vector2(1, 0.5f), 0.5f).
				OnComplete(() =>
				{
					// Indicators come back only if no pillow or blanket hover has happened since
					// the last SceneMoveBack.
					if (tool != null && !m_toolHover)
					{
						tool.IsShowToolTips = true;
						tool.showIndicators();
					}
				});
		}

		public void SceneMoveBack(CollisionTriggerTool tool)
		{
			m_toolHover = false;
			if (tool != null && tool.IsShowToolTips)
			{
                tool.IsShowToolTips = false;
                tool.removeIndicators();
            }
			// Killing the tweens also drops SceneMove's pending OnComplete, so indicators cannot
			// reappear after the move back.
			bg.rectTransform.DOKill();
			bg.rectTransform.DOAnchorMax(new Vector2(0.5f, 0.5f), 0.5f);
			bg.rectTransform.DOAnchorMin(new Vector2(0.5f, 0.5f), 0.5f);
			bg.rectTransform.DOPivot(new Vector2(0.5f, 0.5f), 0.5f);
		}

		public void OnPillowToolHover(CollisionTriggerTool tool)
		{
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level1/pillowNice");
			m_toolHover = true;
			tool.drager.OnEndDrag(null);
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
				FileUtil.pathPrex + "TidyRoom/quilt.png", quilt, () =>
				{
					quilt.gameObject.SetActive(true);
				});
			// The tool finishes right away, without waiting for the sprite load callback.
			tool.FinishTool();
		}

		public void OnBlanketToolHover(CollisionTriggerTool tool)
		{
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level1/blanket");
			m_toolHover = true;
			tool.drager.OnEndDrag(null);
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
				FileUtil.pathPrex + "TidyRoom/blanket.png", blanket, () =>
				{
					blanket.gameObject.SetActive(true);
				});
			tool.FinishTool();
		}

		public void OnCurtainToolHover(CollisionTriggerTool tool)
		{
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level1/bedCurtain");
			// The curtain tool is not finished here; FinishTool does that later through
			// finishToolAction while the curtain bar is showing. Curtain variant 1 is shown first.
			tool.drager.OnEndDrag(null);
			tool.removeIndicators();
			ShowSecondBar(curtainIconsBar);
			ChangeCurtain(1);
		}

		public void ChangeCurtain(int i)
		{
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
			curtainParticle.Play();
			// i picks the file; for example, 2 loads "bed_curtain2.png".
			SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets,
				FileUtil.pathPrex + "TidyRoom/bed_curtain"+ i + ".png", curtain, () =>
				{
					// The curtain object is switched on only the first time; later calls only swap
					// its sprite.
					if (!curtain.gameObject.activeSelf)
					{
						curtain.gameObject.SetActive(true);
					}
				});
		}

		public void OnCupToolHover(CollisionTriggerTool tool)
		{
			tool.drager.OnEndDrag(null);
			cup.gameObject.SetActive(true);
			tool.removeIndicators();
			// Removes the drop target so it cannot be hit again, and keeps the tool so the third
			// click can finish it.
			Destroy(tool.currentCollider.gameObject);
			m_cupTool = tool;
			EventTriggerListener.Get(cup.gameObject).OnClick += OnClickCup;
			hand.position = new Vector3(cup.position.x + 0.1f, cup.position.y, 0);
			hand.gameObject.SetActive(true);
			// The hint hand pulses through 4 yoyo loops of 0.8 s each, then hides.
			hand.DOScale(0.5f, 0.8f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
			{
				hand.gameObject.SetActive(false);
			});
		}

		private void OnClickCup(GameObject go, PointerEventData eventData)
		{
			// The first click cancels the hint tween and hides the hand.
			if (m_clickCupTime == 0)
			{
				hand.DOKill();
				hand.gameObject.SetActive(false);
			}
			m_clickCupTime++;
			// Each click takes a third off the fill: 1 to 0.667, then 0.333, then about 0.
			cup.Find("Liquid").GetComponent<Image>().fillAmount -= 0.33333333f;
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Effect/gulp");
			if (m_clickCupTime == 3)
			{
				// After a 0.5 s delay the cup shrinks to nothing over 1 s, and the stored tool
				// finishes.
				cup.DOScale(0, 1).SetDelay(0.5f);
				m_cupTool.FinishTool();
			}
		}

		public void OnCandleToolHover(CollisionTriggerTool tool)
		{
			tool.removeIndicators(); 
			tool.drager.OnEndDrag(null);
			BasePopUp.Show<CandlePopup>(FileUtil.pathPrex + "Popup/CandlePopup", tool.transform);
		}
	}
}
