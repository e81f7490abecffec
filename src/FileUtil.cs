namespace QUAROBEX
{
	/// <summary>
	/// Prefix of every Resources, StreamingAssets and audio path. Empty in this build, so each path
	/// is relative to Resources / StreamingAssets.
	/// </summary>
	public static class FileUtil
	{
		public static string pathPrex = "";
	}
}
