// Starts the game the way the player does. With no arguments, from the first scene: the bridge
// comes up and runs for a while, printing what it shows. With a level, a new game of that level
// from the campaign, through GameType.SetupNewGame, played until it is won or lost, printing each
// wave and the result. With "equipment", NGUI's equipment example scripts in a scene of their own.
// Usage: dotnet run --project example [level [mode] [duration] [difficulty] | equipment]
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-example");
        Directory.CreateDirectory(Host.PersistentDataPath);

        if (args.Length == 0)
        {
            Boot();
            Bridge(60f, Console.WriteLine);
            if (Host.HasQuit) Console.WriteLine("The game has quit.");
            foreach (string error in Host.Errors) Console.WriteLine(error);
            return 0;
        }

        if (args[0] == "equipment")
        {
            Equipment(Console.WriteLine);
            foreach (string error in Host.Errors) Console.WriteLine(error);
            return 0;
        }

        string level = args[0];
        GameType.MODE mode = GameType.ModeValue(args.Length > 1 ? args[1] : "collect_resources");
        GameType.DURATION duration = GameType.DurationValue(args.Length > 2 ? args[2] : "campaign");
        GameType.DIFFICULTY difficulty = GameType.DifficultyValue(args.Length > 3 ? args[3] : "easy");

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
    /// The host loads the scene that the game asks for: the bridge, or a level of the campaign.
    /// </summary>
    static void LoadScene(string scene)
    {
        if (scene == "mainmenu") MenuScene.Build(); else LevelScene.Build(scene);
    }

    /// <summary>
    /// The player starts the game: the first scene, whose load of "mainmenu" takes effect at the
    /// end of the first frame.
    /// </summary>
    public static void Boot()
    {
        Host.SceneLoader = LoadScene;
        MenuScene.Boot();
        Host.Step(0.02f);
    }

    /// <summary>
    /// Runs the bridge for the given seconds, or until the game quits, reporting the balance and
    /// each toast, hint, dialog and capsule as it shows.
    /// </summary>
    public static void Bridge(float seconds, Action<string> report)
    {
        HashSet<Object> seen = new HashSet<Object>();
        int balance = -1;
        for (float t = 0; t < seconds; t += 0.1f)
        {
            Host.Step(0.1f);
            if (Host.HasQuit) return;
            if (PlayerProfile.Profile.VirtualCurrencyBalance != balance)
                report("Balance: " + (balance = PlayerProfile.Profile.VirtualCurrencyBalance) + " credits");
            foreach (ToastRadialMenu toast in Object.FindObjectsOfType(typeof(ToastRadialMenu)))
                if (!string.IsNullOrEmpty(toast.toastText.text) && seen.Add(toast)) report("Toast: " + toast.toastText.text);
            foreach (MainMenuHintWidget hint in Object.FindObjectsOfType(typeof(MainMenuHintWidget)))
                if (!string.IsNullOrEmpty(hint.textLabel.text) && seen.Add(hint)) report("Hint: " + hint.textLabel.text);
            foreach (Transform dialog in MainMenuHud.Instance.anchorDialog)
                if (seen.Add(dialog)) report("Dialog: " + dialog.name.Replace("(Clone)", ""));
            foreach (DockingCapsule capsule in Object.FindObjectsOfType(typeof(DockingCapsule)))
                if (seen.Add(capsule)) report("Capsule: " + capsule.name.Replace("(Clone)", "") + " carrying " + (capsule.capsuleCargo ?? capsule.GetComponent<FloatingCapsule>().capsuleCargo));
            foreach (Capsule capsule in Object.FindObjectsOfType(typeof(Capsule)))
                if (seen.Add(capsule)) report("Capsule: " + capsule.name.Replace("(Clone)", "") + " carrying " + capsule.capsuleCargo);
        }
    }

    /// <summary>
    /// Builds the equipment scene, lets the hero equip its items on start and clicks the random-item
    /// button twice, reporting each time what each slot shows and what each attachment point holds.
    /// </summary>
    public static void Equipment(Action<string> report)
    {
        EquipmentScene.Build();
        for (int click = 0; click <= 2; click++)
        {
            if (click > 0) UICamera.Click(GameObject.Find("RandomItem"));
            Host.Step(0.1f);
            report(click == 0 ? "Equipped:" : "Random item " + click + ":");
            foreach (UIItemSlot slot in Object.FindObjectsOfType(typeof(UIItemSlot)))
                report("  " + slot.name + " shows " + slot.label.text);
            foreach (InvAttachmentPoint point in Object.FindObjectsOfType(typeof(InvAttachmentPoint)))
                report("  " + point.name + " holds " + (point.transform.childCount > 0 ? point.transform.GetChild(0).name : "nothing"));
        }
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
        for (float t = 0; t < seconds && GameType.Instance.GameResults == null; t += 0.05f)
        {
            Host.Step(0.05f);
            InGameUpsell upsell = (InGameUpsell)Object.FindObjectOfType(typeof(InGameUpsell));
            if (upsell != null && upsell.cancelButton.collider.enabled && UICamera.Click(upsell.cancelButton.gameObject))
                report("Declined the offer: " + upsell.titleLabel.text);
        }
        return GameType.Instance.GameResults;
    }

    /// <summary>
    /// What the player's choice on the map does: a new game of the level's game type for the mode
    /// and duration, whose scene the host then builds.
    /// </summary>
    public static void Start(string level, GameType.MODE mode, GameType.DURATION duration, GameType.DIFFICULTY difficulty)
    {
        Host.SceneLoader = LoadScene;
        MenuScene.StoreHandler();
        GameType gameType = GameType.Instance;
        Host.Step(0.02f);

        LevelDescription description = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(level);
        if (description == null) throw new ArgumentException(string.Format("The campaign has no level {0}", level));
        if (!string.IsNullOrEmpty(description.levelUnlockKey) && !PlayerProfile.Profile.IsUpgradeUnlocked(description.levelUnlockKey, 1))
            throw new ArgumentException(string.Format("{0} is locked: win the level before it, or unlock it for credits on the map", level));
        GameTypeDefinition definition = description.gameTypes.gameTypeDefinitions.Find(d => d.mode == mode && d.duration == duration);
        if (definition == null) throw new ArgumentException(string.Format("{0} has no {1} {2} game", level, duration, mode));
        GameType.SetupNewGame(level, definition, difficulty, null);
        Host.Step(0.02f);
    }
}
