/*
 * Runs a turret that fires a volley of missiles at its locked target from every MissileLauncher
 * child of launcherRoot. Update counts timeToFire down by deltaT and calls fireWeapon, which
 * resets the timer only when the turret is locked on. Each volley splits FIRE_DAMAGE and
 * SHIELD_DAMAGE evenly across the launcher children and staggers their launches by
 * missileInterval. Store and Load save the timer and stats, plus each launcher's own state in a
 * subgroup named by its child index. ApplyUpgrades rescales damage and rate from the player
 * profile.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public class AntiAirTurret : BaseTurret
{
    /// <summary>
    /// Time between volleys, in the units of deltaT; ApplyUpgrades upgrades its reciprocal as a
    /// rate.
    /// </summary>
    public float FIRE_PERIOD = 1f;
    public float FIRE_DAMAGE = 1f;
    public float SHIELD_DAMAGE;
    /// <summary>
    /// Extra delay added per launcher within one volley: with three launchers the delays are 0.01,
    /// 0.16 and 0.31.
    /// </summary>
    public float missileInterval = 0.15f;

    public bool prefersSheilds = false;
    public Transform launcherRoot;
    public string damageUpgradeKey;
    public string rateUpgradeKey;

    private float timeToFire;
    /// <summary>
    /// Only saved and restored here; no shown code reads it otherwise.
    /// </summary>
    private int missileTube;

    public override bool Store( NVStore.NGroup toGroup )
    {
        base.Store(toGroup);
        toGroup.AddValue("timeToFire", timeToFire);
        toGroup.AddValue("missileTube", missileTube );
        toGroup.AddValue("FIRE_PERIOD", FIRE_PERIOD);
        toGroup.AddValue("FIRE_DAMAGE", FIRE_DAMAGE);
        toGroup.AddValue("SHIELD_DAMAGE", SHIELD_DAMAGE);

        // Subgroups are named "0", "1", … by child index, and Load matches them by the same index,
        // so reordering the children hands saved state to a different launcher.
        if (launcherRoot != null)
        {
            for (int i = 0; i < launcherRoot.childCount; i++)
            {
                NVStore.NGroup group = toGroup.AddGroup(i.ToString());
                launcherRoot.transform.GetChild(i).GetComponent<MissileLauncher>().Store(group);
            }
        }

        return true;
    }

    public override bool Load( NVStore.NGroup fromGroup )
    {
        base.Load(fromGroup);

        // The timer and tube fall back to 0, but the stats fall back to their current values, so a
        // save that lacks them keeps the inspector or upgraded numbers.
        timeToFire = fromGroup.GetValueFloat("timeToFire", 0);
        missileTube = fromGroup.GetValueInt("missileTube",0);
        FIRE_PERIOD = fromGroup.GetValueFloat("FIRE_PERIOD", FIRE_PERIOD);
        FIRE_DAMAGE = fromGroup.GetValueFloat("FIRE_DAMAGE", FIRE_DAMAGE);
        SHIELD_DAMAGE = fromGroup.GetValueFloat("SHIELD_DAMAGE", SHIELD_DAMAGE);

        if (launcherRoot != null)
        {
            for (int i = 0; i < launcherRoot.childCount; i++)
            {
                NVStore.NGroup group = fromGroup.GetGroup(i.ToString());
                // A child with no saved subgroup keeps its current launcher state.
                if (group != null)
                {
                    launcherRoot.transform.GetChild(i).GetComponent<MissileLauncher>().Load(group);
                }
            }
        }
        return true;
    }

    public override void PostLoad()
    {
        base.PostLoad();
    }

    public override void Start()
    {
        base.Start();
        acquireTarget = getMinDistanceTarget;
    }

	public override void Update () 
	{
		base.Update();
        // The timer keeps going negative while nothing is locked on, so the turret fires on the
        // first frame it gains a lock.
        timeToFire -= deltaT;
        if (timeToFire <= 0)
        {
            fireWeapon();
        }
	}

    private void fireWeapon()
    {
        if (IsLockedOn )
        {
            timeToFire = FIRE_PERIOD;
            float delay = 0.01f;
            if (launcherRoot != null)
            {
                // Example: FIRE_DAMAGE 6 with three children gives 2 per missile; a child without
                // a MissileLauncher still counts in the divisor but fires nothing.
                float singleDamage = FIRE_DAMAGE/launcherRoot.childCount;
                float singleShieldDamage = SHIELD_DAMAGE/launcherRoot.childCount;

                for (int i = 0; i < launcherRoot.childCount; i++)
                {
                    MissileLauncher missileLauncherComponent = launcherRoot.GetChild(i).GetComponent<MissileLauncher>();
                    if (missileLauncherComponent != null)
                    {
                        missileLauncherComponent.Fire(targetLock.transform, delay, GetComponent<Character>().UnitTeam, singleDamage, singleShieldDamage);
                        delay += missileInterval;
                    }
                }
            }
        }
    }

     public override void FillOutStatusPanel( UnitUpgradePanel upgradePanel )
     {
        base.FillOutStatusPanel(upgradePanel);
        upgradePanel.damageBar.sliderValue = Mathf.Clamp(FIRE_DAMAGE/DAMAGE_INDICATOR_MAX,0f,1f);
        // Volleys per time unit divided by 5, times the launcher count: FIRE_PERIOD 1 with two
        // launchers gives 0.4.
        upgradePanel.rateBar.sliderValue = Mathf.Clamp((1 / FIRE_PERIOD /5)* launcherRoot.childCount, 0f, 1f);
     }

     public override void ApplyUpgrades()
    {
        base.ApplyUpgrades();

        FIRE_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, FIRE_DAMAGE);

        // Shield damage is scaled by the same damage upgrade key as hull damage.
        SHIELD_DAMAGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, SHIELD_DAMAGE);

        // The rate upgrade works on the rate and is then inverted back to a period: if
        // UpgradeThisValue turns a rate of 1 into 2, FIRE_PERIOD becomes 0.5.
        FIRE_PERIOD = 1 / PlayerProfile.Profile.Upgrades.UpgradeThisValue(rateUpgradeKey, 1 / FIRE_PERIOD);
    }
}
