/*
 * Shows a 0 to 1 value as a row of sprite segments, each lit, half lit or unlit.
 */
using UnityEngine;

public class UIDigitalIndicator : MonoBehaviour
{
	public UISprite[] digits;
	public float indicatorValue = 0.5f;
	
	public Color unlitColor = Color.grey;
	public Color halfLitColor = Color.grey;
	public Color litColor = Color.blue;
	
	public float Value {
		set {
			indicatorValue = value;
			updateDisplay();
		}
	}
	
	void Start()
	{
		updateDisplay();
	}
	
	private void updateDisplay()
	{
		// Each segment covers 1/digits.Length of the range. It is lit above 99% of its share and
		// half lit from 49%, so with 10 segments and a value of 0.35, segments 0 to 2 are lit,
		// segment 3 is half lit and the rest are unlit.
		float digitStep = 1.0f/digits.Length;
		float digitValue = 0.0f;
		for (int i=0; i<digits.Length; i++) {
		    
			if (indicatorValue > digitValue + (0.99f*digitStep)) {
			    digits[i].color = litColor;
			} else if (indicatorValue >= digitValue + (0.49f*digitStep)) {
			    digits[i].color = halfLitColor;
			} else {
			    digits[i].color = unlitColor;
			}
			digitValue += digitStep;
		}
	}
}
