/*
 * Fades an AudioSource from silence up to maxVolume over timeToFade seconds, then removes itself.
 * The volume rises linearly: maxVolume 1 with timeToFade 5 adds 0.2 per second.
 */
using UnityEngine;

public class AudioFadeIn : MonoBehaviour {

    public AudioSource source;
    public float maxVolume = 1.0f;
    public float timeToFade = 5.0f;

	// Use this for initialization
	void Start () {
        if (source == null)
            source = GetComponent<AudioSource>();
        if (source != null)
        {
            source.volume = 0;
            source.Play();
        }
        else { Destroy(this); enabled = false; }
	}
	
	// Update is called once per frame
	void Update () {
        float v = source.volume;
        v += Time.deltaTime / timeToFade * maxVolume;
        if (v > maxVolume)
            v = maxVolume;
        source.volume = v;
        if (v >= maxVolume)
            Destroy(this);
	}
}
