/*
 * Represents one inventory slot holding an avatar type, costume and name. Selecting it updates the
 * profile screen and local user info, sends the selection to the server, and refreshes the lobby's
 * user info.
 */
using UnityEngine;

public class DmAvatarInvenSlot : MonoBehaviour 
{
	public int avatarType;
	public int costumeType;
	public string avatarName;

	public void OnClick_Select()
	{
		DmRefs.ins_.profileActivity.SetCurrentAvatar(avatarType, costumeType, avatarName);
		DmAppMgr.ins_.userInfo.AvatarType = avatarType;
		DmAppMgr.ins_.userInfo.CostumeType = costumeType;
		DmAppMgr.ins_.userInfo.UserName = avatarName;

		WebProc.Instance.GetComponent<www_AvatarSelect>().SendMsg(WebProc.E_URL_TYPE.AVATAR_SELECT, UserInfo.Instance.m_UserID, avatarType, costumeType, avatarName);

		DmRefs.ins_.lobbyActivity.UpdateUserInfo();
	}
}
