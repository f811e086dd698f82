/*
 * Plays level01 and level02 through the HUD to check pausing, fast forward and leaving for the
 * bridge. It also covers the in-game store, which sells supplies for credits and passes real-money
 * offers to billing, and the upsell for locked upgrades. Each test starts from Fresh.Device and
 * checks Time.timeScale to see whether a dialog paused the game. Credit figures are traced from a
 * known starting balance.
 */
using UnityEngine;
using Xunit;
using static Player;

public class PauseTests
{
    static void StartLevel()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        // The level runs for a second so that the HUD buttons exist before the first click.
        Host.Run(1f, 0.1f);
    }

    [Fact]
    public void PauseStopsTimeWhileItsMenuOpensFastForwardSwitchesAndTheBridgeButtonSavesAndLeaves()
    {
        StartLevel();
        Assert.True(UICamera.Click(GameObject.Find("HUD/Pause")));
        // The value is taken right after the pause click. Time.time must still equal it after
        // another second of host time.
        float paused = Time.time;
        Host.Run(1f, 0.1f);
        PauseRadialMenu menu = Find<PauseRadialMenu>();
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(paused, Time.time);
        Assert.Equal(menu.RADIUS_EXPANDED, menu.radius);
        // Fast forward while paused is expected to leave timeScale at 0.
        Assert.True(UICamera.Click(GameObject.Find("HUD/FastForward")));
        Assert.Equal(0f, Time.timeScale);

        Assert.True(UICamera.Click(menu.transform.Find("Resume").gameObject));
        Host.Run(1f, 0.1f);
        // Unity's overloaded == reports a destroyed object as null while the reference itself is
        // not null. That is why a plain comparison is used here instead of Assert.Null.
        Assert.True(menu == null);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Time.time > paused);

        // Fast forward toggles between 4x and 1x. While running fast, the button shows the play
        // sprite as the way back.
        GameObject fastForward = GameObject.Find("HUD/FastForward");
        UICamera.Click(fastForward);
        Assert.Equal(4f, Time.timeScale);
        Assert.Equal("hud_play_n", fastForward.GetComponentInChildren<UISprite>().spriteName);
        UICamera.Click(fastForward);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("hud_ff_n", fastForward.GetComponentInChildren<UISprite>().spriteName);

        UICamera.Click(GameObject.Find("HUD/Pause"));
        Host.Step(0.1f);
        // The pause menu's Bridge button loads mainmenu and puts timeScale back to 1. It leaves a
        // saved game for level01 behind.
        Assert.True(UICamera.Click(Find<PauseRadialMenu>().transform.Find("Bridge").gameObject));
        Host.Run(0.3f, 0.1f);
        Assert.Equal("mainmenu", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GameType.CheckForSavedGame("level01"));
        Assert.Empty(Host.Errors);
    }
}

public class InGameStoreTests
{
    /// <summary>
    /// Store cells are children named "cell_" plus an index under itemRoot. Indexes 1 to 3 are the
    /// three strike offers used below.
    /// </summary>
    static T Cell<T>(int index) where T : Component
    {
        return Find<InGameStoreDialog>().itemRoot.transform.Find("cell_" + index).GetComponent<T>();
    }

