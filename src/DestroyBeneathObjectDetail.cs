/*
 * Removes detail objects below the player's object-detail setting. The object is destroyed when
 * the current level ranks below minActiveSetting; otherwise only this component is removed so it
 * costs nothing afterwards.
 */
using UnityEngine;

public class DestroyBeneathObjectDetail : MonoBehaviour {

	public PlayerOptions.GraphicsObjectDetailValue minActiveSetting = PlayerOptions.GraphicsObjectDetailValue.NAKED;

	// Use this for initialization
	void Start () {
		var currentSetting = GraphicsSettingsApplicator.ObjectDetailValue();
		var currentDetail = ToInt(currentSetting);
		var minActiveDetail = ToInt(minActiveSetting);

		// For example, with minActiveSetting MEDIUM (2) and current LOW (1), the whole object is
		// destroyed.
		if (currentDetail < minActiveDetail)
			Destroy(gameObject);
		else
			Destroy(this);
	}

	/// <summary>
	/// Ranks detail levels from NAKED as 0 to HIGH as 3. Unlisted values rank as 0.
	/// </summary>
	static int ToInt(PlayerOptions.GraphicsObjectDetailValue detailValue) {
		switch(detailValue) {
		case PlayerOptions.GraphicsObjectDetailValue.NAKED:
			return 0;
		case PlayerOptions.GraphicsObjectDetailValue.LOW:
			return 1;
		case PlayerOptions.GraphicsObjectDetailValue.MEDIUM:
			return 2;
		case PlayerOptions.GraphicsObjectDetailValue.HIGH:
			return 3;
		default:
			return 0;
		}
	}
}
