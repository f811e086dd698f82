/*
 * Radial menu for a turret offering an upgrade, a boresight toggle and a "more" button that
 * switches to TowerPodMenu. Start removes the upgrade button when the Character's upgrade cost is
 * not positive; otherwise it labels the button with the cost and enables it only while the floored
 * resource balance covers that cost. The boresight button is removed or reskinned according to
 * what the turret allows. Resource-count events keep the upgrade button's state current while the
 * menu is enabled.
 */
using UnityEngine;

public class TowerUpgradeMenu : RadialMenu
{
	public UIImageButtonExt upgradeButton;
	public GameObject confirmPanelTemplate;
	public GameObject podMenuTemplate;
	public UIButtonDelegate moreMenuButton;
	public UIButtonDelegate boresightToggleButton;
	
	[System.NonSerialized]
	public GameObject focus;
	
	[System.NonSerialized]
	public int upgradeCost;
	
	protected override void Start ()
	{
		base.Start ();
		
		BaseTurret turret = focus.GetComponent<BaseTurret>();
		Character character = focus.GetComponent<Character>();

		upgradeCost = character.UpgradeCost;
		// A cost of zero or less means the turret has no further upgrade.
		bool canUpgrade = (upgradeCost > 0);
	
		if(canUpgrade)
		{
			UILabel costLabel = upgradeButton.gameObject.GetComponentInChildren<UILabel>();
			costLabel.text = string.Format("{0}", upgradeCost);
			// Sets the initial enabled state from the current balance before any change event
			// fires.
			OnResourceValueChange(GameState.Instance.ResourceBalance);
		}
		else
		{
			Destroy (upgradeButton.gameObject);
		}
		
		if(boresightToggleButton != null)
		{
			// if there is not a way to affect boresight mode then we should simply remove the button
			if(!turret.boresightCanBeEnabled && !turret.boresightCanBeDisabled)
			{
				Destroy(boresightToggleButton.transform.parent.gameObject);
			}
			else if(turret.boresightCanBeEnabled)
			{
				UIImageButton imgBtn = boresightToggleButton.GetComponent<UIImageButton>();
				if(imgBtn != null)
				{
					imgBtn.normalSprite = "boreSightON_n";
					imgBtn.hoverSprite = "boreSightON_i";
					imgBtn.pressedSprite = "boreSightON_d";
				}
			}
			else if(turret.boresightCanBeDisabled)
			{
				UIImageButton imgBtn = boresightToggleButton.GetComponent<UIImageButton>();
				if(imgBtn != null)
				{
					imgBtn.normalSprite = "boreSightOFF_n";
					imgBtn.hoverSprite = "boreSightOFF_i";
					imgBtn.pressedSprite = "boreSightOFF_d";
				}
			}
		}
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		GameState.Instance.ResourceCountChanged += OnResourceValueChange;
		if(moreMenuButton != null)
		{
			moreMenuButton.OnClickEvent += OnMoreMenu;
		}
		
		if(boresightToggleButton != null)
		{
			boresightToggleButton.OnClickEvent += OnBoresightButton;
		}
		
	}
	
	private void OnDisable()
	{
		GameState.Instance.ResourceCountChanged -= OnResourceValueChange;
		if(moreMenuButton != null)
		{
			moreMenuButton.OnClickEvent -= OnMoreMenu;
		}
		if(boresightToggleButton != null)
		{
			boresightToggleButton.OnClickEvent -= OnBoresightButton;
		}
	}
	
	private void OnResourceValueChange(float newResources)
	{
		if (upgradeButton != null) {
			// The balance is floored before comparing; for example 99.7 becomes 99, which fails a
			// cost of 100.
			upgradeButton.EnabledState = (Mathf.FloorToInt (newResources) >= upgradeCost);
		}
	}
	
	protected override void Update ()
	{
		base.Update();
	}
	
	public override void AnimatedDestroy ()
	{
		base.AnimatedDestroy ();
		focus.SendMessage("OnDeselected");
	}
	
	/// <summary>
	/// Closes via base.AnimatedDestroy, skipping this class's override, so OnDeselected is not sent
	/// while the turret passes to the new pod menu, whose Create sends OnSelected.
	/// </summary>
	public void OnMoreMenu()
	{
		Transform parent = transform.parent;
		base.AnimatedDestroy();
        GameObject newTowerPodMenu = TowerPodMenu.Create(focus, podMenuTemplate);
		// The pod menu takes this menu's parent with an identity local transform, so it appears in
		// the same place.
		newTowerPodMenu.transform.parent = parent;
		newTowerPodMenu.transform.localPosition = Vector3.zero;
		newTowerPodMenu.transform.localRotation = Quaternion.identity;
        newTowerPodMenu.transform.localScale = Vector3.one;
		

	}
	
	public void OnBoresightButton()
	{
		if(focus != null)
		{
			BaseTurret turret = focus.GetComponent<BaseTurret>();
			if(turret != null)
			{
				// Enabling boresight also creates a BoresightLocate for the turret; disabling
				// sends OnDeselected directly because the close below uses the base method.
				if(turret.boresightCanBeEnabled)
				{
					turret.setBoresightMode(true);
					BoresightLocate.Create(focus);
				}
				else if(turret.boresightCanBeDisabled)
				{
					turret.setBoresightMode(false);
					focus.SendMessage("OnDeselected");
				}
			}
		}
		
		base.AnimatedDestroy();
	}
	
	/// <summary>
	/// Assumes the turret has a Character for its look-at point, then marks the turret selected.
	/// </summary>
	public static GameObject Create(GameObject attachToTurret, GameObject menuTemplate)
	{
		GameObject newRadialMenu = Object.Instantiate(menuTemplate) as GameObject;
		newRadialMenu.GetComponent<TowerUpgradeMenu>().focus = attachToTurret;
		newRadialMenu.GetComponent<TowerUpgradeMenu>().radius = 0;
		
		Character character = attachToTurret.GetComponent<Character>();
		newRadialMenu.GetComponent<TowerUpgradeMenu>().lookAt = character.lookAtPoint;
		
		attachToTurret.SendMessage("OnSelected");
		
		return newRadialMenu;
	}
}
