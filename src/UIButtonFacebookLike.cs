/*
 * Records a like status for whichever of the two page ids the button's enum value selects; any
 * other value does nothing.
 */
using UnityEngine;

public class UIButtonFacebookLike : MonoBehaviour {
	public enum PAGE {
		TOWER_RAIDERS     = 0,
		IXBELOR_GAMES  = 1
	}
	public PAGE page;
	
	void OnClick() {
		if (page == PAGE.TOWER_RAIDERS) {
			PlayerProfile.Identity.setLikeStatus(Identity.towerRaidersPageId);
		}
		else if (page == PAGE.IXBELOR_GAMES) {
			PlayerProfile.Identity.setLikeStatus(Identity.ixbelorGamesPageId);
		}
	}

}
