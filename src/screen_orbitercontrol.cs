using UnityEngine;

public class screen_orbitercontrol : MonoBehaviour {

	public Orbiter orbiter;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
