/*
 * Lets the player choose one of three fishing spots, showing the choice by enabling that spot's
 * popup label. On confirmation it saves the choice, sends a channel selection and pushes the
 * lobby. selected is zero-based, and the channel id sent to the server is that index plus one.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmActivitySelectSpot : JActivity 
{
	public List<UILabel> selectedPopups;
	public List<UILabel> spotStates;

	int selected;
	void Start ()
	{
		// LoadPrefs shows the saved spot, and SelectCurrent then re-applies the same index through
		// the normal selection path.
		LoadPrefs();
		SelectCurrent(selected);	
	}

	void OnEnable()
	{
		// Entering spot selection hides the in-game activity's object.
		DmRefs.ins_.inGameActivity.gameObject.SetActive(false);
	}
	
	public void OnClick_Close()
	{
		if(!isCurrentActive)
			return;

		JActivityMgr.ins_.PopActivity();
	}

	public void OnClick_Spot0()
	{
		if(!isCurrentActive)
			return;

		SelectCurrent(0);
	}

	public void OnClick_Spot1()
	{
		if(!isCurrentActive)
			return;

		SelectCurrent(1);
	}

	public void OnClick_Spot2()
	{
		if(!isCurrentActive)
			return;

		SelectCurrent(2);
	}

	public void OnClick_ConfirmSpot()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		Debug.Log("OnClick_ConfirmSpot ");
		DmAppMgr.ins_.userInfo.FishingSpot = selected;
		DmAppMgr.ins_.userInfo.SavePrefs();

		// Spot 0 becomes channel 1 and spot 2 becomes channel 3.
		WebProc.Instance.CHANNEL_SELECT_ID = selected + 1;
		WebProc.Instance.GetComponent<www_ChannelSelect>().SendMsg(WebProc.E_URL_TYPE.CHANNEL_SELECT, UserInfo.Instance.m_UserID, WebProc.Instance.CHANNEL_SELECT_ID );

		JActivityMgr.ins_.PushActivity(DmRefs.ins_.lobbyActivity, JActivityDirection.kCenter);
	}

	/// <summary>
	/// The saved FishingSpot must be a valid index into selectedPopups.
	/// </summary>
	void LoadPrefs()
	{
		foreach(UILabel selectPopup in selectedPopups)
		{
			selectPopup.gameObject.SetActive(false);
		}
		selected = DmAppMgr.ins_.userInfo.FishingSpot;
		selectedPopups[selected].gameObject.SetActive(true);
	}

	void SelectCurrent(int index)
	{
		selected = index;
		foreach(UILabel selectPopup in selectedPopups)
		{
			selectPopup.gameObject.SetActive(false);
		}
		selectedPopups[index].gameObject.SetActive(true);
	}
}
