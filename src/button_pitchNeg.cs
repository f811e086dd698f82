using UnityEngine;

public class button_pitchNeg : MonoBehaviour {

	public screen_orbitercontrol orbiterControl; 
	Orbiter orbiter; 
	bool isPressed = false; 

	// Use this for initialization
	void Start () {
		orbiter = orbiterControl.orbiter; 	
	}
	
	// Update is called once per frame
	void Update () {
		if(isPressed){
			orbiter.ApplyNegPitchThrust (); 		
		}
	}


	void OnPress( bool _isPressed){		
		isPressed = _isPressed; 
	}

}
