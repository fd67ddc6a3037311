/*
 * Keeps a stack of windows in activityQueue, with the top window as the last element. Pushing a
 * popup leaves the window below visible and only marks it inactive, while pushing a full window
 * pauses the one below. Popping reverses this and also turns the shared popupBase on or off.
 * LateUpdate turns Escape into pops, or into logout and quit on the last window.
 */
using UnityEngine;
using System.Collections.Generic;

public class JActivityMgr : MonoBehaviour 
{
	public const float WindowTransitionTime = 0.5f;
	private const float BackButtonFrequency = 0.1f;

	public float RefWindowX = 1440f;
	public float RefWindowY = 2560f;

    public GameObject popupBase;
	public static JActivityMgr ins_;
	public List<JActivity> activityQueue = new List<JActivity>(8);
	public bool backButtonEnabled = true;

	/// <summary>
	/// A countdown that throttles Escape handling; because it starts at the full interval, the
	/// first check waits about 0.1 s.
	/// </summary>
	private float backButtonPressedTime = BackButtonFrequency;

	public JActivity GetCurrentActivity()
	{
		if (activityQueue.Count < 1)
			return null;
		JActivity act = activityQueue[activityQueue.Count-1];
		return act;
	}

	void Awake()
	{
		ins_ = this;
	}

	// After every window's own Update, so the Escape that pops a popup is not seen again by the
	// window below in the same frame.
	void LateUpdate()
	{
		// The countdown keeps running while the back button is disabled, so re-enabling it can
		// allow a check on the very next frame.
		this.backButtonPressedTime -= Time.deltaTime;
		if (this.backButtonEnabled == true)
		{
			if (this.backButtonPressedTime < 0)
			{
				// GetKey stays true while the key is held, so holding Escape pops one window per
				// interval, about ten a second.
				if (Input.GetKey(KeyCode.Escape))
				{
					if (activityQueue.Count > 1)
					{
                        // A top window with its own backButtonEnabled off blocks the pop, but the
                        // interval is still reset below.
                        if (activityQueue[activityQueue.Count - 1].backButtonEnabled == true)
                        {
                            UnityEngine.Debug.Log("----------------");
                            this.PopActivity();
                        }
					}
                    else if(activityQueue.Count == 1)
                    {
                        // With only the root window left, Escape logs the user out and quits
                        // instead of popping.
                        WebProc.Instance.GetComponent<www_UserLogout>().SendMsg(WebProc.E_URL_TYPE.USER_LOGOUT, UserInfo.Instance.m_UserID);
                        Application.Quit();
                    }
				}
				this.backButtonPressedTime = BackButtonFrequency;
			}
		}
	}

	public void PushActivity(JActivity activity, JActivityDirection dir)
	{
		UnityEngine.Debug.Log(string.Format("PushActivity {0} \n", activity.name));

		if(activity.isPopup == true)
        {
			ins_.popupBase.SetActive(true);
 
			// 이전 창엔 백버튼키로 잠시 멈추기만 함
			if (activityQueue.Count > 0)
            {
				JActivity currentActivity = activityQueue[activityQueue.Count - 1];
				currentActivity.isCurrentActive = false;	
			}
		}
		else
        {
            ins_.popupBase.SetActive(false);

            // 이전 창 비활성하기
            if (activityQueue.Count > 0)
			{
                JActivity currentActivity = activityQueue[activityQueue.Count - 1];
                currentActivity.OnPauseActivity();
            }
        }

		// 활성 창으로 하기
		activity.OnResumeActivity();
		activity.appearDirection = dir;

		// 창 리스트에 넣기
		activityQueue.Add(activity);
	}

	public void PopActivity()
	{
		// The stack must not be empty; with no windows the index is -1 and the list throws.
		JActivity curAct = activityQueue[activityQueue.Count-1];

        curAct.OnPauseActivity();   // 비활성화 한 담에
        curAct.gameObject.SetActive(false);    // 돌아올떄는 앞 액티비티 없으면 팝업베이스 OFF 해야함

        // popupBase stays shown only when the window left on top is a popup.
        ins_.popupBase.SetActive(activityQueue.Count >= 2 && activityQueue[activityQueue.Count-2].isPopup);
        // A popup leaves the window below it visible, so closing it only marks that window active
        // again; closing a full window resumes the one below, which shows it.
        if (curAct.isPopup == true)
		{
			// 이전 액티비티 활성상태 만들기
			if (activityQueue.Count >= 2)
            {
				JActivity prevAct = activityQueue[activityQueue.Count-2];
				prevAct.isCurrentActive = true;
			}
		}	
		else
        {
			// 이전 창 활성하기
			if (activityQueue.Count >= 2)
            {
				JActivity prevActivity = activityQueue[activityQueue.Count-2];
				prevActivity.OnResumeActivity();
			}
		}

		// 창 리스트 팝백
		activityQueue.RemoveAt(activityQueue.Count-1);

		curAct.OnPopBackActivity();

        // Runs only when the online flag is set. Closing a popup that returns to the lobby sends a
        // connect request for the selected channel, and closing the store this way also raises the
        // lobby's sort count.
        if (GD.Instance.m_OnlineGame == true)
        {
            // 팝업창이 열렸다 닫혔는데 스크린톱 창이면?
            JActivity TopAct = GetCurrentActivity();

            if (TopAct != null)
            {
                if (TopAct != null && curAct.isPopup == true && TopAct == DmRefs.ins_.lobbyActivity)
                {
                    WebProc.Instance.GetComponent<www_MachineAllConnect>().SendMsg(WebProc.E_URL_TYPE.MACHINE_ALL_CONNECT, WebProc.Instance.CHANNEL_SELECT_ID);

                    // 로비에서 클릭해서 들어간 상대 = 소팅 카운트 늘리기
                    if (curAct == DmRefs.ins_.storeActivity)
                        DmRefs.ins_.lobbyActivity.m_MachineSortCount++;
                }
            }
        }
	}

	/// <summary>
	/// Keeps only the top window; the dropped windows are neither paused nor hidden, so any that
	/// are visible stay visible.
	/// </summary>
	public void ClearActivityStackButLast()
	{
		if (activityQueue.Count <= 1)
			return;

		JActivity lastAct = activityQueue[activityQueue.Count-1];
		activityQueue.Clear();
		activityQueue.Add(lastAct);
	}

	/// <summary>
	/// Moves the window one reference width or height past the given side; with the defaults, kLeft
	/// gives (-1440, 0). kCenter and kNone leave the position as it is.
	/// </summary>
	public void PrepareWindowInDirection(RectTransform window, JActivityDirection dir)
	{
		switch(dir)
		{
		case JActivityDirection.kLeft:
			window.anchoredPosition = new Vector2(-RefWindowX, 0f); break;	
		case JActivityDirection.kRight:
			window.anchoredPosition = new Vector2(RefWindowX, 0f); break;	
		case JActivityDirection.kUp:
			window.anchoredPosition = new Vector2(0f, RefWindowY); break;	
		case JActivityDirection.kDown:
			window.anchoredPosition = new Vector2(0f, -RefWindowY); break;	
		}
	}
}
