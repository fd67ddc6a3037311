/*
 * Popup that only closes itself when it is the current activity.
 */
using UnityEngine;

public class DmPopupTopUsers : JActivity {
	
	public void OnClick_Close() {
		if(!isCurrentActive) return;
		
		JActivityMgr.ins_.PopActivity();
	}

}
