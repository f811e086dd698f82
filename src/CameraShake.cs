/*
 * Shakes this object's local position and rotation with sums of sine waves that have random
 * directions and frequencies, scaled by intensity. FadeTo sets a linear ramp that Update applies
 * each frame, and the component removes itself once a fade reaches zero.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	public float intensity = 0.1f;

    protected Vector3[] harmonics;
    protected float[] periods;
    protected float elapsedTime;
	protected float intensityTarget;
	protected float intensityDelta;
	
	void Start()
	{
		harmonics = new Vector3[4];
		periods = new float[4];
		for (int i = 0; i < 4; i++)
		{
			harmonics[i] = Vector3.Normalize(Random.insideUnitSphere);
			periods[i] = Random.Range(75f, 200f);
		}
		
		elapsedTime = 0f;
	}
	
    void Update()
	{
        Vector3 position = Vector3.zero;
		// Only the first three harmonics move the position, because the fourth is kept as the
		// rotation axis.
		for (int i = 0; i < 3; i++)
		{
	        position += harmonics[i] * Mathf.Sin(elapsedTime * periods[i]);
		}
		transform.localPosition = 0.25f * intensity * position;
		
        transform.localRotation = Quaternion.AngleAxis(
			Mathf.Sin(elapsedTime * periods[3]) * 0.1f * intensity,
			harmonics[3]);
		
		float delta = Config.ToTimestep(Time.deltaTime);
		elapsedTime += delta;
		if (intensityDelta != 0f)
		{
			intensity += intensityDelta * delta;
			
			bool atTarget = false;
			// The step can pass the target, so it is snapped back to the target and the ramp
			// stops.
			if (intensityDelta > 0f && intensity > intensityTarget)
			{
				atTarget = true;
			}
			else if (intensityDelta < 0f && intensity < intensityTarget)
			{
				atTarget = true;
			}
			
			if (atTarget)
			{
				intensity = intensityTarget;
				intensityDelta = 0f;
				if (intensity == 0f) Destroy(this);
			}
		}
	}
	
	public void FadeTo(float intensityFadeTo, float time)
	{
		// Rate per unit of timestep. For example, fading from 0.1 to 0 over 2 gives -0.05.
		intensityDelta = (intensityFadeTo - intensity) / time;
		intensityTarget = intensityFadeTo;
	}
}
