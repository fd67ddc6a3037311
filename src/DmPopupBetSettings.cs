/*
 * Popup for picking one of three coin units before entering selectedMachine. The choice lives in
 * selected, which starts at index 2. Start sends the machine and bet to the server when online.
 * Offline, it closes the popup and enters the machine directly through the game manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmPopupBetSettings : JActivity {
	public List<int> bets;
	public List<UILabel> betTexts;
	public UILabel currentBetText;
	public int selectedMachine;
	int selected = 2;

	void Start () {
		// Only the first three entries are used, so bets and betTexts each need at least three.
		for(int i=0; i<3; i++) {
			betTexts[i].text = string.Format("Coin Unit : {0}$", bets[i]);
		}
		currentBetText.text = betTexts[selected].text;
	}
	
	public void OnClick_Close() {
		// Clicks are ignored unless this popup is the current activity.
		if(!isCurrentActive) return;

		JActivityMgr.ins_.PopActivity();
	}
	
	public void OnClick_Start() {
		if(!isCurrentActive) return;
		if(!WebProc.Instance.m_Connected) return;

		// When online, the popup stays open after the request is sent. Offline, it is popped
		// before EnterMachine runs.
		if(GD.Instance.m_OnlineGame) {
			WebProc.Instance.GetComponent<www_MachineIn>().SendMsg(WebProc.E_URL_TYPE.MACHINE_IN, WebProc.Instance.CHANNEL_SELECT_ID,
								                                            UserInfo.Instance.m_UserID, selectedMachine, bets[selected]);
		} else {
			JActivityMgr.ins_.PopActivity();
			Debug.Log(string.Format("DmPopupBetSettings selectedMachine({0}), bet({1}) \n", selectedMachine, bets[selected]));
			DmGameMgr.ins_.EnterMachine(selectedMachine, bets[selected]);
		}
	}
	
	public void OnClick_Bet0() {
		if(!isCurrentActive) return;

		currentBetText.text = betTexts[0].text;
		selected = 0;
	}
	
	public void OnClick_Bet1() {
		if(!isCurrentActive) return;

		currentBetText.text = betTexts[1].text;
		selected = 1;
	}
	
	public void OnClick_Bet2() {
		if(!isCurrentActive) return;

		currentBetText.text = betTexts[2].text;
		selected = 2;
	}
}
