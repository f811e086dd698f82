/*
 * Toast that fills a star indicator in half-star steps after a short delay and pops each star as
 * it is reached. It then slides the stars down and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class ProgressStarsToast: MonoBehaviour {
    private const float scaleValue = 1.5f;
    
    public UIStarsIndicator starsIndicator;

    public GameObject starRoot;
	public GameObject[] stars;
	[System.NonSerialized]
	public int			starsTimesTwo = 10;

	void Start() {
        StartCoroutine("AnimCoroutine");
	}

	private IEnumerator AnimCoroutine() {
		starsIndicator.Value = 0.0f;

        yield return new WaitForSeconds(0.8f);
		// Values above 10 are capped at five full stars. Example: a value of 5 sets Value to 0.1
		// through 0.5, pops stars 0 and 1 at steps 2 and 4, then pops star 2 at the final half
		// step 5.
		starsTimesTwo = Mathf.Min(starsTimesTwo, 10);
		for (int i = 1; i <= starsTimesTwo; ++i) {
			starsIndicator.Value = (float)i/10.0f;
			if ((i & 1) == 0 || i == starsTimesTwo) {
				stars[(i-1)/2].transform.localScale *= scaleValue;
                TweenScale.Begin(stars[(i-1) / 2], 0.25f, new Vector3(59.0f, 57.0f, 1.0f));
				yield return new WaitForSeconds(0.1f);
			}
		}
	
		yield return new WaitForSeconds(3.0f);

		TweenPosition.Begin(starRoot, 0.33f, new Vector3(0.0f, -120.0f, 0.0f));
		yield return new WaitForSeconds(0.33f);
	
		Destroy(gameObject);
	}

	static public GameObject Create(GameObject template, int starsTimesTwo, Transform attachTo) {
		GameObject go = Instantiate(template) as GameObject;
		
		go.transform.parent = attachTo;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;	

		go.GetComponent<ProgressStarsToast>().starsTimesTwo = starsTimesTwo;
		return go;
	}
}
