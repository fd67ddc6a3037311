/*
 * Popup that displays the text given to SetMessage and pops itself when closed.
 */
using UnityEngine;

public class DmPopupMessages : JActivity {
	public UILabel messageLabel;
	string message;

	public void SetMessage(string message) {
		messageLabel.text = message;
	}

	public void OnClick_Close() {
		if(!isCurrentActive) return;

		JActivityMgr.ins_.PopActivity();
	}
}
