/*
 * Radial menu for attaching laser, missile and radar pods to a turret. Start removes each pod
 * button whose template is missing, whose pod is already mounted, or which GameState has not
 * enabled, and removes the store button when its unlock trophy is not earned, nulling those fields
 * so later handlers skip them. Supply changes and every Update refresh the pod buttons' enabled
 * state, balances and readiness fills. Closing sends OnDeselected to the turret, pairing with the
 * OnSelected sent by Create.
 */
using UnityEngine;

public class TowerPodMenu : RadialMenu 
{
	public UIButtonDelegate laserPodButton;
	public UIButtonDelegate missilePodButton;
	public UIButtonDelegate radarPodButton;
	public UIButtonDelegate infoButton;
	public UIButtonDelegate storeButton;
	public UIButtonDelegate cancelButton;
	public UILabel laserPodBalance;
	public UILabel missilePodBalance;
	public UILabel radarPodBalance;
	public UIFilledSprite laserProgressFill;
	public UIFilledSprite missileProgressFill;
	public UIFilledSprite radarProgressFill;
	public string storeUnlockKey;
	
	[System.NonSerialized]
	public GameObject focus;

	protected override void Start ()
	{
		base.Start ();
		
		BaseTurret turret = focus.GetComponent<BaseTurret>();
		Character character = focus.GetComponent<Character>();
		
		// Registers this menu as the HUD's current upgrade panel.
		HudInterface.Instance.upgradePanel = gameObject;
		
		// destroy laser pod button if no laser or if pod already attached
		if(turret.laserPodTemplate == null || turret.hasLaserPod() || !GameState.Instance.IsEnabledLaserPod())
		{
			// Removes the button's parent object and nulls the button and balance fields, so
			// OnSuppliesChange, Update and OnDisable skip this pod.
			Destroy(laserPodButton.transform.parent.gameObject);
			laserPodButton = null;
			laserPodBalance = null;
		}
		
		// destroy missile pod button if no missile or if pod already attached
		if(turret.missilePodTemplate == null || turret.hasMissilePod() || !GameState.Instance.IsEnabledMissilePod())
		{
			Destroy(missilePodButton.transform.parent.gameObject);
			missilePodButton = null;
			missilePodBalance = null;
		}
		
		// destroy radar pod buttom if no radar or if pod already attached
		if(turret.radarPodTemplate == null || turret.hasRadarPod() || !GameState.Instance.IsEnabledRadarPod())
		{
			Destroy(radarPodButton.transform.parent.gameObject);
			radarPodButton = null;
			radarPodBalance = null;
		}
		
		// An empty unlock key keeps the store button unconditionally.
		if(!string.IsNullOrEmpty(storeUnlockKey) && !PlayerProfile.Profile.IsTrophyUnlocked(storeUnlockKey))
		{
			Destroy(storeButton.transform.parent.gameObject);
			storeButton = null;
		}
		
		// Initial refresh so buttons and balances are correct before any supply change arrives.
		OnSuppliesChange();
	}

	/// <summary>
	/// On first enable this runs before Start, while every button field is still assigned.
	/// </summary>
	protected override void OnEnable ()
	{
		base.OnEnable ();
		PlayerProfile.Profile.Supplies.SuppliesChanged += SuppliesChanged;
		laserPodButton.OnClickEvent += OnLaserPodButton;
		radarPodButton.OnClickEvent += OnRadarPodButton;
		missilePodButton.OnClickEvent += OnMissilePodButton;
		infoButton.OnClickEvent += OnInfoButton;
		storeButton.OnClickEvent += OnStoreButton;
		cancelButton.OnClickEvent += OnCancelButton;
	}
	
	private void OnDisable()
	{
		PlayerProfile.Profile.Supplies.SuppliesChanged -= SuppliesChanged;
		// Pod and store buttons may have been removed in Start, hence the null checks; info and
		// cancel are never removed.
		if(laserPodButton != null) { laserPodButton.OnClickEvent -= OnLaserPodButton; }
		if(radarPodButton != null) { radarPodButton.OnClickEvent -= OnRadarPodButton; }
		if(missilePodButton != null) { missilePodButton.OnClickEvent -= OnMissilePodButton; }
		infoButton.OnClickEvent -= OnInfoButton;
		cancelButton.OnClickEvent -= OnCancelButton;
		if(storeButton != null) { storeButton.OnClickEvent -= OnStoreButton; }
	}
	
	private void SuppliesChanged(string key, int supplies)
	{	OnSuppliesChange();		}

    private void OnLaserPodButton()
	{	
		// Create a laser pod for this turret
		if(GameState.Instance.MountLaserPod(focus))
		{
			BaseTurret turret = focus.GetComponent<BaseTurret>();
			if(turret.hasLaserPod() && turret.hasMissilePod() && turret.hasRadarPod())
			{
				// With all three pods mounted nothing is left to offer, so the whole menu closes.
				AnimatedDestroy();
			}
			else
			{
				// Unity's overloaded null check makes the field compare equal to null once the
				// object is destroyed, so Update and OnDisable stop touching it.
				Destroy(laserPodButton.gameObject);	// remove laser pod option if user has already attached a laser pod
			}
		}
	}
	
	private void OnRadarPodButton()
	{
		if(GameState.Instance.MountRadarPod(focus))
		{
			BaseTurret turret = focus.GetComponent<BaseTurret>();
			if(turret.hasLaserPod() && turret.hasMissilePod() && turret.hasRadarPod())
			{
				AnimatedDestroy();
			}
			else
			{
				Destroy(radarPodButton.gameObject);	// remove radar pod option if user has already attached a radar pod
			}
		}
	}
	
