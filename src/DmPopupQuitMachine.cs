/*
 * Confirmation popup for leaving a machine that still has spins. ShowPopup fills in the message
 * and pushes the popup centered.
 */
using UnityEngine;

public class DmPopupQuitMachine : JActivity {
	public UILabel message;

	public void ShowPopup(int machine) {
		// Machine is zero-based, so index 0 is shown as machine(1).
		message.text = string.Format("This machine({0}) has still have spins.  Would you want to quit anyway?", machine+1);
		JActivityMgr.ins_.PushActivity(this, JActivityDirection.kCenter);
	}

	public void OnClick_Ok() {
		if(!isCurrentActive) return;

		Debug.Log(string.Format("DmPopupQuitMachine Shutdown ({0})", DmGameMgr.ins_.GetCurrentGameModule().machineIndex));
		// The machine is quit before returning to the lobby, and the popup is popped last.
		DmGameMgr.ins_.QuitMachine();
		DmGameMgr.ins_.ReturnToLobby();

		JActivityMgr.ins_.PopActivity();
	}
	
	public void OnClick_Cancel() {
		if(!isCurrentActive) return;

		JActivityMgr.ins_.PopActivity();
		DmRefs.ins_.lobbyActivity.gameObject.SetActive(false);
	}
}
