/*
 * Freezes game time while the pause dialog is enabled and restores normal speed when it is
 * disabled.
 */
using UnityEngine;

public class PauseDialog : MonoBehaviour
{
	void OnEnable()
	{
		Time.timeScale = 0;
	}
	
	void OnDisable()
	{
		Time.timeScale = 1;	
	}	
}
