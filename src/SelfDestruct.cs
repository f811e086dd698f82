/*
 * Destroys its game object a set number of seconds after Start, using a coroutine.
 */
using UnityEngine;
using System.Collections;

public class SelfDestruct : MonoBehaviour 
{
	public float TimeUntilDestruction = 1.0f;

	// Use this for initialization
	void Start () 
	{
		StartCoroutine("SelfDestructWait");
	}

	IEnumerator SelfDestructWait() {
	    yield return new WaitForSeconds(TimeUntilDestruction);
	    Destroy(this.gameObject);
	}
}
