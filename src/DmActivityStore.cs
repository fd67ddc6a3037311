/*
 * Runs the store screen: it shows the avatar preview, nickname and comma-formatted game money,
 * switches between three tab panels, and routes buttons to the purchase, coupon, gift, profile and
 * avatar-change screens. Handlers check isCurrentActive, and most also require the server
 * connection before acting. currentCategory, set by SetTabContent, tells the slot handlers which
 * tab is shown. Only the clothes tab (0) reacts to slot clicks, previewing costume 1 to 3 for the
 * current avatar. Opening the screen always resets it to the clothes tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmActivityStore : JActivity 
{
	public UIInput 					idForGift;
	public List<UI2DSprite>			clothSprites;
	public List<UILabel>			priceLabels;
	public DmAvatarPreview			preview;
	public UILabel					gameMoney;
	public UILabel					nickNameText;

	public GameObject[]		tabContents;
	int						currentCategory;

	void OnEnable()
	{
		// UpdateContent resets the preview to the saved avatar and costume, which drops any
		// costume previewed by a slot click on an earlier visit.
		SetTabContent(0);
		UpdateContent();
	}

	void OnDisable()
	{

	}

	public void UpdateContent()
	{
		preview.SetAvatarCostume(DmAppMgr.ins_.userInfo.AvatarType, DmAppMgr.ins_.userInfo.CostumeType);
		nickNameText.text = DmAppMgr.ins_.userInfo.UserName;
		gameMoney.text = JStringUtils.ConvertWithComma(DmAppMgr.ins_.userInfo.GameMoney);
	}

	public void OnClick_Close()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		JActivityMgr.ins_.PopActivity();
	}

	public void OnClick_BuyChips()
	{
		if(!isCurrentActive)
			return;
		
		if(!WebProc.Instance.m_Connected)
			return;

		// initialTab picks which tab the shared purchase popup opens on: 0 here, and 1 from the
		// coupon button.
		DmRefs.ins_.iapAllPopup.initialTab = 0;
		JActivityMgr.ins_.PushActivity(DmRefs.ins_.iapAllPopup, JActivityDirection.kCenter);
	}

	public void OnClick_Coupon()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		DmRefs.ins_.iapAllPopup.initialTab = 1;
		JActivityMgr.ins_.PushActivity(DmRefs.ins_.iapAllPopup, JActivityDirection.kCenter);
	}

	public void OnClick_ChangeAvatar()
	{
		if(!isCurrentActive)
			return;
		
		if(!WebProc.Instance.m_Connected)
			return;

		// Setting justPopOnExit makes the character screen pop back here after a pick instead of
		// advancing to spot selection, and its back button is shown for this route.
		DmRefs.ins_.selectCharsActivity.justPopOnExit = true;
		DmRefs.ins_.selectCharsActivity.m_BackButton.gameObject.SetActive(true);
		JActivityMgr.ins_.PushActivity(DmRefs.ins_.selectCharsActivity, JActivityDirection.kCenter);
	}


	public void OnClick_Profile()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		JActivityMgr.ins_.PushActivity(DmRefs.ins_.profileActivity, JActivityDirection.kCenter);
	}

	public void OnClick_Buy()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		JActivityMgr.ins_.PushActivity(DmRefs.ins_.iapPopup, JActivityDirection.kCenter);		
	}

	public void OnClick_ShowCoupon()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		JActivityMgr.ins_.PushActivity(DmRefs.ins_.iapPopup, JActivityDirection.kCenter);
	}

	public void OnClick_Clothes()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		SetTabContent(0);
	}

	public void OnClick_Expendable()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		SetTabContent(1);
	}

	public void OnClick_Jewelry()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		SetTabContent(2);
	}

	public void OnClick_Slot0()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;
		// Slot n previews costume n + 1, which matches UpdateClothes putting clothes[i] in slot i
		// - 1.
		switch(currentCategory)
		{
		case 0:
		{
			preview.SetAvatarCostume(DmAppMgr.ins_.userInfo.AvatarType, 1);
		}
		break;
		}
	}

	public void OnClick_Slot1()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		int avatarType = DmAppMgr.ins_.userInfo.AvatarType;
		switch(currentCategory)
		{
		case 0:
		{
			// Costume 2 is only previewed when the avatar has at least three clothes entries
			// (indices 0 to 2).
			if(DmAppMgr.ins_.femaleAvatars[avatarType].clothes.Count>=3)
			{
				preview.SetAvatarCostume(DmAppMgr.ins_.userInfo.AvatarType, 2);
			}
		}
		break;
		}
	}

	public void OnClick_Slot2()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;

		int avatarType = DmAppMgr.ins_.userInfo.AvatarType;
		switch(currentCategory)
		{
		case 0:
		{
			// Costume 3 is only previewed when the avatar has at least four clothes entries.
			if(DmAppMgr.ins_.femaleAvatars[avatarType].clothes.Count>=4)
			{
				preview.SetAvatarCostume(DmAppMgr.ins_.userInfo.AvatarType, 3);
			}
		}
		break;
		}
	}

	public void OnClick_Gift()
	{
		if(!isCurrentActive)
			return;

		if(!WebProc.Instance.m_Connected)
			return;
		
		// An empty recipient id does nothing. Otherwise the id becomes the gift popup's starting
		// id.
		if(!string.IsNullOrEmpty(idForGift.value))
		{
			DmRefs.ins_.giftPopup.initialId = idForGift.value;
			JActivityMgr.ins_.PushActivity(DmRefs.ins_.giftPopup, JActivityDirection.kCenter);
		}
	}

	/// <summary>
	/// index must be within tabContents. Every panel is hidden first, so only the chosen one stays
	/// visible. Indices 1 and 2 call fill methods whose bodies are empty.
	/// </summary>
	void SetTabContent(int index)
	{
		currentCategory = index;
		foreach(GameObject tabContent in tabContents)
		{
			tabContent.SetActive(false);
		}
		tabContents[index].SetActive(true);
		int avatarType = DmAppMgr.ins_.userInfo.AvatarType;
		switch(index)
		{
		case 0:
			UpdateClothes(avatarType);
			break;
		case 1:
			UpdateExpendables(avatarType);
			break;
		case 2:
			UpdateJewelry(avatarType);
			break;
		}
	}

	/// <summary>
	/// Sprite i and its price priceClothes[i] go to slot i - 1; with 4 clothes, slots 0 to 2 are
	/// filled.
	/// </summary>
	void UpdateClothes(int avatarIndex)
	{
		// All sprites are cleared and all prices hidden first, so slots beyond this avatar's
		// clothes stay empty. Entry 0 is never shown.
		List<Sprite>	clothes = DmAppMgr.ins_.femaleAvatars[avatarIndex].clothes;
		foreach (UI2DSprite clothSprite in clothSprites) 
		{
			clothSprite.sprite2D = null;
		}
		foreach (UILabel priceLabel in priceLabels) 
		{
			priceLabel.gameObject.SetActive(false);
		}

		for (int i = 1; i < clothes.Count; ++i) 
		{
			clothSprites[i - 1].sprite2D = clothes[i];
			// priceClothes must have at least as many entries as clothes, because it is indexed
			// with the same i.
			int priceClothes = DmAppMgr.ins_.femaleAvatars[avatarIndex].priceClothes[i];
			priceLabels[i - 1].gameObject.SetActive(true);
			priceLabels[i - 1].text = string.Format("{0} CHIPS", JStringUtils.ConvertWithComma(priceClothes));
		}
	}

	void UpdateExpendables(int avatarIndex)
	{

	}

	void UpdateJewelry(int avatarIndex)
	{

	}
}
