/*
 * Plays a toast that shows a campaign star rating dropping by one star. The rating is measured in
 * half-stars out of 10. Create sets starsTimesTwo right after instantiation, and Start, which runs
 * before the first frame, reads it to begin the coroutine.
 */
using System;
using UnityEngine;
using System.Collections;


public class CampaignStarsToast : MonoBehaviour {
	private const float scaleValue = 1.5f;

	public UIStarsIndicator starsIndicator;
	public GameObject starRoot;
	public GameObject[] stars;
	[NonSerialized] public int starsTimesTwo= 8;

	void Start () {
		StartCoroutine("AnimCoroutine");
	}

	IEnumerator AnimCoroutine() {
		// The starting value is one full star higher, capped at 10. For example, starsTimesTwo 6
		// shows 0.8, then 0.6.
		int oldStarsTimesTwo = Mathf.Min(starsTimesTwo + 2, 10);
		starsIndicator.Value = oldStarsTimesTwo  / 10f;
		yield return new WaitForSeconds(0.8f);
		starsIndicator.Value = starsTimesTwo  / 10f;
		// The index picks the star being lost: (8-1)/2 = 3. With the default of 8 the start is 10
		// and the index is 4, so stars needs five entries.
		stars[(oldStarsTimesTwo-1)/2].transform.localScale *= scaleValue;
		TweenScale.Begin(stars[(oldStarsTimesTwo-1)/2], 0.25f, new Vector3(59,57,1));
		yield return new WaitForSeconds(3.0f);
		// After the hold, the root slides down, and the toast is destroyed once the slide's time
		// has passed.
		TweenPosition.Begin(starRoot, 0.33f, new Vector3(0, -120, 0));
		yield return new WaitForSeconds(0.33f);
		Destroy(gameObject);
	}	

	public static GameObject Create (GameObject template, int starsTimesTwo, Transform attachTo)
	{
		GameObject go = Instantiate (template) as GameObject;
		go.transform.parent = attachTo;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		CampaignStarsToast star = go.GetComponent<CampaignStarsToast>();		
		star.starsTimesTwo = starsTimesTwo;
		
		return go;
	}
}
