using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QUAROBEX
{
	/// <summary>
	/// Scene loading: it waits the given delay, loads the scene and removes itself a moment later.
	/// It lives across the scene change (DontDestroyOnLoad).
	/// </summary>
	public class Loading : MonoBehaviour
	{
		/// <summary>
		/// Raised once the loading is over, a moment after the new scene was loaded.
		/// </summary>
		public static event Action OnRemoved;

		static Loading m_current;

		public static bool IsShowing
		{
			get { return m_current != null; }
		}

		/// <summary>
		/// Loads sceneName after delay seconds. While one load is under way, another request is
		/// ignored.
		/// </summary>
		public static void Create(string sceneName, float delay = 0)
		{
			if (IsShowing)
			{
				Debug.Log("Loading " + sceneName + " ignored: already loading");
				return;
			}
			GameObject go = new GameObject("Loading");
			DontDestroyOnLoad(go);
			m_current = go.AddComponent<Loading>();
			m_current.StartCoroutine(m_current.Load(sceneName, delay));
		}

		IEnumerator Load(string sceneName, float delay)
		{
			yield return new WaitForSeconds(delay);
			SceneManager.LoadScene(sceneName);
			yield return new WaitForSeconds(0.5f);
			m_current = null;
			Destroy(gameObject);
			if (OnRemoved != null)
			{
				OnRemoved();
			}
		}
	}
}
