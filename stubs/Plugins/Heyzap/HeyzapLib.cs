// Plain stand-in for the Heyzap leaderboard library (a service that can't be reached here): it keeps
// the submitted scores, the leaderboards shown and the check-ins in memory.
// Own code, written from the game's calls.
using System.Collections.Generic;

public static class HeyzapLib
{
	static bool loaded;
	public static readonly List<string[]> scores = new List<string[]>();
	public static readonly List<string> leaderboardsShown = new List<string>();
	public static readonly List<string> checkins = new List<string>();

	public static void load() { loaded = true; }

	public static bool isSupported() { return loaded; }

	public static void submitScore(string score, string displayScore, string leaderboardId) { scores.Add(new[] { leaderboardId, score, displayScore }); }

	public static void showLeaderboards() { leaderboardsShown.Add(""); }

	public static void showLeaderboards(string leaderboardId) { leaderboardsShown.Add(leaderboardId); }

	public static void checkin(string message) { checkins.Add(message); }
}
