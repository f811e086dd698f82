/*
 * Raises an AudioSource's pitch by maxPitch/timeToFade per second until it reaches maxPitch, then
 * removes itself. Example: going from 0 to 1 with timeToFade 5 takes five seconds, and a higher
 * starting pitch finishes sooner.
 */
using UnityEngine;

public class AudioPitchUp : MonoBehaviour {

    public AudioSource source;
    public float maxPitch = 1.0f;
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
        v += Time.deltaTime / timeToFade * maxPitch;
        if (v > maxPitch)
            v = maxPitch;
        source.pitch = v;
        if (v >= maxPitch)
            Destroy(this);
	}
}
