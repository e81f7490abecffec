using System;
using System.Collections;
using UnityEngine;
using Plugins.Billing;

namespace QUAROBEX
{
	/// <summary>
	/// Base of the nine scene managers. On Start it sets the scene up (Init), unlocks the paid
	/// contents when the full version is owned, and calls OnLoadingRemoved once the loading screen
	/// is gone (at once when there is none).
	/// </summary>
	public abstract class GamePageManager : BasePageManager
	{
		private void Start()
		{
			if (PluginManager.Instance == null)
			{
				new GameObject("PluginManager").AddComponent<PluginManager>();
			}
			Messenger.AddListener("event_unlock_level", OnUnlockContents);
			Init();
			if (BillingService.IsOwned(IapPopUp.FullVersionId))
			{
				OnUnlockContents();
			}
			if (Loading.IsShowing)
			{
				Loading.OnRemoved += LoadingRemoved;
			}
			else
			{
				OnLoadingRemoved();
			}
		}

		void LoadingRemoved()
		{
			Loading.OnRemoved -= LoadingRemoved;
			if (this != null)
			{
				OnLoadingRemoved();
			}
		}

		protected abstract void Init();

		protected abstract void OnLoadingRemoved();

		/// <summary>
		/// Unlocks the scene's paid contents. Runs on Start when the full version is owned and on
		/// "event_unlock_level" after a purchase.
		/// </summary>
		protected virtual void OnUnlockContents()
		{
		}

		/// <summary>
		/// The level intro: input is blocked for a short moment, then onDone runs.
		/// </summary>
		protected void ShowSceneLock(string sceneName, Action onDone)
		{
			StartCoroutine(SceneLock(sceneName, onDone));
		}

		IEnumerator SceneLock(string sceneName, Action onDone)
		{
			BlockLayer.Show("BlockLayer2");
			yield return new WaitForSeconds(1f);
			BlockLayer.Remove();
			if (onDone != null)
			{
				onDone();
			}
		}

		protected virtual void OnDestroy()
		{
			Loading.OnRemoved -= LoadingRemoved;
			Messenger.RemoveListener("event_unlock_level", OnUnlockContents);
		}
	}
}
