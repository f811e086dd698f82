/*
 * A spawnpoint that, when its timeline event fires, hires a civilian at its position, sends it
 * fleeing toward its goal, tags it "Runner", shows its name for ten seconds and queues a HUD
 * message asking the player to cover its escape.
 */
using UnityEngine;

public class CivilianSpawnpoint : Spawnpoint {

	protected override void Spawn(Timeline.TimelineEvent timelineEvent) {
		GameObject hired = AICivilian.Hire(timelineEvent.spawn.name, transform.position, transform.rotation);

		if (hired != null) {
			AICivilian civscript = hired.GetComponent<AICivilian>();
			// Uses StateNoStateChange to set the starting state directly.
			civscript.StateNoStateChange = AICivilian.AI_STATE.FLEE_TO_GOAL;
			hired.tag = "Runner";
			Character character = hired.GetComponent<Character>();
			character.DisplayNameForTenSeconds();
			if (character.unitDisplayName != null)
				HudInterface.Instance.showMessageQueued(string.Format("Cover [8080ff]{0}[-]'s escape from the facility", character.unitDisplayName), HudInterface.MessageInfoColor, 5, 4.0f);
		}
	}

	void OnDrawGizmos() {
		// Draws a translucent cube the size of the transform's scale, so the point is visible in
		// the editor.
		Gizmos.color = new Color(1f, 1f, 1f, 0.25f);
		Gizmos.DrawCube(transform.position, transform.localScale);
	}
}
