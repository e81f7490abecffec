namespace QUAROBEX
{
	public static class SoundConfigs
	{
		/// <summary>
		/// Plays the sound with the given chance (0..1), so praise voices do not come every time.
		/// </summary>
		public static void RoundPlaySound(float chance, string path)
		{
			if (UnityEngine.Random.value < chance)
			{
				AudioManager.Instance.PlaySoundEffect(path);
			}
		}
	}
}
