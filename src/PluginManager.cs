using System;
using UnityEngine;
using Plugins.Ads;
using Plugins.Billing;

namespace QUAROBEX
{
	/// <summary>
	/// Bridge to the ad and billing plugins. It lives across scenes and passes the plugin's
	/// interstitial events on to the game (AdBlocker listens to them).
	/// </summary>
	public class PluginManager : MonoBehaviour
	{
		public static PluginManager Instance;

		public AdsPlugin adsPlugin = new AdsPlugin();

		public event Action<AdType> OnAdsShowHandler;
		public event Action<AdType> OnAdsWillRemoveHandler;

		/// <summary>
		/// Ads are off once the full version is bought.
		/// </summary>
		public bool IsAdRemovedByIAP
		{
			get { return BillingService.IsOwned(IapPopUp.FullVersionId); }
		}

		void Awake()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			adsPlugin.OnShown += AdShown;
			adsPlugin.OnClosed += AdClosed;
		}

		void AdShown()
		{
			if (OnAdsShowHandler != null)
			{
				OnAdsShowHandler(AdType.INTERSTITIAL);
			}
		}

		void AdClosed()
		{
			if (OnAdsWillRemoveHandler != null)
			{
				OnAdsWillRemoveHandler(AdType.INTERSTITIAL);
			}
		}

		/// <summary>
		/// Coming back to the game shows an interstitial.
		/// </summary>
		void OnApplicationPause(bool paused)
		{
			if (!paused)
			{
				AdBlocker.ShowInterstitialAds(null, true);
			}
		}

		void OnDestroy()
		{
			adsPlugin.OnShown -= AdShown;
			adsPlugin.OnClosed -= AdClosed;
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
