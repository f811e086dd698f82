using UnityEngine;
using System.Collections;

public class ShowHintsAfterDelay : MonoBehaviour
{
	public float hintInitialDelay;	// how long we wait before showing the hint
	public string[] hintKeys;
	public float hintRetryDelay;	// how long we wait before trying again if showHintAndUnlock returns false
	protected int retryCount = 0;
	
	void Start() {
		StartCoroutine("delayAndShowHint");
	}
	
	
	IEnumerator delayAndShowHint() {
		yield return new WaitForSeconds( hintInitialDelay );
		
		bool hintShown = true;
		while (hintShown) {
			hintShown = false;
			foreach (string hint in hintKeys) {
				hintShown |= PlayerHints.Instance.isHintLocked( hint );
				if (hintShown) {
					while( !PlayerHints.Instance.showHintAndUnlock( hint ) ) {
						yield return new WaitForSeconds( hintRetryDelay );
					}
					yield return new WaitForSeconds( hintRetryDelay );
					break;
				}
			}
		}
	}
}
