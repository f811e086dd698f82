// Starts the game the way the player does: a new game of a level from the campaign, through
// GameType.SetupNewGame, then runs frames until the level is won or lost, printing each wave and
// the result. Usage: dotnet run --project example [level] [mode] [duration] [difficulty]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string level = args.Length > 0 ? args[0] : "level01";
        GameType.MODE mode = GameType.ModeValue(args.Length > 1 ? args[1] : "collect_resources");
        GameType.DURATION duration = GameType.DurationValue(args.Length > 2 ? args[2] : "campaign");
        GameType.DIFFICULTY difficulty = GameType.DifficultyValue(args.Length > 3 ? args[3] : "easy");

        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "tower-raiders-example");
        Directory.CreateDirectory(Host.PersistentDataPath);

        GameType.Results results;
        try
        {
            results = Play(level, mode, duration, difficulty, 600f, Console.WriteLine);
        }
        catch (ArgumentException e)
        {
            Console.WriteLine(e.Message);
            return 2;
        }
        if (results == null)
        {
            Console.WriteLine("The level did not end.");
            foreach (string line in Host.Log) Console.WriteLine(line);
            return 1;
        }
        Console.WriteLine("{0}: {1} stars, {2} credits (balance {3}), final wave {4}",
            results.win ? "Victory" : "Defeat", results.starsAwardedTimesTwo / 2f, results.creditsAwarded,
            PlayerProfile.Profile.VirtualCurrencyBalance, results.finalWave);
        foreach (string error in Host.Errors) Console.WriteLine(error);
        return 0;
    }

    /// <summary>
    /// Sets up a new game of the level and plays it for at most the given seconds of game time.
    /// Returns GameType's results, or null when the level has not ended by then.
    /// </summary>
    public static GameType.Results Play(string level, GameType.MODE mode, GameType.DURATION duration, GameType.DIFFICULTY difficulty, float seconds, Action<string> report)
    {
        Start(level, mode, duration, difficulty);
        GameState.Instance.WaveStarted += wave => report("Wave " + wave + " started at " + Time.time.ToString("F1") + "s");
        GameState.Instance.WaveEnded += wave => report("Wave " + wave + " ended at " + Time.time.ToString("F1") + "s");
        GameState.Instance.RaiderCreatedNotification += raider => report(raider.name + " comes in at " + raider.transform.position);
        for (float t = 0; t < seconds && GameType.Instance.GameResults == null; t += 0.05f) Host.Step(0.05f);
        return GameType.Instance.GameResults;
    }

    /// <summary>
    /// What the player's choice on the map does: a new game of the level's game type for the mode
    /// and duration, whose scene the host then builds.
    /// </summary>
    public static void Start(string level, GameType.MODE mode, GameType.DURATION duration, GameType.DIFFICULTY difficulty)
    {
        Host.SceneLoader = scene => { if (scene != "mainmenu") LevelScene.Build(level); };
        GameType gameType = GameType.Instance;
        Host.Step(0.02f);

        LevelDescription description = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(level);
        GameTypeDefinition definition = description.gameTypes.gameTypeDefinitions.Find(d => d.mode == mode && d.duration == duration);
        if (definition == null) throw new ArgumentException(string.Format("{0} has no {1} {2} game", level, duration, mode));
        GameType.SetupNewGame(level, definition, difficulty, null);
        Host.Step(0.02f);
    }
}
