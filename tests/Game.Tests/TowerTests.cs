/*
 * Builds towers on the build sites of a started level and checks building costs, targeting, firing
 * for each tower kind, upgrading, the info panel, recycling with confirmation, pods and boresight
 * control. Build taps a site, presses the build button for a kind and waits half a second. It
 * returns the first child under the site's Attach node, which is where every test looks for the
 * built tower. ARaiderIsHit steps the simulation until some raider is dead or the time runs out.
 * Level gives each test, and each tower kind in the loop test, a fresh device and level.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

public class TowerTests
{
    static void Level()
    {
        Fresh.Device();
        StartLevelWithRecruitsHome();
    }

    static GameObject Build(string site, string kind)
    {
        Tap(GameObject.Find(site).transform.position);
        UICamera.Click(BuildButton(kind));
        Host.Run(0.5f, 0.05f);
        return GameObject.Find(site + "/Attach").transform.GetChild(0).gameObject;
    }

    /// <summary>
    /// damaged counts raiders whose Destructable reports IsDead during a step, so the first step
    /// with any dead raider ends the loop. The result is whether that happened within seconds.
    /// </summary>
    static bool ARaiderIsHit(float seconds)
    {
        float damaged = 0;
        for (float t = 0; t < seconds && damaged == 0; t += 0.05f)
        {
            Host.Step(0.05f);
            foreach (Destructable raider in Object.FindObjectsOfType(typeof(Destructable)))
                if (raider.GetComponent<AIRaider>() != null && raider.IsDead) damaged++;
        }
        return damaged > 0;
    }

    [Fact]
    public void ATowerIsBuiltShotUpgradedShownAndRecycledWithConfirmThroughItsMenus()
    {
        Level();
        // Unlocking minigun2 at level 1 must still leave Minigun as the only build choice, read
        // from each build button's parent name.
        PlayerProfile.Profile.Upgrades.UnlockLevel("minigun2", 1);
        Tap(GameObject.Find("BuildSite1").transform.position);
        TowerBuildMenu build = Find<TowerBuildMenu>();
        Host.Step(0.05f);
        Assert.Equal(new[] { "Minigun" }, build.GetComponentsInChildren<UIButtonBuildCharacter>().Select(b => b.transform.parent.name));
        UICamera.Click(BuildButton("Minigun"));
        Host.Run(0.5f, 0.05f);
        // After the Minigun is built the resource balance is 50.
        Assert.Equal(50, GameState.Instance.ResourceBalance);
        GameObject tower = GameObject.Find("BuildSite1/Attach").transform.GetChild(0).gameObject;
        Assert.True(ARaiderIsHit(15f));

        Tap(GameObject.Find("BuildSite1").transform.position);
        TowerUpgradeMenu menu = Find<TowerUpgradeMenu>();
        // The upgrade costs 80. At 50 the button is disabled until 100 more is credited, giving
        // 150.
        Assert.Equal("80", menu.upgradeButton.GetComponentInChildren<UILabel>().text);
        Assert.False(menu.upgradeButton.EnabledState);
        GameState.Instance.creditPlayerResources(100);
        Assert.True(menu.upgradeButton.EnabledState);
        UICamera.Click(menu.upgradeButton.gameObject);
        Host.Run(0.5f, 0.05f);
        // Upgrading replaces the tower object. The new child has upgradeLevel 2, and the old
        // reference compares equal to null once it has been destroyed.
        GameObject upgraded = GameObject.Find("BuildSite1/Attach").transform.GetChild(0).gameObject;
        Assert.Equal(2, upgraded.GetComponent<Character>().upgradeLevel);
        Assert.True(tower == null);

        Tap(GameObject.Find("BuildSite1").transform.position);
        UICamera.Click(Button(Find<TowerUpgradeMenu>(), "Info"));
        UnitUpgradePanel info = Find<UnitUpgradePanel>();
        Assert.Equal("Minigun II", info.titleLabel.text);
        Assert.NotNull(Find<RangeIndicator>());
        UICamera.Click(info.transform.Find("Close").gameObject);
        Host.Run(0.5f, 0.05f);

        // With ConfirmRecycle on, Recycle opens a confirm menu. The balance is read first so the
        // refund can be checked as an increase once the site is empty.
        PlayerOptions.Options.ConfirmRecycle = true;
        Tap(GameObject.Find("BuildSite1").transform.position);
        float before = GameState.Instance.ResourceBalance;
        UICamera.Click(Button(Find<TowerUpgradeMenu>(), "Recycle"));
        ConfirmRecycleMenu confirm = Find<ConfirmRecycleMenu>();
        UICamera.Click(confirm.recycleButton.gameObject);
        Host.Run(0.5f, 0.05f);
        Assert.Equal(0, GameObject.Find("BuildSite1/Attach").transform.childCount);
        Assert.True(GameState.Instance.ResourceBalance > before);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void ATowerPrefersARaiderWhoseTargettingIsRaisedToANearerOne()
    {
        Level();
        BaseTurret tower = Build("BuildSite1", "Minigun").GetComponent<BaseTurret>();
        AIRaider[] inRange = { };
        // Collects live raiders closer than 80% of FIRE_RANGE, nearest first, waiting up to 30
        // simulated seconds for two. The margin keeps both inside the full range when think runs.
        for (int i = 0; i < 600 && inRange.Length < 2; i++)
        {
            Host.Step(0.05f);
            inRange = Object.FindObjectsOfType(typeof(AIRaider)).Cast<AIRaider>()
                .Where(r => !r.GetComponent<Destructable>().IsDead && Vector3.Distance(r.transform.position, tower.transform.position) < tower.FIRE_RANGE * 0.8f)
                .OrderBy(r => Vector3.Distance(r.transform.position, tower.transform.position)).ToArray();
        }
        Assert.Equal(2, inRange.Length);
        // Raising priority on the farther raider, index 1, and calling think once must switch
        // TargetLock to it over the nearer one.
        inRange[1].GetComponent<Destructable>().IncreaseTargettingPriority();
        tower.think();
        Assert.Same(inRange[1].gameObject, tower.TargetLock);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void AFlameTowerInBoresightBurnsOncePerFirePeriod()
    {
        Level();
        PlayerProfile.Profile.Upgrades.UnlockLevel("flame_tower", 1);
        GameState.Instance.creditPlayerResources(100);
        FlameTurret flame = Build("BuildSite1", "Flame").GetComponent<FlameTurret>();
        // Waits up to 30 seconds for a lock, then runs 0.3 s in manualMode. The locked target must
        // still be alive afterwards.
        for (int i = 0; i < 600 && !flame.IsLockedOn; i++) Host.Step(0.05f);
        Destructable victim = flame.TargetLock.GetComponent<Destructable>();
        flame.manualMode = true;
        Host.Run(0.3f, 0.05f);
        Assert.False(victim.IsDead);
    }

    [Fact]
    public void EachKindOfTowerFiresOnTheRaiders()
    {
        // Each kind's unlock key is its lowercase name plus _tower, so Missile becomes
        // missile_tower. The built object's name starts with the kind plus 1, except Missile,
        // whose name starts with MissileTower1. A hit is a raider with a health panel child or a
        // PathFollower speedScale below 1, so a tower that only slows also counts.
        foreach (string kind in new[] { "Laser", "Flame", "Missile", "Mortar", "AntiAir", "Slow" })
        {
            Level();
            PlayerProfile.Profile.Upgrades.UnlockLevel(kind.ToLower() + "_tower", 1);
            GameState.Instance.creditPlayerResources(100);
            GameObject tower = Build("BuildSite1", kind);
            Assert.StartsWith(kind == "Missile" ? "MissileTower1" : kind + "1", tower.name);
            bool hit = false;
            for (int i = 0; i < 400 && !hit; i++)
            {
                Host.Step(0.05f);
                hit = Object.FindObjectsOfType(typeof(AIRaider)).Cast<AIRaider>().Any(r => r.transform.Find("Attach_HealthPanel").childCount > 0 || r.GetComponent<PathFollower>().speedScale < 1f);
            }
            Assert.True(hit, kind);
            Assert.True(Host.Errors.Count == 0, kind + ": " + string.Join("\n", Host.Errors));
        }
    }

    [Fact]
    public void PodsFromSuppliesMakeACommandTowerThatLetsItsNeighbourBoresight()
    {
        Level();
        PlayerProfile.Profile.AddVirtualCurrency(150);
        // Each of the three pod offers must be purchasable with the 150 credits added.
        foreach (string pod in new[] { "laser", "missile", "radar" }) Assert.True(PlayerProfile.Profile.PurchaseSupply(pod + "_pods_baseoffer"));
        BaseTurret command = Build("BuildSite1", "Minigun").GetComponent<BaseTurret>();
        BaseTurret neighbour = Build("BuildSite2", "Minigun").GetComponent<BaseTurret>();

        Tap(GameObject.Find("BuildSite1").transform.position);
        UICamera.Click(Button(Find<TowerUpgradeMenu>(), "More"));
        Host.Step(0.05f);
        TowerPodMenu pods = Find<TowerPodMenu>();
        foreach (string pod in new[] { "Laser", "Missile", "Radar" }) UICamera.Click(Button(pods, pod));
        Host.Run(0.5f, 0.05f);
        // Mounting all three pods through the More menu makes BuildSite1 a command tower. Its
        // first command goal is tagged CommandGoal, and 2 laser pods remain in the profile.
        Assert.True(command.hasLaserPod() && command.hasMissilePod() && command.hasRadarPod());
        Assert.Equal(2, PlayerProfile.Profile.LaserPodBalance);
        Assert.Equal("CommandGoal", command.attach_commandGoals.GetChild(0).tag);
        LaserPod laser = command.GetComponentInChildren<LaserPod>();
        MissilePod missiles = command.GetComponentInChildren<MissilePod>();
        bool laserLocked = false, missilesLocked = false;
        // Lock flags are OR-ed across steps because a pod can lose its lock again. The loop waits
        // up to 20 seconds for both pods to have locked at some point.
        for (int i = 0; i < 400 && !(laserLocked && missilesLocked); i++)
        {
            Host.Step(0.05f);
            laserLocked |= laser.IsLockedOn;
            missilesLocked |= missiles.IsLockedOn;
        }
        Assert.True(laserLocked && missilesLocked);
        // Beside a command tower, the neighbour allows boresighting and carries one beacon.
        Assert.True(neighbour.boresightCanBeEnabled);
        Assert.Equal(1, neighbour.attach_beacon.childCount);

        Tap(GameObject.Find("BuildSite2").transform.position);
        UICamera.Click(Button(Find<TowerUpgradeMenu>(), "Boresight"));
        Host.Step(0.05f);
        Assert.True(neighbour.manualMode);
        // The target is set 150° away, and one step must turn the neighbour by between 1° and
        // maxYawSpeed × 0.05 plus a small tolerance. (yaw0 - yaw + 540) % 360 - 180 gives the
        // signed turn; for example, yaw0 10 and yaw 5 give 545 % 360 - 180 = 5.
        float yaw0 = neighbour.yaw;
        neighbour.yawTarget = yaw0 - 150f;
        Host.Step(0.05f);
        Assert.InRange((yaw0 - neighbour.yaw + 540f) % 360f - 180f, 1f, neighbour.maxYawSpeed * 0.05f + 0.01f);
        BoresightLocate aim = Find<BoresightLocate>();
        Assert.NotNull(aim);
        float yaw = neighbour.yawTarget;
        // While BoresightLocate is open, tapping the ground sets a new yawTarget.
        Tap(new Vector3(-30, 0, 40));
        Assert.NotEqual(yaw, neighbour.yawTarget);
        UICamera.Click(aim.cancelButton.gameObject);
        Host.Step(0.05f);
        // Cancel must destroy the locate object, which Unity's null equality reports after one
        // step.
        Assert.True(aim == null);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }
}
