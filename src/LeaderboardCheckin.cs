/*
 * Pops up a leaderboard check-in widget once per session where leaderboards are supported. It
 * tweens in after 3 s, tweens out after 10 more and then destroys itself; a click opens the
 * check-in early.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SocialPlatforms;

public class LeaderboardCheckin : MonoBehaviour {

	void Start () {
		if (PlugIns.Instance.leaderboardsSupported() && !GameType.Instance.playerHasCheckedInSession) {
			StartCoroutine("HideCoroutine");
			// Hidden at zero scale until the coroutine tweens it in.
			transform.localScale = Vector3.zero;
		} else {
			GameObject.Destroy(this.gameObject);
		}
	}


	IEnumerator HideCoroutine () {
		yield return new WaitForSeconds(3);
		// Turn on the widget
		TweenScale.Begin(this.gameObject, 0.4f, Vector3.one);
		// Make note that it has been shown
		GameType.Instance.playerHasCheckedInSession = true;
		// Wait and hide
		yield return new WaitForSeconds(10);
		TweenScale.Begin(this.gameObject, 0.4f, Vector3.zero);
		// Wait and destroy
		yield return new WaitForSeconds(2);
		GameObject.Destroy(this.gameObject);
	}
	
	void OnClick () {
		PlugIns.Instance.showLeaderboardCheckin();
		GameObject.Destroy(this.gameObject);
	}
	
}
