/*
 * Tracks the recharge timer of one weapon pod and saves it under the pod's name. Build() starts a
 * full recharge, Update counts it down, and IsReady and PercentReady report its progress.
 * OnNewGame clears the timer so the pod starts ready.
 */
using UnityEngine;

public class PodMount : IPersistent
{
	//-------------------------
	// variables
	public const int LASER = 0;
	public const int RADAR = 1;
	public const int MISSILE = 2;

	/// <summary>
	/// A value of zero means ready.
	/// </summary>
	private float secondsUntilRecharge = 0;
	private string name;
	private float rechargeSecondsCount;
	private string unlockUpgradeKey;
	
	public PodMount(string _name, string _unlockUpgradeKey, float _rechargeSecondsCount)
	{
		name = _name;
		unlockUpgradeKey = _unlockUpgradeKey;
		rechargeSecondsCount = _rechargeSecondsCount;
	}
	
	public bool Store(NVStore.NGroup toGroup)
	{
		NVStore.NGroup myGroup = toGroup.AddGroup(name);
		myGroup.AddValue("secondsUntilRecharge", secondsUntilRecharge);
		return true;
	}
	
	public bool Load(NVStore.NGroup fromGroup)
	{
		NVStore.NGroup myGroup = fromGroup.GetGroup(name);
		if(myGroup != null)
		{
			// A missing group keeps the current value, while a group without this value loads as
			// 180 seconds.
			secondsUntilRecharge = myGroup.GetValueFloat("secondsUntilRecharge", 180f);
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
	
	public bool IsReady()
	{
		return (secondsUntilRecharge <= 0);
	}
	
	public float PercentReady
	{
		// For example, a 60-second recharge with 15 seconds left gives (60-15)/60 = 0.75.
		get {return Mathf.Clamp((rechargeSecondsCount - secondsUntilRecharge)/rechargeSecondsCount, 0f, 1f);}
	}
	
	public void Update(float deltaT)
	{
		// The clamp keeps the timer between zero and the full recharge, so a large deltaT cannot
		// push it below zero.
		secondsUntilRecharge = Mathf.Clamp(secondsUntilRecharge - deltaT, 0, rechargeSecondsCount);
	}
	
	public bool IsUnlocked()
	{
		return string.IsNullOrEmpty(unlockUpgradeKey) || PlayerProfile.Profile.IsUpgradeUnlocked(unlockUpgradeKey, 1);
	}
	
	public void Build()
	{
		secondsUntilRecharge = rechargeSecondsCount;		
	}

}
