/*
 * Holds the settings for each game type as serializable data: the duration and mode with their
 * display text, victory count, starting resources, directives, difficulty factors, per-platform
 * leaderboard ids and recruit roster size. The entries are collected in a ScriptableObject list
 * asset.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameTypeDefinition
{
        public GameType.DURATION duration;
        public GameType.MODE mode;
        public string durationTitle;
        public string durationDesc;
        public string modeTitle;
        public string modeDesc;
        public int victoryCount;
        public float initialResourceCount;
        public string[] gameDirective;
        public float[] baseDifficultyFactors;
        public string androidGoldLeaderboardID;
        public string androidFreeLeaderboardID;
        public string iosGoldLeaderboardID;
        public string iosFreeLeaderboardID;
		public int recruitRosterSize = 10;
}


public class GameTypeDefinitionList : ScriptableObject
{
        public List<GameTypeDefinition> gameTypeDefinitions;
}
