/*
 * Plays a level and drives strike teams and the civilian dropship through HUD clicks and ground
 * taps. The tests check that a called team lands soldiers who damage raiders and then leave with
 * the ship, that a civilian dropship adds one recruit, and that a spent or recharging team cannot
 * be chosen while more missions can be bought. Level grants 30 credits per mission and buys
 * strikes_1_vc that many times before starting with recruits at home. Each purchase yields one
 * mission, so Level(2) leaves 1 after one call.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

public class StrikeTeamTests
{
    static void Level(int missions)
    {
        Fresh.Device();
        PlayerProfile.Profile.AddVirtualCurrency(30 * missions);
        for (int i = 0; i < missions; i++) PlayerProfile.Profile.PurchaseSupply("strikes_1_vc");
        StartLevelWithRecruitsHome();
    }

    [Fact]
    public void AStrikeTeamCalledToThePathLandsSoldiersWhoShootRaidersAndLeave()
    {
        Level(1);
        // Waits up to 200 steps of 0.05 s, 10 simulated seconds, for the first raider to exist
        // before opening the strike team selector.
        for (int i = 0; i < 200 && Find<AIRaider>() == null; i++) Host.Step(0.05f);
        Assert.True(UICamera.Click(GameObject.Find("HUD/Scoreboard/StrikeTeam")));
        Host.Step(0.05f);
        GameObject select = HudInterface.Instance.uiAnchor.Find("StrikeTeamSelect(Clone)").gameObject;
        // With one mission, only Team1 is offered and the Balance label reads 1.
        Assert.Null(select.transform.Find("Team2"));
        Assert.Equal("1", select.transform.Find("Balance").GetComponent<UILabel>().text);
        UICamera.Click(select.transform.Find("Team1").gameObject);
        Host.Step(0.05f);
        Assert.NotNull(Find<StrikeTeamLocate>());
        // Tapping the ground at x = -60 places the team, which launches an AIDropship, spends the
        // mission and leaves ALPHA not ready.
        Tap(new Vector3(-60, 0, 0));
        Host.Step(0.05f);
        AIDropship ship = Find<AIDropship>();
        Assert.NotNull(ship);
        Assert.Equal(0, PlayerProfile.Profile.StrikeTeamMissionBalance);
        Assert.False(GameState.Instance.StrikeTeams[StrikeTeam.ALPHA].IsReady());

        // The flags are OR-ed over the loop because soldiers and health panels can appear and
        // vanish before it ends. A raider with any child under Attach_HealthPanel counts as shot.
        // The loop runs at most 60 simulated seconds, until the ship is gone.
        bool soldiers = false, shot = false;
        for (int i = 0; i < 1200 && ship != null; i++)
        {
            Host.Step(0.05f);
            soldiers |= Object.FindObjectsOfType(typeof(AISoldier)).Length > 0;
            shot |= Object.FindObjectsOfType(typeof(AIRaider)).Cast<AIRaider>().Any(r => r.transform.Find("Attach_HealthPanel").childCount > 0);
        }
        Assert.True(soldiers);
        Assert.True(shot);
        // ship == null uses Unity's overloaded equality, which is true once the dropship object
        // has been destroyed.
        Assert.True(ship == null);
        Assert.Empty(Object.FindObjectsOfType(typeof(AISoldier)));
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void TheCivilianDropshipBringsARecruitWhoGoesToWork()
    {
        Level(1);
        int recruits = Object.FindObjectsOfType(typeof(AICivilian)).Length;
        Assert.True(UICamera.Click(GameObject.Find("HUD/Scoreboard/CivilianDropship")));
        Host.Step(0.05f);
        UICamera.Click(HudInterface.Instance.uiAnchor.Find("CallCivilianDropship(Clone)/Team0").gameObject);
        Host.Step(0.05f);
        Tap(new Vector3(30, 0, 80));
        Host.Run(8f, 0.05f);
        // The tap lands the civilian ship, and after 8 seconds there is exactly one more
        // AICivilian than before and the ship has left.
        Assert.Equal(recruits + 1, Object.FindObjectsOfType(typeof(AICivilian)).Length);
        Assert.Null(Find<AICivDropship>());
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void ATeamThatIsRechargingOrHasNoMissionLeftCannotBeChosenAndMoreCanBeBought()
    {
        Level(2);
        // A direct call spends one of the two missions, and the HUD StrikeTeam button's collider
        // is disabled while the ship is out.
        GameState.Instance.CallDropShip(StrikeTeam.ALPHA, new Vector3(-60, 0, 0));
        Assert.Equal(1, PlayerProfile.Profile.StrikeTeamMissionBalance);
        Assert.False(GameObject.Find("HUD/Scoreboard/StrikeTeam").collider.enabled);
        for (int i = 0; i < 1200 && Find<AIDropship>() != null; i++) Host.Step(0.05f);
        UICamera.Click(GameObject.Find("HUD/Scoreboard/StrikeTeam"));
        Host.Step(0.05f);
        Transform select = HudInterface.Instance.uiAnchor.Find("StrikeTeamSelect(Clone)");
        // After the ship leaves, Team1 is disabled and its Fill sprite is enabled. A second direct
        // call must not spend the remaining mission.
        Assert.False(select.Find("Team1").GetComponent<UIImageButtonExt>().EnabledState);
        Assert.True(select.Find("Team1/Fill").GetComponent<UIFilledSprite>().enabled);
        GameState.Instance.CallDropShip(StrikeTeam.ALPHA, new Vector3(-60, 0, 0));
        Assert.Equal(1, PlayerProfile.Profile.StrikeTeamMissionBalance);

        UICamera.Click(select.Find("AddStrikes").gameObject);
        Host.Step(0.05f);
        InGameStoreDialog store = Find<InGameStoreDialog>();
        Assert.NotNull(store);

        // Opening the recruit purchase from the HUD must close the store dialog opened from
        // AddStrikes. Its own AddStrikes button then opens a dialog titled with Strikes.
        Assert.True(UICamera.Click(GameObject.Find("HUD/BuyRecruits")));
        Host.Step(0.05f);
        Assert.True(store == null);
        Assert.True(UICamera.Click(HudInterface.Instance.uiAnchor.Find("InGamePurchaseRecruits(Clone)/AddStrikes").gameObject));
        Host.Step(0.05f);
        Assert.Contains("Strikes", Find<InGameStoreDialog>().titleLabel.text);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }
}
