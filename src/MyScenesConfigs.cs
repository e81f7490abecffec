namespace QUAROBEX
{
	/// <summary>
	/// Scene names of the seven levels, in level order: LevelScenes[level - 1].
	/// </summary>
	public static class MyScenesConfigs
	{
		public static readonly string[] LevelScenes = {
			"TidyRoomScene",
			"PackageScene",
			"ReindeerScene",
			"TreatmentScene",
			"DressupScene",
			"MakeupScene",
			"DessertScene"
		};
	}
}
