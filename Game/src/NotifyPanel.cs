using UnityEngine;
using UnityEngine.UI;

/// <summary>A panel that shows a message to the player.</summary>
public class NotifyPanel : MonoBehaviour {
	public Text messageText;

	public void Show(string message) {
		messageText.text = message;
		gameObject.SetActive(true);
	}
}