	private void OnMissilePodButton()
	{
		if(GameState.Instance.MountMissilePod(focus))
		{
			BaseTurret turret = focus.GetComponent<BaseTurret>();
			if(turret.hasLaserPod() && turret.hasMissilePod() && turret.hasRadarPod())
			{
				AnimatedDestroy();
			}
			else
			{
				Destroy(missilePodButton.gameObject);   // remove missile pod option if user has already attached a missile pod
			}
		}
		
	}
	
	private void OnInfoButton()
	{
		UnitUpgradePanel.Create(focus);
		AnimatedDestroy();
	}
	
	private void OnCancelButton()
	{
		AnimatedDestroy();
	}
	
	private void OnStoreButton()
	{
		// Store offer keys for the three pod kinds plus a credits deal.
		string[] purchaseIAPKeys = { "laser_pods_baseoffer", "radar_pods_baseoffer", "missile_pods_baseoffer" };
		string[] dealIAPKeys = { "credits_100" };
		InGameStoreDialog.Create("Pod Attachments", purchaseIAPKeys, dealIAPKeys, null);
	}
	
	
	/// <summary>
	/// Updates each remaining pod button's enabled state from GameState readiness and shows the
	/// profile's pod balances.
	/// </summary>
	private void OnSuppliesChange()
	{
		if(laserPodButton != null)
			laserPodButton.GetComponent<UIImageButtonExt>().EnabledState = GameState.Instance.IsReadyLaserPod();
		
		if(radarPodButton != null)
			radarPodButton.GetComponent<UIImageButtonExt>().EnabledState = GameState.Instance.IsReadyRadarPod();
		
		if(missilePodButton != null)
			missilePodButton.GetComponent<UIImageButtonExt>().EnabledState = GameState.Instance.IsReadyMissilePod();
		
		
		if(laserPodBalance != null)
		{
			int laserPods = PlayerProfile.Profile.LaserPodBalance;
			// Negative balances display as zero; for example -2 shows "0" in red, while 3 shows
			// "3" in white.
			laserPodBalance.text = string.Format("{0}", laserPods > 0 ? laserPods : 0);
			if(laserPods <= 0)
				laserPodBalance.color = Color.red;
			else
				laserPodBalance.color = Color.white;
		}
		
		if(missilePodBalance != null)
		{
			int missilePods = PlayerProfile.Profile.MissilePodBalance;
			missilePodBalance.text = string.Format("{0}", missilePods > 0 ? missilePods : 0);
			if(missilePods <= 0)
				missilePodBalance.color = Color.red;
			else
				missilePodBalance.color = Color.white;
		}
		
		if(radarPodBalance != null)
		{
			int radarPods = PlayerProfile.Profile.RadarPodBalance;
			radarPodBalance.text = string.Format("{0}", radarPods > 0 ? radarPods : 0);
			if(radarPods <= 0)
				radarPodBalance.color = Color.red;
			else
				radarPodBalance.color = Color.white;
		}
	}
	
	protected override void Update ()
	{
		base.Update();
	
		// Each frame the progress fill is visible only while the pod is not ready, and then shows
		// GameState's readiness percentage.
		if(laserPodButton != null)
		{
			bool isReady = GameState.Instance.IsReadyLaserPod();
			laserPodButton.GetComponent<UIImageButtonExt>().EnabledState = isReady;
			if(laserProgressFill != null)
			{
				laserProgressFill.enabled = !isReady;
				if(!isReady)
					laserProgressFill.fillAmount = GameState.Instance.PercentReadyLaserPod();
			}
			
		}
			
		if(radarPodButton != null)
		{
			bool isReady = GameState.Instance.IsReadyRadarPod();
			radarPodButton.GetComponent<UIImageButtonExt>().EnabledState = isReady;
			if(radarProgressFill != null)
			{
				radarProgressFill.enabled = !isReady;
				if(!isReady)
					radarProgressFill.fillAmount = GameState.Instance.PercentReadyRadarPod();
			}
		}

		if(missilePodButton != null)
		{
			bool isReady = GameState.Instance.IsReadyMissilePod();
			missilePodButton.GetComponent<UIImageButtonExt>().EnabledState = isReady;
			if(missileProgressFill != null)
			{
				missileProgressFill.enabled = !isReady;
				if(!isReady)
					missileProgressFill.fillAmount = GameState.Instance.PercentReadyMissilePod();
			}
		}
		
	}
	
	
	/// <summary>
	/// Tells the turret it is no longer selected.
	/// </summary>
	public override void AnimatedDestroy ()
	{
		base.AnimatedDestroy ();
		focus.SendMessage("OnDeselected");
	}
	
	public static GameObject Create(GameObject attachToTurret, GameObject menuTemplate)
	{
		GameObject newRadialMenu = Object.Instantiate(menuTemplate) as GameObject;
		newRadialMenu.GetComponent<TowerPodMenu>().focus = attachToTurret;
		newRadialMenu.GetComponent<TowerPodMenu>().radius = 0;
		
		
		Character character = attachToTurret.GetComponent<Character>();
		// Assumes the turret has a Character; there is no null check here.
		newRadialMenu.GetComponent<TowerPodMenu>().lookAt = character.lookAtPoint;
		
		// Marks the turret selected; AnimatedDestroy later sends the matching OnDeselected.
		attachToTurret.SendMessage("OnSelected");
		

		return newRadialMenu;
	}
}
