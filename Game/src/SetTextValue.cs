/*
 * Writes numbers into the Text component on the same object and does nothing when none is
 * attached; one method shows a rounded percentage, another passes a slider value through the game
 * controls first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTextValue : MonoBehaviour {

	public SetTextValue() {}
	public void SetText(float value) {
		Text textField = GetComponent<Text>();
		if (textField != null) {
			textField.text = value.ToString();
		}
	}

	public void SetText(int value) {
		Text textField = GetComponent<Text>();
		if (textField != null) {
			textField.text = value.ToString();
		}
	}
	public void SetTextPercent(float value) {
		Text textField = GetComponent<Text>();
		if (textField != null) {
			// Rounds after scaling, so 0.256 becomes 25.6, then 26, shown as "26%".
			textField.text = Mathf.RoundToInt(value * 100) + "%";
		}
	}

	public void SetTextForBrushSize(float value) {
		if (GameSpace.instance != null) {
			var gameControls = GameSpace.instance.gameControls;
			if (gameControls != null) {
				// The cast drops the fraction, so 3.9 becomes 3 before adjustment.
				int newSize = gameControls.GetAdjustedFieldSize((int)value);
				SetText(newSize + 1);
			}
		}
	}

}
