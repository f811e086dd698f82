/*
 * Button for one strike team. It is removed at Start if the team is locked, then polled every
 * frame so it can be clicked only when the team is ready and at least one strike mission is left.
 */
using UnityEngine;

public class UIButtonDropShipSelect : MonoBehaviour
{
	public int strikeTeamIndex = 0;
	public UIFilledSprite		progressFill = null;
	
	void Start()
	{
		if (GameState.Instance.StrikeTeams[strikeTeamIndex].IsUnlocked () == false)
		{
			GameObject.Destroy( gameObject );
			return;
		}
		
		SetEnabled( GameState.Instance.StrikeTeams[strikeTeamIndex].IsReady () );
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void SetEnabled( bool ready )
	{

		UIImageButtonExt	button = GetComponent<UIImageButtonExt>();
		button.EnabledState = ready && ( PlayerProfile.Profile.StrikeTeamMissionBalance >= 1 );
		// The fill bar shows only while the team is not ready, and it displays the team's
		// PercentReady as its fill amount.
		progressFill.enabled = !ready;
		if( ready==false )
		{
			progressFill.fillAmount = GameState.Instance.StrikeTeams[strikeTeamIndex].PercentReady;
		}
	}
	
	void Update()
	{
		SetEnabled( GameState.Instance.StrikeTeams[strikeTeamIndex].IsReady () );
	}
	
	void OnClick()
	{
		// The balance is checked again at click time.
		if ( PlayerProfile.Profile.StrikeTeamMissionBalance >= 1 )
		{
			HudInterface.Instance.showStrikeTeamLocate(strikeTeamIndex);
		}
	}
}
