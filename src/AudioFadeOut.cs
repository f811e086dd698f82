/*
 * Sets an AudioSource to maxVolume, lowers it linearly to zero over timeToFade seconds, then stops
 * the source and removes itself. Start never calls Play, so the source must already be playing to
 * be heard.
 */
using UnityEngine;

public class AudioFadeOut : MonoBehaviour {

    public AudioSource source;
    public float maxVolume = 1.0f;
    public float timeToFade = 5.0f;

	// Use this for initialization
	void Start () {
        if (source == null)
            source = GetComponent<AudioSource>();
        if (source != null)
            source.volume = maxVolume;
        else { Destroy(this); enabled = false; }
	}
	
	// Update is called once per frame
	void Update () {
        float v = source.volume;
        v -= Time.deltaTime / timeToFade * maxVolume;
        if (v < 0)
            v = 0;
        source.volume = v;
        if (v <= 0)
        {
            Destroy(this);
            source.Stop();
        }
	}
}
