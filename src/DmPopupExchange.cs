/*
 * Popup that moves an entered amount of gift money into game money. On each enable it resets the
 * input to 0 and shows the current gift balance.
 */
using UnityEngine;

public class DmPopupExchange : JActivity {
	public UIInput moneyInput;
	public UILabel giftMoneyText;

	void OnEnable() {
		moneyInput.value = "0";
		giftMoneyText.text = DmAppMgr.ins_.userInfo.GiftMoney.ToString();
	}

	public void OnClick_Close() {
		if(!isCurrentActive) return;

		Debug.Log("DmPopupExchange.Close \n");
		JActivityMgr.ins_.PopActivity();
	}
	
	public void OnClick_Ok() {
		if(!isCurrentActive) return;
		// Nothing happens while disconnected.
		if(!WebProc.Instance.m_Connected) return;

		Debug.Log("DmPopupExchange.Ok \n");
		// The popup closes even when the amount is rejected below.
		JActivityMgr.ins_.PopActivity();

		int amount;
		// Unparsable input leaves amount at 0, which the range check rejects.
		int.TryParse(moneyInput.value, out amount);
		// Only amounts from 1 up to the gift balance are accepted. With 500 gift money, 200
		// becomes +200 game money and -200 gift money. Each change goes to the server as its own
		// message.
		if(0 < amount && amount <= DmAppMgr.ins_.userInfo.GiftMoney) {
			DmAppMgr.ins_.userInfo.GameMoney += amount;
			DmAppMgr.ins_.userInfo.GiftMoney -= amount;

			WebProc.Instance.GetComponent<www_GameMoneyChange>().SendMsg(WebProc.E_URL_TYPE.GAME_MONEY_CHANGE, 
			                                                                            UserInfo.Instance.m_UserID, amount);
			WebProc.Instance.GetComponent<www_GiftMoneyChange>().SendMsg(WebProc.E_URL_TYPE.GIFT_MONEY_CHANGE,
			                                                                            UserInfo.Instance.m_UserID, 
			                                                                            -amount);
			DmRefs.ins_.lobbyActivity.UpdateGameMoney();
		}
	}
	
	void UpdateInfo() {
	}
}
