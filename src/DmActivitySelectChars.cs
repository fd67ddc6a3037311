/*
 * Drives a character-selection screen. Picking one of eight fixed slots updates a preview and five
 * info labels, and confirming cleans the typed name, records the avatar locally, sends it to the
 * server and moves on. Each click handler first checks isCurrentActive, and the create and next
 * paths also require WebProc to report a connection. lastSelectedChar is set by SetCurrentChar and
 * is the value sent on creation; OnEnable seeds it from the stored avatar type. justPopOnExit
 * decides whether finishing pops back or pushes the spot-selection screen and requests channel
 * info, and it is cleared afterwards.
 */
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class DmActivitySelectChars : JActivity 
{
	public UIButton	 selectCharButton;
	[ReadOnly]
	public int 		 lastSelectedChar;
	public List<GameObject> females;
	public UIScrollView scrollView;
	public float		scrollDelta;
	public UILabel 		userNameInput;
	public List<UILabel> charInfoLabels;
	public List<DmCharInfo> femaleInfo;
	public GameObject tempAnim;
	public bool justPopOnExit;
	public Transform m_BackButton;


	public DmAvatarPreview preview;

	void Start()
	{
	}

	void OnEnable()
	{
		// Reopening the screen re-syncs the preview and labels to the saved avatar, which discards
		// any earlier pick that was never confirmed.
		SetCurrentChar(DmAppMgr.ins_.userInfo.AvatarType);
	}

	/// <summary>
	/// index must be valid for femaleInfo and for the preview's avatar list. charInfoLabels needs
	/// at least five entries, filled in the order age, job, body size, height, weight.
	/// </summary>
	void SetCurrentChar(int index)
	{
		preview.SetAvatarCostume(index, 0);
		lastSelectedChar = index;
		DmCharInfo info = femaleInfo[index];
		charInfoLabels[0].text = info.age.ToString();
		charInfoLabels[1].text = info.job;
		charInfoLabels[2].text = info.bodySize;
		charInfoLabels[3].text = info.height.ToString();
		charInfoLabels[4].text = info.weight.ToString();
	}

	public void OnClick_Close()
	{
		if(!isCurrentActive)
			return;

		JActivityMgr.ins_.PopActivity();
	}

	public void OnClick_CreateChar()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;
	
		// An empty field does nothing, so no avatar is saved or sent.
		if (!string.IsNullOrEmpty(userNameInput.text))
		{
			// Invalid file-name characters become underscores first. The regex then removes
			// backslashes, slashes, quotes, braces, semicolons, colons, backticks and control
			// characters, and finally the result is trimmed.
			char[] invalidFileChars = Path.GetInvalidFileNameChars();
			for (int i = 0; i < invalidFileChars.Length; i++)
			{
				userNameInput.text = userNameInput.text.Replace(invalidFileChars[i], '_');
			}
			userNameInput.text = Regex.Replace(userNameInput.text, @"[\\/'""\0\n\r\t\b\f\v{};:`]", string.Empty);
			userNameInput.text = userNameInput.text.Trim();

			// preLen is measured after cleanup but before truncation, so a 14-character name keeps
			// its first 10. A name that cleans down to nothing returns without saving.
			int preLen = userNameInput.text.Length;
			if (preLen > 10) {
				userNameInput.text = userNameInput.text.Substring(0, 10);
			}
			if (userNameInput.text.Length < 1 || preLen < 1)
				return;

			DmAppMgr.ins_.userInfo.UserName = userNameInput.text;
			// Costume 0 is used both for the local avatar entry and in the server request.
			DmAppMgr.ins_.userInfo.AddAvatar(lastSelectedChar, 0, userNameInput.text, true);

			WebProc.Instance.GetComponent<www_AvatarCreate>().SendMsg(WebProc.E_URL_TYPE.AVATAR_CREATE, UserInfo.Instance.m_UserID, lastSelectedChar, 0, userNameInput.text);

			GD.DLog("Created user name: " + userNameInput.text + " \n");

			if(justPopOnExit)
			{
				JActivityMgr.ins_.PopActivity();
			}
			else
			{
				JActivityMgr.ins_.PushActivity(DmRefs.ins_.selectSpotActivity, JActivityDirection.kCenter);

				WebProc.Instance.GetComponent<www_ChannelInfo>().SendMsg(WebProc.E_URL_TYPE.CHANNEL_INFO);
			}
			// Cleared so that a later normal visit advances to spot selection, unless a caller
			// sets it again.
			justPopOnExit = false;
			DmRefs.ins_.lobbyActivity.UpdateUserInfo();
		}
	}

	public void OnClick_UpArrow()
	{
		if(!isCurrentActive)
			return;

		scrollView.Scroll(scrollDelta);
	}

	public void OnClick_DownArrow()
	{
		if(!isCurrentActive)
			return;

		scrollView.Scroll(-scrollDelta);
	}

	/// <summary>
	/// Only logs the index; the actual selection goes through the fixed-index handlers below.
	/// </summary>
	public void OnClick_SelectChar(int widgetIndex)
	{
		if(!isCurrentActive)
			return;

		GD.DLog("OnClick_SelectChar " + widgetIndex);
	}

	/// <summary>
	/// There is one handler for each character slot, and each passes a fixed index from 0 to 7.
	/// </summary>
	public void OnClick_SelectChar0()
	{
		if(!isCurrentActive)
			return;

		SetCurrentChar(0);
	}
	public void OnClick_SelectChar1()
	{
		if(!isCurrentActive)
			return;

		SetCurrentChar(1);
	}
	public void OnClick_SelectChar2()
	{
		if(!isCurrentActive)
			return;

		SetCurrentChar(2);
	}
	public void OnClick_SelectChar3()
	{
		if(!isCurrentActive)
			return;

		SetCurrentChar(3);
	}
	public void OnClick_SelectChar4()
	{
		if(!isCurrentActive)
			return;

		SetCurrentChar(4);
	}
	public void OnClick_SelectChar5()
	{
		if(!isCurrentActive)
			return;

		SetCurrentChar(5);
	}
	public void OnClick_SelectChar6()
	{
		if(!isCurrentActive)
			return;

		SetCurrentChar(6);
	}
	public void OnClick_SelectChar7()
	{
		if(!isCurrentActive)
			return;

		SetCurrentChar(7);
	}

	/// <summary>
	/// Uses the same exit routing as after creating a character, but creates and sends nothing
	/// about the avatar.
	/// </summary>
	public void OnClick_Next() {
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;
		if(justPopOnExit) {
			JActivityMgr.ins_.PopActivity();
		}
		else {
			JActivityMgr.ins_.PushActivity(DmRefs.ins_.selectSpotActivity, JActivityDirection.kCenter);
			
			WebProc.Instance.GetComponent<www_ChannelInfo>().SendMsg(WebProc.E_URL_TYPE.CHANNEL_INFO);
		}
		justPopOnExit = false;
	}
}
