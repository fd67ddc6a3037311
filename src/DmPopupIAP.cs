/*
 * Store popup with an IAP tab and a coupon tab. It also shows only the costume items for the
 * user's current avatar. A purchase reads the avatar and costume from the clicked button and
 * deducts that costume's price locally. It then records the costume, reports the negative change
 * to the server, shows the message popup and refreshes the store.
 */
using UnityEngine;

public class DmPopupIAP : JActivity {
	public int initialTab;
	public GameObject[] tabContents;
	public GameObject[] femaleCostumeItems;

	void OnEnable() {
		SetTabContent(initialTab);
	}

	public void OnClick_Close() {
		if(!isCurrentActive) return;

		JActivityMgr.ins_.PopActivity();
	}
	
	public void OnClick_Purchase() {
		if(!isCurrentActive) return;
		if(!WebProc.Instance.m_Connected) return;

		// UIButton.current is the button whose click invoked this handler. That button must carry
		// a DmPurchaseButton.
		DmPurchaseButton purchaseButton = UIButton.current.GetComponent<DmPurchaseButton>();
		int price = DmAppMgr.ins_.femaleAvatars[purchaseButton.avatarType].priceClothes[purchaseButton.costumeType];

		DmAppMgr.ins_.userInfo.GameMoney -= price;
		DmAppMgr.ins_.userInfo.CostumeType = purchaseButton.costumeType;

		WebProc.Instance.GetComponent<www_GameMoneyChange>().SendMsg(WebProc.E_URL_TYPE.GAME_MONEY_CHANGE,
		                                                                            UserInfo.Instance.m_UserID, -price);
		JActivityMgr.ins_.PushActivity(DmRefs.ins_.messagePopup, JActivityDirection.kCenter);
		DmRefs.ins_.storeActivity.UpdateContent();
	}

	public void SetTabIAP() {
		SetTabContent(0);
	}
	
	public void SetTabCoupon() {
		SetTabContent(1);
	}

	void SetTabContent(int index) {
		// Does nothing unless this popup is the current activity, including when called from
		// OnEnable.
		if(!isCurrentActive) return;

		foreach(GameObject g in tabContents) {
			g.SetActive(false);
		}
		tabContents[index].SetActive(true);

		foreach(GameObject g in femaleCostumeItems) {
			g.SetActive(false);
		}
		
		int currentAvatar = DmAppMgr.ins_.userInfo.AvatarType;
		// AvatarType doubles as the index into femaleCostumeItems.
		femaleCostumeItems[currentAvatar].SetActive(true);
	}

	public void SubmitCouponCode() {
		Debug.Log("SubmitCouponCode \n"); 
		
		JActivityMgr.ins_.PopActivity();
	}
}
