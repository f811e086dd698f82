/*
 * Holds serializable data for one tutorial step, edited in the Unity inspector: its display text,
 * when it begins, what it does and what ends it, plus three timing values. The class has no logic
 * of its own.
 */
using UnityEngine;

[System.Serializable]
public class TutorialStep {
	/// <summary>
	/// Unity stores enum fields by their integer value, so inserting or reordering members changes
	/// what existing step assets mean. Add new members at the end.
	/// </summary>
	public enum EntryTrigger
	{
		NONE,
		DELAY_TIME,
		WAVE2,
		WAVE3,
	};
	
	public enum ExitTrigger
	{
		NONE,
		CAMERA_PAN,
		CAMERA_ZOOM,
		CAMERA_ANGLE,
		RECRUIT_MENU,
		RECRUIT_CRATE,
		RECRUIT_HOME,
		BUILDSITE_MENU,
		MINIGUN1_BUILD,
		MINIGUN2_BUILD,
		CANNON1_BUILD,
		LASER1_BUILD,
		LASERPOD_BUILD,
		RADARPOD_BUILD,
		MISSILEPOD_BUILD,
		COMMANDTOWER_BUILD,
		BORESIGHTED
	};
	
	public enum TutorialAction
	{
		NONE,
		BLOCK_INPUT,
		DISPLAY_INFO,
		BLOCK_SELECTIONS,
		BLOCK_BUILDSITES,
		SHOW_RECRUIT,
		SHOW_CRATE,
		SHOW_BUILDSITE,
		SHOW_MINIGUN_BUTTON,
		GIVE_25_RES,
		START_GAME,
		SHOW_CRATE_NEAR_COMMAND,
		SHOW_BUILDSITE2,
		GIVE_PODS
	};
	
	
	public string title;
	public string objectiveText;
	public string objectiveInfo;
	public string stepText;
	public EntryTrigger stepEntryTrigger;
	public TutorialAction stepAction;
	public ExitTrigger stepExitTrigger;
	
	
	public float delayTime;
	public float deadmanTime;
	public float cooldownTime;
}
