/*
 * On a new game, hires a civilian from the named prefab at this spot's position and rotation.
 */
using UnityEngine;

public class SpawnCharacter : MonoBehaviour
{
	public string prefabToSpawn;
	public Team team;

	public void OnNewGame()
	{
		AICivilian.Hire(prefabToSpawn, transform.position, transform.rotation);
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f,1f,1f,0.25f);
		Gizmos.DrawCube(transform.position, transform.localScale);
	}
}
