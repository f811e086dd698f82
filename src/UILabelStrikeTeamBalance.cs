/*
 * Writes the player's strike mission balance once, when Start runs, into the UILabel on the same
 * object.
 */
using UnityEngine;

public class UILabelStrikeTeamBalance : MonoBehaviour
{
	void Start()
	{
		Refresh ();
	}
	
	void Refresh ()
	{
		UILabel	balanceLabel = GetComponent<UILabel>();
		
		if ( balanceLabel != null )
		{
			balanceLabel.text = PlayerProfile.Profile.StrikeTeamMissionBalance.ToString ();
		}
	}
}
