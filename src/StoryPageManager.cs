/*
 * Plays the opening story as five narrated captions, each with its voice clip and an optional
 * animation, and loads the map after the last one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace QUAROBEX
{
	public class StoryPageManager : GamePageManager
	{
		public Image story1;
		public TalkUIController talkUI;

		public Transform lily;
		public Transform elsa;
		string[] m_voicesText = {
			"Long, long ago, there was an icy castle that sat on the northern mountain.",
			"There was a princess that lived there named Elsa, who has magical powers, and always helps her people.",
			"But, she is not allowed to go outside, and is under the protection of the King and Queen.",
			"Elsa has a best friend named Lily, who is a lovely fairy. Lily has travelled to many cities, and tells Elsa all types of interesting stories.",
			"So, Lily always stands near Elsa’s window and reads books to her."
		};
		/// <summary>
		/// Waits per line, parallel to m_voicesText; both need an entry for each index from 0 to 4.
		/// </summary>
		float[] m_soundsLength = { 6.23f, 7.52f, 5.6f, 10.46f, 5.8f };
		protected override void Init ()
		{
			story1.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex+"Story/StartStory/story.png", ResManager.AssetPath.StreamingAssets).sprite;
		}

		protected override void OnLoadingRemoved ()
		{
		    StartCoroutine (ShowTalkText(0));
		}

		public IEnumerator ShowTalkText(int index) {
			talkUI.gameObject.SetActive (true);
			talkUI.ShowDialog (string.Empty, m_voicesText[index], string.Empty);
			switch (index) {
			case 0:
				story1.transform.DOScale (Vector2.one * 0.5f, 6);
				break;
			case 1:
				elsa.DOLocalMoveX (-169, 1);
				break;
			case 3:
				lily.DOLocalMoveX (169, 1);
				break;
			}
			// Index 0 plays story1 and index 4 plays story5.
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex+"Voice/StartStory/story"+(index+1),1f,0.5f);
			// For index 0 the wait is 6.23 + 0.5 = 6.73s before the next button appears.
			yield return new WaitForSeconds (m_soundsLength [index] + 0.5f);
			talkUI.ShowNextBtn ();
			// Assigned rather than added, so each line replaces the previous handler; index 4 is
			// the last line and leads to the map.
			talkUI.onNext = delegate {
				talkUI.Hide ();
				if (index == 4) {
					Loading.Create ("MapScene", 1);
				} else {
					index++;
					StartCoroutine (ShowTalkText (index));
				}
			};
		}

		
	}
}
