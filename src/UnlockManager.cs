using UnityEngine;

namespace QUAROBEX
{
	/// <summary>
	/// Level progress kept in PlayerPrefs: the unlocked map level, the current level, how often
	/// each level was completed and whether the player rated the game.
	/// </summary>
	public class UnlockManager : MonoBehaviour
	{
		const string UnlockMapLevelKey = "UnlockMapLevel";
		const string CurrentLvKey = "CurrentLv";
		const string LvCompleteCountKey = "LvCompleteCount";
		const string RateusedKey = "Rateused";

		static UnlockManager m_instance;

		int m_currentLv;

		/// <summary>
		/// Created on first use; it restores the current level saved by SaveCurrentlv (1 at first).
		/// </summary>
		public static UnlockManager instance
		{
			get
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("UnlockManager");
					DontDestroyOnLoad(go);
					m_instance = go.AddComponent<UnlockManager>();
					m_instance.m_currentLv = PlayerPrefs.GetInt(CurrentLvKey, 1);
				}
				return m_instance;
			}
		}

		/// <summary>
		/// The level being played (1..7). Set by each level manager; saved by SaveCurrentlv.
		/// </summary>
		public static int currentLv
		{
			get { return instance.m_currentLv; }
			set { instance.m_currentLv = value; }
		}

		public int GetUnlockMapLevel()
		{
			return PlayerPrefs.GetInt(UnlockMapLevelKey, 1);
		}

		public void SetUnlockMapLevel(int level)
		{
			PlayerPrefs.SetInt(UnlockMapLevelKey, level);
			PlayerPrefs.Save();
		}

		public void SaveCurrentlv()
		{
			PlayerPrefs.SetInt(CurrentLvKey, m_currentLv);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Counts one more completion of the current level.
		/// </summary>
		public void SaveLvCompleteCount()
		{
			string key = LvCompleteCountKey + m_currentLv;
			PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
			PlayerPrefs.Save();
		}

		public bool GetRateused()
		{
			return PlayerPrefs.GetInt(RateusedKey, 0) == 1;
		}

		public void SetRateused()
		{
			PlayerPrefs.SetInt(RateusedKey, 1);
			PlayerPrefs.Save();
		}
	}
}
