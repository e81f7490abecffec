/*
 * Shows a modal yes/no pop-up under the scene's root Canvas and reports the choice through a
 * callback once its closing animation ends. CreateAlert builds it from a Resources prefab, and
 * Show fills in the text and animates it in. The button handlers record the answer and run Close,
 * which calls back and then destroys the object.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

namespace QUAROBEX
{
    public class ConfirmPopUpController : MonoBehaviour
    {
    	public static ConfirmPopUpController instance;

		public static ConfirmPopUpController CreateAlert ()
		{
			RectTransform rt = Resources.Load<RectTransform> (FileUtil.pathPrex + "ConfirmPopUp");
			if (rt) {
				RectTransform panel = GameObject.Instantiate (rt);
				panel.SetParent (GameObject.Find ("/Canvas").transform);
				panel.localScale = Vector3.one;
				panel.localPosition = Vector3.zero;
				return panel.GetComponent<ConfirmPopUpController> ();
			}
			return null;
		}

		public Image mask;
		public RectTransform container;
		public Text txtInfo;



		bool m_result;


		public event System.Action<bool> OnCallBack;

		void Awake ()
		{
			instance = this;
			Color c = mask.color;
			c.a = 0;
			mask.color = c;
			container.localScale = Vector3.zero;
		}

		public void Show (string info, System.Action<bool> callBack)
		{
			// A null or empty string keeps the text already in the prefab.
			if (!string.IsNullOrEmpty (info)) {
				txtInfo.text = info;
			}

            Messenger.DispatchEvent("event_popup");

			container.localScale = Vector3.zero;
			OnCallBack += callBack;

			mask.DOFade (0.5f, 0.25f);
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex+ "UI/pop_up_open",1f,0.5f);
			container.DOScale (Vector3.one, 0.7f).SetEase (Ease.OutQuart).SetDelay (0.5f);

		}





		public void OnClickYES ()
		{
			// Close sets enabled to false, so any click after the first is ignored.
			if (enabled) {
				m_result = true;
				Close ();
			}
			
		}

        
        public void OnClickNO () {
			if (enabled) {
				m_result = false;
				Close ();
			}
		}

		void Close ()
		{
			enabled = false;
			foreach (Button b in GetComponentsInChildren<Button>()) {
				b.enabled = false;
			}
			AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex+ "UI/pop_up_close",1f,0.5f);
			container.DOScale (0, 0.7f).SetEase (Ease.InQuart).SetDelay (0.5f);
			// With a delay of 1s and a 0.3s fade, the callback fires about 1.3s after the click,
			// once the 0.5s + 0.7s container shrink has finished.
			mask.DOFade (0f, 0.3f).SetDelay (1).OnComplete (delegate {
				if (OnCallBack != null) {
					OnCallBack (m_result);
				}
				OnCallBack = null;
				Destroy (gameObject);
			});
		}

		void OnDestroy ()
		{
			instance = null;
		}
    }
}
