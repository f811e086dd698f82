using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Player;

public class BridgeTests
{
    /// <summary>
    /// Bridge dialogs are placed under this anchor, so the tests read its children to see which
    /// dialogs are open.
    /// </summary>
    static Transform Dialogs { get { return MainMenuHud.Instance.anchorDialog; } }

    /// <summary>The player's way back to the bridge after a game: the summary's map button.</summary>
    static int WinALevelAndReturn()
    {
        Program.Play("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY, 120f, HoldCiviliansHome);
        // One short frame lets the summary appear; the balance is read before the map button is
        // clicked, so credits granted on the way back show up as the difference.
        Host.Step(0.05f);
        int balance = PlayerProfile.Profile.VirtualCurrencyBalance;
        UICamera.Click(Find<EndGameSummary>().mapButton.gameObject);
        // Five frames of 0.1 s let the return to the bridge finish before the caller looks for
        // capsules.
        Host.Run(0.5f, 0.1f);
        return balance;
    }

    static List<string> Hints(float seconds)
    {
        List<string> shown = new List<string>();
        // Keeps each output line that starts with "Hint: ", minus that six-character prefix, so
        // "Hint: Play" is kept as "Play".
        Program.Bridge(seconds, line => { if (line.StartsWith("Hint: ")) shown.Add(line.Substring(6)); });
        return shown;
    }

    [Fact]
    public void TheFirstSceneBringsUpTheBridge()
    {
        Fresh.Device();

        Program.Boot();
        Host.Step(0.1f);

        // One frame after boot the mainmenu scene is loaded, with both the orbiter and the
        // expansion download manager in it.
        Assert.Equal("mainmenu", Application.loadedLevelName);
        Assert.NotNull(Find<Orbiter>());
        Assert.NotNull(Find<ExpansionDownloadManager>());
        // A Flurry event is an array whose first item is its name; this check must have been
        // logged with "false" as its third item.
        Assert.Contains(AndroidJava.Flurry.events, e => e[0] == "Plugins.CheckDownloadRequired" && e[2] == "false");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OnTheBridgeTheOrbiterTurnsScreensTransitionAndEscapeLeavesThem()
    {
        Fresh.Device();
        Program.Boot();
        Host.Run(1f, 0.1f);
        Orbiter orbiter = Find<Orbiter>();
        // Both the orbiter's own rotation and its orbit's rotation are recorded, because the yaw
        // button must turn each of them.
        Quaternion pose = orbiter.transform.rotation;
        Quaternion orbit = orbiter.orbit.rotation;

        GameObject yaw = GameObject.Find("button_yawPos");
        yaw.SendMessage("OnPress", true);
        Host.Run(1f, 0.1f);
        yaw.SendMessage("OnPress", false);
        Host.Run(1f, 0.1f);
        Assert.NotEqual(pose, orbiter.transform.rotation);
        Assert.NotEqual(orbit, orbiter.orbit.rotation);

        MainMenuPanel store = GameObject.Find("screen_store/Panel").GetComponent<MainMenuPanel>();
        // Back is refused while the store is unfocused. Opening the store gives it focus, plays
        // the StoreButton camera animation and turns off its button's collider until Back restores
        // it.
        Assert.False(UICamera.Click(GameObject.Find("screen_store/Panel/Back")));
        Assert.True(UICamera.Click(GameObject.Find("button_store")));
        Host.Run(0.5f, 0.1f);
        Assert.True(store.hasFocus);
        Assert.True(store.cameraAnimTarget.IsPlaying("StoreButton"));
        Assert.False(GameObject.Find("button_store").collider.enabled);
        Assert.True(UICamera.Click(GameObject.Find("screen_store/Panel/Back")));
        Assert.False(store.hasFocus);
        Assert.True(GameObject.Find("button_store").collider.enabled);

        // The first dialog after boot is the version prompt; it is kept here so it can be closed
        // later.
        GameObject prompt = Dialogs.GetChild(0).gameObject;
        Assert.Equal("VersionPrompt(Clone)", prompt.name);
        MainMenuPanel map = GameObject.Find("screen_map/Screen_Map").GetComponent<MainMenuPanel>();
        UICamera.Click(GameObject.Find("button_play"));
        Host.Run(0.5f, 0.1f);
        Assert.True(map.hasFocus);
        // The first Escape takes focus from the map; the second leaves the prompt open, so one
        // dialog remains.
        Escape();
        Assert.False(map.hasFocus);
        Escape();
        Assert.Equal(1, Dialogs.childCount);
        // Ticking DontShowAgain before Cancel is what must set IgnoreVersionPrompt in the options.
        UICamera.Click(prompt.transform.Find("DontShowAgain").gameObject);
        UICamera.Click(prompt.transform.Find("Cancel").gameObject);
        Host.Step(0.1f);
        Assert.True(PlayerOptions.Options.IgnoreVersionPrompt);

        // With the prompt gone, Escape opens the exit confirmation, and its cancel button leaves
        // no dialog behind.
        Escape();
        MainMenuExitApp exit = Find<MainMenuExitApp>();
        Assert.NotNull(exit);
        UICamera.Click(exit.cancelButton.gameObject);
        Host.Step(0.1f);
        Assert.Equal(0, Dialogs.childCount);

        // Reloading the bridge must restore the orbiter's rotation from the profile and, because
        // the prompt is now ignored, open no dialog.
        Quaternion kept = orbiter.transform.rotation;
        Application.LoadLevel("mainmenu");
        Host.Run(0.5f, 0.1f);
        Assert.Equal(kept, PlayerProfile.Profile.OrbiterOrientation);
        Assert.Equal(kept, Find<Orbiter>().transform.rotation);
        Assert.Equal(0, Dialogs.childCount);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ToastsShowHighestPriorityFirstAndCloseByCancelInfoOrTime()
    {
        Fresh.Device();
        Program.Boot();
        Host.Run(0.5f, 0.1f);

        // The priorities are 0, 5 and 0, each lasting 4 s: the high one must come first, then the
        // two low ones in the order they were queued.
        PlayerProfile.showToastQueued("low", "Low", "low message", 0, 4f);
        PlayerProfile.showToastQueued("high", "High", "high message", 5, 4f);
        PlayerProfile.showToastQueued("low again", "Low", "second", 0, 4f);
        List<string> shown = new List<string>();
        // Runs up to 200 frames of 0.1 s (20 s in all) until three different toasts have shown;
        // frames with no toast, or with its text still empty, are skipped.
        for (int i = 0; i < 200 && shown.Count < 3; i++)
        {
            Host.Step(0.1f);
            ToastRadialMenu toast = Find<ToastRadialMenu>();
            if (toast == null || shown.Contains(toast.toast.toastText) || toast.toastText.text == "") continue;
            shown.Add(toast.toast.toastText);
            // The first toast is closed with cancel and the second with info, which must open the
            // info panel with that toast's title and message; the third is left to close by
            // itself.
            if (shown.Count == 1) UICamera.Click(toast.cancelButton.gameObject);
            if (shown.Count == 2)
            {
                UICamera.Click(toast.infoButton.gameObject);
                Host.Step(0.1f);
                MainMenuInfo info = Find<MainMenuInfo>();
                Assert.Equal("Low", info.titleLabel.text);
                Assert.Equal("low message", info.descLabel.text);
            }
        }

        Assert.Equal(new[] { "high", "low", "low again" }, shown);
        // Six seconds outlast the third toast's 4 s, so it must have closed by then.
        Host.Run(6f, 0.1f);
        Assert.Null(Find<ToastRadialMenu>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheDailyCapsuleFloatsUpAfterAGameAndDocksWithItsCredits()
    {
        Fresh.Device();
        Program.Boot();
        Host.Run(1f, 0.1f);
        Assert.Null(Find<FloatingCapsule>());

        int balance = WinALevelAndReturn();
        FloatingCapsule capsule = Find<FloatingCapsule>();
        Assert.Equal("Daily Credits", capsule.capsuleCargo);
        Assert.NotNull(Find<RadarCapsuleItem>());
        // Clicking the capsule opens its HUD label; docking from there must add the 25 daily
        // credits and turn the floating capsule into a docking one.
        Assert.True(UICamera.Click(capsule.gameObject));
        Host.Step(0.1f);
        CapsuleHudItem label = Find<CapsuleHudItem>();
        Assert.Equal("Cargo: Daily Credits", label.labelCargo.text);
        Assert.True(UICamera.Click(label.GetComponentInChildren<CapsuleHudDockButton>().gameObject));
        Host.Step(0.1f);

        Assert.Equal(balance + 25, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Null(Find<FloatingCapsule>());
        DockingCapsule docking = Find<DockingCapsule>();
        Assert.True(docking.enabled);
        List<string> shown = new List<string>();
        Program.Bridge(120f, shown.Add);
        // Uses == rather than Assert.Null so that Object's equality decides, and that equality
        // counts a destroyed object as null; after 120 s on the bridge the docking capsule must be
        // gone and its income toast shown.
        Assert.True(docking == null);
        Assert.Contains("Toast: INCOME: 25 CREDITS!", shown);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DailyBreadComesOnceADayAfterAGameAndAutoCollectDocksIt()
    {
        Fresh.Device();
        // Auto-collect is switched on before boot, so the daily capsule docks without a click.
        PlayerProfile.Profile.AutoBread = true;
        Program.Boot();
        Host.Run(0.5f, 0.1f);
        Assert.Null(Find<DockingCapsule>());

        int balance = WinALevelAndReturn();
        Assert.Null(Find<FloatingCapsule>());
        Assert.True(Find<DockingCapsule>().enabled);
        Assert.Equal(balance + 25, PlayerProfile.Profile.VirtualCurrencyBalance);

        // A second win on the same day brings no capsule and no credits.
        balance = WinALevelAndReturn();
        Assert.Null(Find<DockingCapsule>());
        Assert.Equal(balance, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void QueuedCapsulesLaunchOneAtATimeAndGo()
    {
        Fresh.Device();
        Program.Boot();
        Host.Run(0.5f, 0.1f);
        Orbiter orbiter = Find<Orbiter>();

        orbiter.ReceiveCreditPackageCapsule("CreditCapsule", "100 Credits");
        orbiter.ReceiveCreditPackageCapsule("CreditCapsule", "Gold Pass");
        orbiter.LaunchCarePackageCapsule("CarePackageCapsule", "Armor");
        List<string> shown = new List<string>();
        Program.Bridge(5f, shown.Add);
        // Within 5 s only the first credit capsule and the care package launch. The second credit
        // capsule waits its turn and must launch within the next 120 s, after which no capsule
        // remains.
        Assert.Equal(new[] { "Capsule: CreditCapsule carrying 100 Credits", "Capsule: CarePackageCapsule carrying Armor" }, shown.FindAll(l => l.StartsWith("Capsule")));
        Program.Bridge(120f, shown.Add);

        Assert.Contains("Capsule: CreditCapsule carrying Gold Pass", shown);
        Assert.Null(Find<DockingCapsule>());
        Assert.Null(Find<Capsule>());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EachHintShowsUpToItsCountAcrossRestartsAndTheMapShowsItsHintsInTurn()
    {
        Fresh.Device();
        // Each of three boots shows only the Play hint, drawn with a line renderer; Fresh.Restart
        // between them keeps the saved counts, so a fourth boot shows none.
        for (int start = 1; start <= 3; start++)
        {
            Program.Boot();
            Assert.Equal(new[] { "Play" }, Hints(1f));
            Assert.NotNull(Find<MainMenuHintWidget>().GetComponent<LineRenderer>());
            Fresh.Restart();
        }
        Program.Boot();
        Assert.Empty(Hints(1f));

        // A fresh device starts the counts again. The hint's info button shows its text, and
        // opening the map then shows the map's two hints after Play, one after another.
        Fresh.Device();
        Program.Boot();
        Host.Run(0.3f, 0.1f);
        UICamera.Click(Find<MainMenuHintWidget>().infoButton.gameObject);
        Assert.Equal("Pick a facility to defend", Find<MainMenuInfo>().descText);
        UICamera.Click(GameObject.Find("button_play"));
        Assert.Equal(new[] { "Play", "Pick a facility", "Drag the map" }, Hints(10f));
        Assert.Empty(Host.Errors);
    }
}

public class TrophiesTests
{
    [Fact]
    public void TrophiesWonInPlayShowUnlockedWithTheirDateAndHiddenOrSecretOnesAsTheyMust()
    {
        Fresh.Device();
        Program.Play("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY, 120f, HoldCiviliansHome);
        Application.LoadLevel("mainmenu");
        Host.Run(0.3f, 0.1f);
        Assert.True(UICamera.Click(GameObject.Find("button_trophies")));
        Host.Run(0.5f, 0.1f);

        TrophyCell[] cells = GameObject.Find("screen_trophies/Panel/panel_trophies/List").GetComponentsInChildren<TrophyCell>();
        // The list holds five cells; Horde Master must not be among them, while a secret trophy
        // shows as "?" with a fixed description.
        Assert.Equal(5, cells.Length);
        TrophyCell won = System.Array.Find(cells, c => c.titleLabel.text == "Outpost");
        // A trophy won in this run is labelled with today's date in the Trophies.datePatt format.
        Assert.Equal("Unlocked " + System.DateTime.Now.ToString(Trophies.datePatt) + "!", won.unlockedLabel.text);
        TrophyCell locked = System.Array.Find(cells, c => c.titleLabel.text == "Refinery");
        Assert.Equal(Color.grey, locked.titleLabel.color);
        // Uses == so that Object's equality decides: a locked trophy's cell must have no unlocked
        // label.
        Assert.True(locked.unlockedLabel == null);
        TrophyCell secret = System.Array.Find(cells, c => c.titleLabel.text == "?");
        Assert.Equal("It's a secret!", secret.descriptionLabel.text);
        Assert.DoesNotContain(cells, c => c.titleLabel.text == "Horde Master");
        Assert.Empty(Host.Errors);
    }
}
