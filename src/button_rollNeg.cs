using UnityEngine;

public class button_rollNeg : MonoBehaviour {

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
			orbiter.ApplyNegRollThrust (); 		
		}
	}


	void OnPress( bool _isPressed){		
		isPressed = _isPressed; 
	}

}
