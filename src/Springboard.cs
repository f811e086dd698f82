using UnityEngine;

public class Springboard : MonoBehaviour {
    public string nextScene;
	// Use this for initialization
	void Start () {
        Application.LoadLevel(nextScene);
	}
	
}
