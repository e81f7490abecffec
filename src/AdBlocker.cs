/*
 * Covers the screen with a blocker prefab while an interstitial ad plays, then runs a caller's
 * action when the ad finishes or cannot be shown. ShowInterstitialAds instantiates the prefab,
 * whose Awake publishes the new instance and its Block image through the static fields that the
 * method then uses. Ad plugin events remove the blocker and unsubscribe their own handlers. Update
 * destroys a blocker whose show event has not arrived within five seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


namespace QUAROBEX
{
	//this script has been bound to the AdBlocker.prefab
	public class AdBlocker:MonoBehaviour
	{
        public static AdBlocker adBlocker = null;
        public static Image block;

        bool m_adsShowSuccess = false;
		float m_time = 0;
		void DestroyThis(){
			GameObject.Destroy(gameObject);
		}

		public void DestroyDelay(float t){
			// Invoke looks the method up by its name string, so renaming DestroyThis breaks this
			// delay.
			Invoke("DestroyThis",t);
		}


		void Awake(){
			adBlocker = this;
			DontDestroyOnLoad (gameObject);
			// Assigned in each instance's Awake, so the statics point at the most recently created
			// blocker.
			block = transform.Find ("Block").GetComponent<Image>();
		}

		/// <summary>
		/// Shows the interstitial ads.
		/// </summary>
		/// <param name="afterAds">Some function you want to invoke when ads ends</param>
		/// <param name="isResume">If set to <c>true</c> is ads show when game resume.</param>
		public static bool ShowInterstitialAds (Action afterAds,bool isResume = false)
		{
            Debug.Log("AdsSuccess enter");
			GameObject blocker = Resources.Load<GameObject> (FileUtil.pathPrex+"AdBlocker");
			GameObject go = GameObject.Instantiate (blocker);
			if (isResume) {
				block.color = Color.black;
			}
			bool adsShowSuccess = false;
            Debug.Log("IsAdRemovedByIAP" + PluginManager.Instance.IsAdRemovedByIAP);

            if (!PluginManager.Instance.IsAdRemovedByIAP){
			    	// Only when the plugin reports that the ad started is the blocker kept and the
			    	// plugin events awaited; otherwise the blocker is destroyed and afterAds runs
			    	// at once.
			    	adsShowSuccess = PluginManager.Instance.adsPlugin.ShowAd (2722);
				Debug.Log("AdsSuccess" + adsShowSuccess);
				if (adsShowSuccess) {
					block.color = Color.black;
					adBlocker.m_adsShowSuccess = true;
					Debug.Log ("ShowAdblocker");
					// Declared as null first so the delegate can refer to itself and unsubscribe
					// after the first interstitial removal.
					Action<AdType> callback = null;
                    callback = delegate (AdType adType)
                    {
                        Debug.Log("AdsBlockerOnAdsWillRemoveHandler");
                        if(adType == AdType.INTERSTITIAL)
						{
							if (go) {
                                Debug.Log("RemoveBlocker");
                                GameObject.Destroy(go,0.1f);
							}
							if (afterAds != null) {
								afterAds (); 
							}
							PluginManager.Instance.OnAdsWillRemoveHandler -= callback;
						}
					};
					PluginManager.Instance.OnAdsWillRemoveHandler += callback;

                    Action<AdType> adsShow = null;
					// Once the show event arrives, this call's blocker stops its 5-second timeout in
					// Update. Its own reference is kept, since the timeout clears adBlocker.
					AdBlocker shownBlocker = adBlocker;
					adsShow = delegate (AdType adType) {
						if (adType == AdType.INTERSTITIAL) {
							shownBlocker.m_adsShowSuccess = false;
							PluginManager.Instance.OnAdsShowHandler -= adsShow;
						}
					};
					PluginManager.Instance.OnAdsShowHandler += adsShow;
				} else {
					if (go) {
                        Debug.Log("RemoveBlocker--AdsShowFailed");
                        GameObject.Destroy (go);
					}
					if (afterAds != null) {
						afterAds (); 
					}
				}
			} else {
				if (go) {
					GameObject.Destroy (go);
				}
				if (afterAds != null) {
					afterAds (); 
				}
			}
			// True only when the ad plugin reported a successful show; players whose ads were
			// removed by purchase also get false.
			return adsShowSuccess;
		}
		void Update(){
			if (m_adsShowSuccess) {
				m_time += Time.deltaTime;
				if (m_time >= 5) {
					Debug.Log("RemoveBlocker--overtime");
					adBlocker = null;
					GameObject.Destroy (gameObject);
				}
			}
		}
		
	}
}
