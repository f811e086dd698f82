/*
 * A button that destroys itself when leaderboards are not supported and otherwise opens them when
 * clicked.
 */
using System;
using UnityEngine;

public class UIButtonShowLeaderboards : MonoBehaviour
{
	private void Start ()
	{
		if (PlugIns.Instance.leaderboardsSupported () == false) {
			UnityEngine.Object.Destroy (gameObject);
		}
	}
	
	private void OnClick ()
	{
		PlugIns.Instance.showLeaderboards ();
	}
}
