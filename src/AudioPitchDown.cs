/*
 * Lowers an AudioSource's pitch by 1/timeToFade per second until it reaches minPitch, then removes
 * itself. The rate does not depend on the target: going from pitch 1 to 0 with timeToFade 5 takes
 * five seconds.
 */
using UnityEngine;

public class AudioPitchDown : MonoBehaviour {

    public AudioSource source;
    public float minPitch = 0;
    public float timeToFade = 5.0f;

	// Use this for initialization
	void Start () {
        if (source == null)
            source = GetComponent<AudioSource>();
        if (source != null)
        {
        }
        else { Destroy(this); enabled = false; }
	}
	
	// Update is called once per frame
	void Update () {
        float v = source.pitch;
        v -= Time.deltaTime / timeToFade;
        if (v < minPitch)
            v = minPitch;
        source.pitch = v;
        if (v <= minPitch)
            Destroy(this);
	}
}
