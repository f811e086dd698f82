/*
 * Sets the scalps label text with a pop: it jumps to scale 32 and grey, then tweens to 26 and
 * white over half a second.
 */
using UnityEngine;

public class ScalpsWidget : MonoBehaviour {

    public UILabel scalpsLabel;

    public void updateScalpsText(string newText)
    {
		scalpsLabel.transform.localScale = new Vector3(32, 32, 32);
		TweenScale.Begin(scalpsLabel.gameObject, .5f, new Vector3(26, 26, 26));
		scalpsLabel.color = Color.grey;
		TweenColor.Begin(scalpsLabel.gameObject, .5f, Color.white);
		scalpsLabel.text = newText;
    }
}
