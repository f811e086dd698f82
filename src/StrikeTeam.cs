/*
 * Tracks the recharge timer of one strike team. The recharge length is given in waves and turned
 * into seconds at 90 per wave. Launch starts a full recharge, raises the enabled notification with
 * false and calls the drop ship; Update then counts down to zero. The remaining time is saved in a
 * subgroup named after the team, and saves that hold a wave count are converted.
 */
using UnityEngine;

public class StrikeTeam : IPersistent {
    public const int CIVILIAN = 0;
    public const int ALPHA = 1;
    public const int BRAVO = 2;
    public const int CHARLIE = 3;
    public const int DELTA = 4;
    public const int ECHO = 5;

    /// <summary>
    /// Seconds per wave: a recharge of 3 waves lasts 270 seconds.
    /// </summary>
    private const float estWavesToSeconds = 90f;

    private float secondsUntilRecharge;
    private string name;
    private string dropShipPrefab;
    private string unlockUpgradeKey;
    private float rechargeSecondsCount;

    public delegate void StrikeTeamEnabled(bool enabled);

    /// <summary>
    /// secondsUntilRecharge starts at 0, so a new team is ready until its first Launch.
    /// </summary>
    public StrikeTeam(string _name, string _dropShipPrefab, string _unlockUpgradeKey, int _rechargeWaveCount)
    {
        name = _name;
        dropShipPrefab = _dropShipPrefab;
        unlockUpgradeKey = _unlockUpgradeKey;
        rechargeSecondsCount = _rechargeWaveCount * estWavesToSeconds;
    }

    public event StrikeTeamEnabled StrikeTeamEnabledNotification;

    public bool Store(NVStore.NGroup toGroup)
    {
        // The subgroup is keyed by name, so teams sharing one parent group need distinct names.
        NVStore.NGroup group = toGroup.AddGroup(name);
        group.AddValue("secondsUntilRecharge", secondsUntilRecharge);
        return true;
    }


    public bool Load(NVStore.NGroup fromGroup)
    {
        NVStore.NGroup group = fromGroup.GetGroup(name);
        if (group != null)
        {
            if (group.GetValue("secondsUntilRecharge") != null)
            {
                // The fallback is five waves' worth, 450 seconds.
                secondsUntilRecharge = group.GetValueFloat("secondsUntilRecharge",StrikeTeam.estWavesToSeconds * 5);
            }
            else
            {
                //Support for old save files.
                int wavesUntilRecharge = group.GetValueInt("wavesUntilRecharge", 0);
                // Example: 2 waves left becomes 180 seconds.
                secondsUntilRecharge = wavesUntilRecharge * StrikeTeam.estWavesToSeconds;
            }           
        }
        return true;
    }

    public void OnNewGame()
    {
        secondsUntilRecharge = 0;
    }

    public void PostLoad()
    {
    }

    public void NewWave(int waveNumber)
    {

    }

    public bool IsReady()
    {
        return secondsUntilRecharge <= 0;
    }

    public float PercentReady
    {
        // With a 270-second recharge and 90 seconds left this gives about 0.667.
        get { return Mathf.Clamp((rechargeSecondsCount - secondsUntilRecharge) / rechargeSecondsCount, 0, 1); }
    }

    public void Update(float deltaT)
    {
        // The clamp keeps the timer between zero and a full recharge, even if a save held a larger
        // value.
        secondsUntilRecharge = Mathf.Clamp(secondsUntilRecharge - deltaT, 0, rechargeSecondsCount);
    }

    public bool IsUnlocked()
    {
        // An empty or null key means the team needs no unlock.
        return string.IsNullOrEmpty(unlockUpgradeKey) || PlayerProfile.Profile.IsUpgradeUnlocked(unlockUpgradeKey,(int)PlayerProfile.UPGRADE_SORTIE.TWO_UNITS);
    }

    public void Launch(Vector3 worldPosition)
    {
        secondsUntilRecharge = rechargeSecondsCount;	
        if (StrikeTeamEnabledNotification != null)
        {
            StrikeTeamEnabledNotification(false);
        }
        AIDropship.CallDropShip(dropShipPrefab, worldPosition);
    }
}
