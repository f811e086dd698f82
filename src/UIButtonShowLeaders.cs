/*
 * Holds the definition that SelectPanel assigns, and on click asks PlugIns to show that
 * definition's leaderboard.
 */
using System;
using UnityEngine;

public class UIButtonShowLeaders : MonoBehaviour
{
    [NonSerialized]
	public GameTypeDefinition gameTypeDefinition;  
	
	void OnClick()
	{
	    PlugIns.Instance.showLeaderboard(gameTypeDefinition);
	}
}
