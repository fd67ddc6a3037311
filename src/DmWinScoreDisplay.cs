/*
 * Shows a slot win and counts it off into the module's gift money. When the slot raises
 * OnPlayingWinsBegin, the amount appears in a popup and is reported to the server. After 1.5
 * seconds, Update moves one chunk into giftMoney each frame and plays a sound per step. At zero
 * the popup hides and the slot is told the unskippable win display is done. Gift money is then
 * reconciled with any pending server value.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmWinScoreDisplay : MonoBehaviour {
	public UILabel popupWinCredit;	// Pop up
	public UILabel creditsText;	// neon sign
	public UILabel giftText;
	public UILabel gameMoneyText;
	public AudioSource seCountOff;
	int currentAmount;
	bool counting;
	public DmGameModuleUI moduleUI;

	void OnEnable() {
		// The handler is attached on enable and removed on disable. The module UI and its slot
		// must therefore exist while this is enabled.
		moduleUI = GetComponent<DmGameModuleUI>();
		moduleUI.gameModule.slot.OnPlayingWinsBegin += OnPlayingWinsBegin;
	}

	void OnDisable() {
		moduleUI.gameModule.slot.OnPlayingWinsBegin -= OnPlayingWinsBegin;
	}

	void Update() {
		if(counting) {
			popupWinCredit.text = currentAmount.ToString();
			// The step shrinks as the amount falls. 10050 takes one 100 step to 9950, then 40
			// steps down to 30, then thirty 1 steps to exactly zero.
			if(currentAmount > 10000) {
				moduleUI.gameModule.GameStatus.giftMoney += 100;
				currentAmount -= 100;
			} else if(currentAmount > 40) {
				moduleUI.gameModule.GameStatus.giftMoney += 40;
				currentAmount -= 40;
			} else {
				moduleUI.gameModule.GameStatus.giftMoney += 1;
				currentAmount -= 1;
			}
			giftText.text = JStringUtils.ConvertWithComma(moduleUI.gameModule.GameStatus.giftMoney);
			seCountOff.Play();

			if(currentAmount == 0) {
				counting = false;
				JEventMgr.ins_.AddActiveFlagEvent(popupWinCredit.gameObject, false, 0.8f);
				moduleUI.gameModule.slot.NotifyUnskippablePlayingWinsDone();
				// A synkGiftMoney of -1 means no server value is pending. Otherwise any
				// synkJackpotChange is removed first, and a differing local total is overwritten
				// by the server value. The pending value is then cleared back to -1.
				if(moduleUI.gameModule.GameStatus.synkGiftMoney != -1)
				{
					if( moduleUI.gameModule.GameStatus.synkJackpotChange > 0 )
					{
						moduleUI.gameModule.GameStatus.giftMoney -= moduleUI.gameModule.GameStatus.synkJackpotChange;
						moduleUI.gameModule.GameStatus.synkJackpotChange = 0;
						giftText.text = JStringUtils.ConvertWithComma(moduleUI.gameModule.GameStatus.giftMoney);
					}

					if( moduleUI.gameModule.GameStatus.giftMoney != moduleUI.gameModule.GameStatus.synkGiftMoney)
					{
						GD.DLog("gift synk: giftMoney " +moduleUI.gameModule.GameStatus.giftMoney  + " synkGiftMoney " + moduleUI.gameModule.GameStatus.synkGiftMoney);
						moduleUI.gameModule.GameStatus.giftMoney = moduleUI.gameModule.GameStatus.synkGiftMoney;
						giftText.text = JStringUtils.ConvertWithComma(moduleUI.gameModule.GameStatus.giftMoney);
					}
					moduleUI.gameModule.GameStatus.synkGiftMoney = -1;
				}
			}
		}
	}

	void OnPlayingWinsBegin(int amount, List<JLinesWrapper> lines, List<JSlotWinData> lineResultData) {
		ShowWinCredits(amount);
		
		WebProc.Instance.GetComponent<www_ModuleGiftMoneyChange>().SendMsg(WebProc.E_URL_TYPE.MODULE_GIFT_MONEY_CHANGE,
		                                                                                  WebProc.Instance.CHANNEL_SELECT_ID,UserInfo.Instance.m_UserID,1,
		                                                                                  moduleUI.gameModule.GetModuleIndex(),moduleUI.gameModule.machineIndex,amount);
	}

	void ShowWinCredits(int amount) {
		popupWinCredit.gameObject.SetActive(true);
		popupWinCredit.text = amount.ToString();
		currentAmount = amount;
		// Invoke calls BeginCreditWinCountOff by name after the delay, leaving the full amount on
		// screen meanwhile.
		Invoke("BeginCreditWinCountOff", 1.5f);
	}

	/// <summary>
	/// Replaces the amount still to count off, even mid-count.
	/// </summary>
	public void UpdateWinCredits(int amount) {
		currentAmount = amount;
	}

	void BeginCreditWinCountOff() {
		counting = true;
	}
}
