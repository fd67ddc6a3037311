/*
 * Popup with three input fields. The first field is prefilled with initialId when that is set. OK
 * logs all three values and closes; Cancel just closes.
 */
using UnityEngine;

public class DmPopupGift : JActivity {
	public UIInput[] inputFields;
	public string initialId;

	void OnEnable() {
		if(!string.IsNullOrEmpty(initialId)) {
			inputFields[0].value = initialId;
		}
	}

	public void OnClick_Ok() {
		if(!isCurrentActive) return;
		if(!WebProc.Instance.m_Connected) return;

		Debug.Log(string.Format("{0}, {1}, {2} \n", inputFields[0].value, inputFields[1].value, inputFields[2].value)); 
		JActivityMgr.ins_.PopActivity();

	}
	
	public void OnClick_Cancel() {
		if(!isCurrentActive) return;

		JActivityMgr.ins_.PopActivity();
	}
}
