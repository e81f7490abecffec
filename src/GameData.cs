using UnityEngine;

namespace QUAROBEX
{
	/// <summary>
	/// The player's choices that later levels rebuild. It lives for the run (DontDestroyOnLoad) and
	/// is not saved. Belt and hat start at 1; the other indexes at 0, which means nothing chosen.
	/// </summary>
	public class GameData : MonoBehaviour
	{
		static GameData m_instance;

		public static GameData Instance
		{
			get
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("GameData");
					DontDestroyOnLoad(go);
					m_instance = go.AddComponent<GameData>();
				}
				return m_instance;
			}
		}

		public int beltIndex = 1;
		public int hatIndex = 1;
		public bool bagScreenShot;

		public int earingsIndex;
		public int hairIndex;
		public int fringeIndex;
		public int dressIndex;
		public int shoesIndex;

		public int eyeballIndex;
		public int eyelashIndex;
		public int eyeshadowIndex;
		public int eyelinerIndex;
		public int lipstickIndex;
	}
}
