/*
 * Build button inside a TowerBuildMenu that buys a unit from a character template. Start takes the
 * template's unitValue as the cost and removes the button's parent when the template's upgrade is
 * not unlocked. The button stays enabled while the resource balance reaches the cost. Clicking
 * purchases the unit at the site's Attach child, marks the BuildSite occupied and hides the build
 * menu.
 */
using UnityEngine;

public class UIButtonBuildCharacter : MonoBehaviour
{
    public GameObject characterTemplateToBuild;
    public TowerBuildMenu buildMenu;

    private float cost;
    private UIImageButtonExt imageButton;


    private void Start()
    {
        imageButton = GetComponent<UIImageButtonExt>();

        Character charTemplate = characterTemplateToBuild.GetComponent<Character>();
        if (charTemplate != null)
        {
			cost = charTemplate.unitValue;
			if(!string.IsNullOrEmpty(charTemplate.upgradeUnlockKey) && !PlayerProfile.Profile.IsUpgradeUnlocked(charTemplate.upgradeUnlockKey, charTemplate.upgradeUnlockValue))
			{
				Destroy(transform.parent.gameObject);
				// Returning skips the enabled-state update for a button being removed.
				return;
			}
        }

        UpdateEnabledState(GameState.Instance.ResourceBalance);
    }

    private void OnEnable()
    { GameState.Instance.ResourceCountChanged += UpdateEnabledState; }

    private void OnDisable()
    { GameState.Instance.ResourceCountChanged -= UpdateEnabledState; }

    private void UpdateEnabledState(float newResourceValue)
    {
        if (imageButton != null) {
            imageButton.EnabledState = (newResourceValue >= cost);
		}
	}

	private void OnClick()
	{
		GameObject newCharacter = GameState.Instance.purchasePlayerUnit(characterTemplateToBuild, 
														buildMenu.focus.transform.FindChild("Attach"));
		
		if(newCharacter != null)
		{
			BuildSite site = buildMenu.focus.GetComponent<BuildSite>();
			if(site != null)
			{
				site.onOccupy(newCharacter);
			}
		}
		
		HudInterface.Instance.hideBuildMenu();
	}
}
