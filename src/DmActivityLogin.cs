/*
 * Login screen driven by a state machine in Update. Start enters kConnect, which spends one frame,
 * sends the DM2016 request, then waits for WebProc to report a connection. With m_AutoLoginFlag
 * set it moves to kAutoLogin, which sends the auto-login request and moves to kNextActivity.
 * Otherwise it retries a pending Facebook login. The guest and Facebook paths act only in
 * kConnect, while connected, and with auto-login off.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using Facebook.Unity;
using AccessToken = Facebook.Unity.AccessToken;

public class DmActivityLogin : JActivity
{
	public bool m_AutoNext;
	
	
	public void OnClick_LoginFacebook()
	{
		GD.SLog ("OnClick_LoginFacebook " );
		DmAppMgr.ins_.LoginFacebook (OnFacebookLoggedIn);
	}
	
	public void OnClick_LoginGoogle()
	{
		GD.DLog ("OnClick_LoginGoogle " );
	}
	
	public void OnClick_LoginGuest()
	{
		GD.DLog ("OnClick_LoginGuest " );
		if (m_LoginState != DmLoginState.kConnect)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		if (m_AutoLoginFlag)
		{
			return;
		}
		WebProc.Instance.GetComponent<www_AutoLogin>().SendAutoLogin(WebProc.E_URL_TYPE.USER_AUTOLOGIN);
		SetLoginState(DmLoginState.kNextActivity);
	}
	
	private bool m_TryFacebookLoginFlag;
	private float m_TryFacebookLoginTime;
	/// <summary>
	/// The flag and time are set before the checks, so if a check fails, Update calls this again
	/// about a second later while still in kConnect. On success it stores the Facebook user id with
	/// an empty password and the device id, and sends an auto-login. Moving to kNextActivity then
	/// stops the retries.
	/// </summary>
	private void OnFacebookLoggedIn () 
	{
		GD.DLog ("try to transit for lobby.");
		GD.SLog ("OnFacebookLoggedIn");
		m_TryFacebookLoginFlag = true;
		m_TryFacebookLoginTime = Time.time;

		if (m_LoginState != DmLoginState.kConnect)
		{
			GD.SLog ("m_LoginState " + m_LoginState);
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			GD.SLog ("m_Connected " + WebProc.Instance.m_Connected);
			return;
		}
		if (m_AutoLoginFlag)
		{
			GD.SLog ("m_AutoLoginFlag " + m_AutoLoginFlag);
			return;
		}

		string userId = DmAppMgr.ins_.resultDictionaryUserId;
		if (string.IsNullOrEmpty (userId))
		{
			GD.SLog ("user_id " );
			return ;
		}
		GD.SLog ("user_id " + userId);

		String deviceId = MyUtil.GetAndroidDeviceID();
		string passPwd = string.Empty;
		UserInfo.Instance.m_UserID = userId;
		UserInfo.Instance.m_UserPwd = passPwd;
		UserInfo.Instance.m_DeviceID = deviceId;
		DmAppMgr.ins_.userInfo.AccountType = DmAccountType.kFacebook;

		// A device id of one character or less stops the login here, after UserInfo has already
		// been filled.
		if (deviceId.Length <= 1)
		{
			GD.SLog("device_id " + deviceId);
			return ;
		}
		GD.SLog("www_AutoLogin user_id : " + userId + " ,device_id : " + deviceId);
		WebProc.Instance.GetComponent<www_AutoLogin>().SendMsg(WebProc.E_URL_TYPE.USER_AUTOLOGIN, userId, passPwd, deviceId, 1);
		SetLoginState(DmLoginState.kNextActivity);
	}

	public float m_NextTimePos = 2;
	public bool m_AutoLoginFlag = true;
	[ReadOnly]
	public DmLoginState m_LoginState = DmLoginState.kNone;
	/// <summary>
	/// Sub-step inside the current state. SetLoginState resets it to 0, and step 0 of each state
	/// only spends a frame.
	/// </summary>
	private int m_ProcessStep = 0;
	void OnEnable ()
	{
		DmGameMgr.ins_.DisableGameScene ();
	}
	
	IEnumerator Start () 
	{
		GD.SLog ("Start()");
		GameObject goLoader = GameObject.FindWithTag ("LOADER");
		if (goLoader != null)
		{
			goLoader.SetActive (false);
		}
		m_ProcessStep = 0;
		SetLoginState (DmLoginState.kConnect);
		m_TryFacebookLoginFlag = false;
		m_TryFacebookLoginTime = 0;

		yield return new WaitForSeconds (m_NextTimePos);
	}
	
	public void SetLoginState(DmLoginState state)
	{
		// Setting the same state again is ignored, so the current sub-step is not reset.
		if (m_LoginState == state)
		{
			return;
		}
		m_LoginState = state;
		m_ProcessStep = 0;
		GD.SLog ("SetLoginState " + state);
	}
	
	void Update()
	{
		switch(m_LoginState)
		{
		case DmLoginState.kNone :
			break;
			
		case DmLoginState.kConnect :
			switch(m_ProcessStep)
			{
			case 0:
				m_ProcessStep++;
				break;
			case 1:
				WebProc.Instance.GetComponent<www_DM2016>().SendMsg(WebProc.E_URL_TYPE.DM2016);
				m_ProcessStep++;
				break;
			case 2:
				if (WebProc.Instance.m_Connected)
				{
					if (m_AutoLoginFlag)
					{
						SetLoginState(DmLoginState.kAutoLogin);
					}
					else
					{
						string userId = DmAppMgr.ins_.resultDictionaryUserId;
						if (!string.IsNullOrEmpty(userId))
						{
							// Each retry resets m_TryFacebookLoginTime, so retries repeat about
							// once a second until the state leaves kConnect.
							if (m_TryFacebookLoginFlag && Time.time - m_TryFacebookLoginTime > 1f)
							{
								GD.SLog("DmLoginState.kConnect auto button");
								OnFacebookLoggedIn();
							}
						}
					}
				}
				break;
			default:
				break;
			}
			break;
			
		case DmLoginState.kMemberJoin :
			break;
			
		case DmLoginState.kAutoLogin :
			switch(m_ProcessStep)
			{
			case 0:
				m_ProcessStep++;
				break;
				
			case 1:
				WebProc.Instance.GetComponent<www_AutoLogin>().SendAutoLogin(WebProc.E_URL_TYPE.USER_AUTOLOGIN);
				SetLoginState(DmLoginState.kNextActivity);
				break;
				
			default:
				break;
			}
			break;
			
		case DmLoginState.kLogin :
			break;
			
		case DmLoginState.kFacebookLogin :
			break;
			
		case DmLoginState.kNextActivity :
			switch(m_ProcessStep)
			{
			case 0:
				m_ProcessStep++;
				break;
				
			case 1:
				break;
				
			default:
				break;
			}
			break;
		}
	}
}
