/*
 * After m_NextTimePos seconds the intro clears the screen log. If m_AutoNext is set and
 * DmRefs.ins_ exists, it then pushes the login activity. InitFacebook starts the Facebook SDK only
 * once, and its callback opens the lobby when the user is already logged in and the login screen
 * otherwise.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;

public class DmActivityIntro : JActivity {

	public delegate void OnFacebookLoggedDelegate ();

	public bool m_AutoNext;
	private bool loggedIn = false;
	public float m_NextTimePos = 2.0f;
	private OnFacebookLoggedDelegate facebookLoginDelegate;

	IEnumerator Start () 
	{
		yield return new WaitForSeconds (m_NextTimePos);

		GD.SLogClear ();
		if (m_AutoNext && DmRefs.ins_ != null) {
			JActivityMgr.ins_.PushActivity (DmRefs.ins_.loginActivity, JActivityDirection.kCenter);
		}
	}

	public void InitFacebook()
	{
		if (!FB.IsInitialized) {
			FB.Init (InitCallback, OnHideUnity);
		}
		else {
			GD.DLog("already Initialized \n");
		}
	}
	private void InitCallback () 
	{
		GD.SLog("FB: InitCallback.");
		if (FB.IsLoggedIn)
		{
			GD.SLog("FB: has logged in Facebook");
			JActivityMgr.ins_.PushActivity (DmRefs.ins_.lobbyActivity, JActivityDirection.kCenter);
		}
		else
		{
			JActivityMgr.ins_.PushActivity (DmRefs.ins_.loginActivity, JActivityDirection.kCenter);
		}
	}
	
	private void OnHideUnity (bool isGameShown) {
		// A time scale of 0 freezes time-scaled updates while the SDK reports the game as hidden.
		Time.timeScale = (isGameShown) ? 1 : 0;
	}
}
