public static class Settings
{
	public static class Audio
	{
		public static bool sfxEnabled = true;
	}

	public static class Debug
	{
		public static string bundleID = "com.example.bagging";
	}

	// Where JsonNetFile loads from; by default the files shipped in Resources/.
	public static string dataURL = "file://" + UnityEngine.Application.dataPath + "/Resources";
}
