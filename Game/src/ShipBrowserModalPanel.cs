using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ship browser's message box: a message with Yes/No or OK. The answer goes to the caller's
/// callback as state 1 (Yes or OK) or 0 (No), with the data given to ShowMessage.
/// </summary>
public class ShipBrowserModalPanel : MonoBehaviour {

	public enum DIALOG_MODE { YESNO, OK }

	public Text messageText;
	public Button yesButton;
	public Button noButton;
	public Button okButton;

	object data;
	Action<int, object> callback;
	bool buttonsWired;

	/// <summary>
	/// Hooks the buttons to their handlers the first time a message is shown.
	/// </summary>
	void WireButtons() {
		buttonsWired = true;
		yesButton.onClick.AddListener(YesClicked);
		noButton.onClick.AddListener(NoClicked);
		okButton.onClick.AddListener(OKClicked);
	}

	public void ShowMessage(string message, DIALOG_MODE mode) {
		ShowMessage(message, mode, null, null);
	}

	/// <summary>
	/// A message shown while another is open replaces it; the first one's callback is not called.
	/// </summary>
	public void ShowMessage(string message, DIALOG_MODE mode, object data, Action<int, object> callback) {
		if (!buttonsWired) {
			WireButtons();
		}
		this.data = data;
		this.callback = callback;
		messageText.text = message;
		yesButton.gameObject.SetActive(mode == DIALOG_MODE.YESNO);
		noButton.gameObject.SetActive(mode == DIALOG_MODE.YESNO);
		okButton.gameObject.SetActive(mode == DIALOG_MODE.OK);
		gameObject.SetActive(true);
	}

	public void YesClicked() {
		Close(1);
	}

	public void OKClicked() {
		Close(1);
	}

	public void NoClicked() {
		Close(0);
	}

	/// <summary>
	/// The panel hides before the callback runs, so the callback may show a new message.
	/// </summary>
	void Close(int state) {
		Action<int, object> cb = callback;
		object d = data;
		callback = null;
		data = null;
		gameObject.SetActive(false);
		if (cb != null) {
			cb(state, d);
		}
	}
}
