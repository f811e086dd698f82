// Stand-ins for the game's other Android Java classes (the Java side can't run here), reached by
// AndroidJavaClass by name: Flurry records analytics events in memory, the downloader interface
// answers that no expansion download is required, and the plug-in activity answers the Wi-Fi check
// (the machine has no Wi-Fi, so it says not connected). Own code, written from the game's calls.
using System.Collections.Generic;

namespace AndroidJava
{
	public static class Flurry
	{
		public static readonly List<string[]> events = new List<string[]>();

		public static void LogEvent(params string[] nameAndParameters) { events.Add(nameAndParameters); }
	}

	public static class TR3DownloaderUnityInterface
	{
		public static bool CheckDownloadRequired() { return false; }

		public static string GetMainExpansionFileName() { return null; }
	}

	public static class TR3PluginActivity
	{
		public static bool CheckWifiConnected() { return false; }
	}
}
