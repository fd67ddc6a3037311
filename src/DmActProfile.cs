/*
 * Shows the player's profile screen: name, a preview of the current avatar and costume, and a list
 * with one slot for each owned avatar. Enabling the screen reads the stored user info and rebuilds
 * the list, and disabling it destroys the list items, so every opening starts from an empty
 * container. The button handlers open the exchange, avatar-selection and gift screens on top of
 * this one through the activity manager.
 */
using UnityEngine;

#pragma warning disable 0114

public class DmActProfile : JActivity
{
	public GameObject[] contents;

	public UILabel userName;
	public UI2DSprite avatarSprite;
	public UI2DSprite costumeSprite;
	public DmAvatarPreview preview;
	public UIInput idForGift;
	public GameObject avatarListItemPrefab;
	public UIGrid avatarListContainer;



    void OnEnable()
    {
        UpdateContent();
    }

    void OnDisable()
    {
        // Clearing the list here stops the next OnEnable from appending a second copy of every
        // slot.
        JTools.DestroyAllChildren(avatarListContainer.gameObject);
    }

	void UpdateContent()
	{
		preview.SetAvatarCostume(DmAppMgr.ins_.userInfo.AvatarType, DmAppMgr.ins_.userInfo.CostumeType);
		userName.text = DmAppMgr.ins_.userInfo.UserName;
		UpdateHistory();
	}

	/// <summary>
	/// Changes only the label and the preview, not the stored user info.
	/// </summary>
	public void SetCurrentAvatar(int avatarType, int costumeType, string avatarName)
	{
		userName.text = avatarName;
		preview.SetAvatarCostume(avatarType, costumeType);
	}	

	public void OnClick_Close()
	{
		// Clicks are ignored unless isCurrentActive is true.
		if(!isCurrentActive)
		{	return;
		}

		JActivityMgr.ins_.PopActivity();
	}

	public void OnClick_GM()
	{
		if (!isCurrentActive) {	return; }
        // The exchange, avatar and gift buttons do nothing while WebProc reports no connection.
        if (!WebProc.Instance.m_Connected) { return; }
        JActivityMgr.ins_.PushActivity(DmRefs.ins_.exchangePopup, JActivityDirection.kCenter);
	}

	public void OnClick_Avatar()
	{
		if(!isCurrentActive) {	return; }
        if (!WebProc.Instance.m_Connected) { return; }
		// Sets up the shared selection screen before pushing it: it pops back here on exit, its
		// back button is shown, and its name field is prefilled with the stored user name.
		DmRefs.ins_.selectCharsActivity.justPopOnExit = true;
		DmRefs.ins_.selectCharsActivity.m_BackButton.gameObject.SetActive(true);
		DmRefs.ins_.selectCharsActivity.userNameInput.text = DmAppMgr.ins_.userInfo.UserName;
		JActivityMgr.ins_.PushActivity(DmRefs.ins_.selectCharsActivity, JActivityDirection.kCenter);	
	}

	public void OnClick_Gift()
	{
		if (!isCurrentActive) {	return; }
        if (!WebProc.Instance.m_Connected) { return; }
		// An empty id field does nothing; otherwise the typed id is handed to the gift popup as
		// its starting value.
		if (!string.IsNullOrEmpty(idForGift.value)) 
		{
			DmRefs.ins_.giftPopup.initialId = idForGift.value;
			JActivityMgr.ins_.PushActivity(DmRefs.ins_.giftPopup, JActivityDirection.kCenter);
		}
	}


	/// <summary>
	/// Appends one slot to the grid for each entry in userInfo.Avatars, so the grid must be empty
	/// first, which OnDisable ensures.
	/// </summary>
	public void UpdateHistory()
	{
		foreach (DmAvatarInfo info in DmAppMgr.ins_.userInfo.Avatars)
		{
			GameObject go = Instantiate(avatarListItemPrefab);
			go.transform.parent = avatarListContainer.transform;
			go.transform.localScale = Vector3.one;

			int avatarType = info.avatarType;
			int costumeType = info.costumeType;
			string avatarName = info.avatarName;

			System.Collections.Generic.List<Sprite> uniform_sprites = null;

			// Costume type 0 selects the underwear sheets and types 1 to 3 select the matching
			// put-on sheet list for that avatar type.
			switch(costumeType)
			{	
			case 0:
				uniform_sprites = DmAppMgr.ins_.femaleAvatars[avatarType].underwearSheets;
				break;

			case 1:
				uniform_sprites = DmAppMgr.ins_.femaleAvatars[avatarType].putonSheets1;
				break;

			case 2:
				uniform_sprites = DmAppMgr.ins_.femaleAvatars[avatarType].putonSheets2;
				break;

			case 3:
				uniform_sprites = DmAppMgr.ins_.femaleAvatars[avatarType].putonSheets3;
				break;
			}
			
			GameObject putOnObj = JTools.FindChildByName(go, "PutOn");
			
			// The first sprite of the chosen sheet list becomes the slot's thumbnail.
			putOnObj.GetComponent<UI2DSprite>().sprite2D = uniform_sprites[0];
			
			// The slot keeps the avatar type, costume and name of its entry.
			DmAvatarInvenSlot invenSlot = go.GetComponent<DmAvatarInvenSlot>();
			invenSlot.avatarType = avatarType;
			invenSlot.costumeType = costumeType;
			invenSlot.avatarName = avatarName;
			
			// Runs after each added slot, so the grid is laid out again on every pass of the loop.
			avatarListContainer.Reposition();
		}
	}
}
