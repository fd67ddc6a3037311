/*
 * Store popup with IAP and coupon tabs. On each enable it shows initialTab. It switches tabs by
 * deactivating every tabContents entry, then activating the chosen one. A purchase only logs the
 * item index passed by the button. Submitting a coupon logs and closes.
 */
using UnityEngine;

public class DmPopupIAPAll : JActivity {
	public int initialTab;
	public GameObject[] tabContents;
	[SerializeField] DmIAPHandler iapHandler;

	/// <summary>
	/// Ten item identifiers. Their integer values are copied into the serialized fields item_0 to
	/// item_9 below.
	/// </summary>
	public enum IAP_Items {
		kIAP_0,
		kIAP_1,
		kIAP_2,
		kIAP_3,
		kIAP_4,
		kIAP_5,
		kIAP_6,
		kIAP_7,
		kIAP_8,
		kIAP_9, 	
	}
	public IAP_Items itemIndics;

	public int item_0 = (int)IAP_Items.kIAP_0;
	public int item_1 = (int)IAP_Items.kIAP_1;
	public int item_2 = (int)IAP_Items.kIAP_2;
	public int item_3 = (int)IAP_Items.kIAP_3;
	public int item_4 = (int)IAP_Items.kIAP_4;
	public int item_5 = (int)IAP_Items.kIAP_5;
	public int item_6 = (int)IAP_Items.kIAP_6;
	public int item_7 = (int)IAP_Items.kIAP_7;
	public int item_8 = (int)IAP_Items.kIAP_8;
	public int item_9 = (int)IAP_Items.kIAP_9;

	void OnEnable() {
		SetTabContent(initialTab);
	}
	
	public void OnClick_Close() {
		if(!isCurrentActive) return;
		
		JActivityMgr.ins_.PopActivity();
	}
	
	public void OnClick_Purchase(int itemIndex) {
		if(!isCurrentActive) return;
		if(!WebProc.Instance.m_Connected) return;

		Debug.Log("OnClick_Purchase "+itemIndex.ToString());
	}
	
	public void SetTabIAP() {
		SetTabContent(0);
	}
	
	public void SetTabCoupon() {
		SetTabContent(1);
	}
	
	void SetTabContent(int index) {
		if(!isCurrentActive) return;
		
		foreach(GameObject g in tabContents) {
			g.SetActive(false);
		}
		// The index must lie within tabContents. SetTabIAP uses 0 and SetTabCoupon uses 1.
		tabContents[index].SetActive(true);
	}
	
	public void SubmitCouponCode() {
		Debug.Log("SubmitCouponCode \n"); 
		
		JActivityMgr.ins_.PopActivity();
	}
}