    [Fact]
    public void TheStoreSellsSuppliesForCreditsWhilePausedAndSendsInAppOffersToBilling()
    {
        Fresh.Device();
        // A balance of 50 credits affords the 30-credit single Strike Team. The three-pack's buy
        // button is expected to be disabled.
        PlayerProfile.Profile.AddVirtualCurrency(50);
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Run(0.5f, 0.1f);

        Assert.True(UICamera.Click(GameObject.Find("HUD/BuyStrikeTeams")));
        Assert.True(UICamera.Click(GameObject.Find("HUD/UIAnchor/InGamePurchaseStrikeTeams(Clone)/AddStrikes")));
        Host.Run(0.5f, 0.1f);
        // Opening the store from the strike purchase panel pauses the game.
        Assert.Equal(0f, Time.timeScale);
        InGameStoreDialog store = Find<InGameStoreDialog>();
        Assert.Contains("Strikes", store.titleLabel.text);
        Assert.Contains("50 Credits", store.creditsLabel.text);
        InGameStoreSupplyCell one = Cell<InGameStoreSupplyCell>(1), three = Cell<InGameStoreSupplyCell>(2), fifty = Cell<InGameStoreSupplyCell>(3);
        Assert.Equal("Strike Team", one.titleLabel.text);
        Assert.Contains("30 C", one.costLabel.text);
        Assert.Contains("- 0 -", one.quantityLabel.text);
        Assert.False(three.buyButton.GetComponent<UIImageButtonExt>().EnabledState);

        // After the purchase, 50 - 30 leaves 20 credits and one strike team. The quantity and
        // credit labels update in place.
        Assert.True(UICamera.Click(one.buyButton.gameObject));
        Assert.Equal(20, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Equal(1, PlayerProfile.Profile.StrikeTeamMissionBalance);
        Assert.Contains("- 1 -", one.quantityLabel.text);
        Assert.Contains("20 Credits", store.creditsLabel.text);
        // With 20 credits left, the same 30-credit cell no longer takes the click.
        Assert.False(UICamera.Click(one.buyButton.gameObject));

        // The fifty-pack goes to billing instead of credits. Here billing ends as "cancelled",
        // which is logged as the third entry of a Store.PurchaseResult event, so the strike
        // balance stays at 1.
        Assert.True(UICamera.Click(fifty.buyButton.gameObject));
        Assert.Equal(1, PlayerProfile.Profile.StrikeTeamMissionBalance);
        Assert.Contains(AndroidJava.Flurry.events, e => e[0] == "Store.PurchaseResult" && e[2] == "cancelled");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheUpsellOffersALockedUpgradeAndBuysItsBillOfMaterialsOrAsksForTheDeficit()
    {
        Fresh.Device();
        // With level02 unlocked, starting it brings up the upsell, which pauses the game.
        PlayerProfile.Profile.Upgrades.UnlockLevel("level02", 1);
        Program.Start("level02", GameType.MODE.DEFEND_ITEM, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Run(1f, 0.1f);
        InGameUpsell upsell = Find<InGameUpsell>();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(UICamera.Click(upsell.upgradeButton.gameObject));
        Host.Run(1.5f, 0.1f);

        InGameUpgrade upgrade = Find<InGameUpgrade>();
        Assert.Equal(2, upgrade.gridList.transform.childCount);
        // The two grid entries are the upgrades unlocked below. Their bill of 250 matches armor at
        // 100 plus range at 150, the prices ProfileRuleTests traces.
        Assert.Equal("250", upgrade.costLabel.text);
        // With no credits the upgrade is refused. The more-credits path offers 500 credits, and
        // clicking that offer leaves the balance at 0.
        Assert.False(UICamera.Click(upgrade.upgradeButton.gameObject));
        Assert.True(UICamera.Click(upgrade.moreCreditsButton.gameObject));
        Host.Step(0.1f);
        InGameCredits credits = Find<InGameCredits>();
        Assert.Equal("500 Credits", credits.offerTitleLabel.text);
        Assert.True(UICamera.Click(credits.moreCreditsButton.gameObject));
        Assert.Equal(0, PlayerProfile.Profile.VirtualCurrencyBalance);
        UICamera.Click(credits.cancelButton.gameObject);
        Host.Run(1.5f, 0.1f);

        // With 300 credits the same button buys both upgrades, leaving 300 - 250 = 50, and the
        // game resumes.
        PlayerProfile.Profile.AddVirtualCurrency(300);
        Assert.True(UICamera.Click(upgrade.upgradeButton.gameObject));
        Host.Step(0.1f);
        Assert.True(PlayerProfile.Profile.IsUpgradeUnlocked("range"));
        Assert.True(PlayerProfile.Profile.IsUpgradeUnlocked("armor"));
        Assert.Equal(50, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.Equal(1f, Time.timeScale);

        Application.LoadLevel("level02");
        Host.Run(2f, 0.1f);
        // Once the upgrades are owned, reloading level02 shows no upsell.
        Assert.Null(Find<InGameUpsell>());
        Assert.Empty(Host.Errors);
    }
}
