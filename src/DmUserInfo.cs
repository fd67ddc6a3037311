/*
 * Holds the player's profile as a serialized component: account type, name, current avatar and
 * costume, fishing spot, three money balances and a list of owned avatars. Plain properties read
 * and write the fields, and AddAvatar keeps the current selection and the avatar list in step. The
 * sound flag is the only value persisted, through PlayerPrefs under KEY_SoundEnabled.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DmUserInfo : MonoBehaviour 
{
	/// <summary>
	/// PlayerPrefs key names; only KEY_SoundEnabled is read or written in this class.
	/// </summary>
	public const string  KEY_AccountType = "AccountType";
	public const string  KEY_UseName = "UserName";
	public const string  KEY_AvatarType = "AvatarType";
	public const string  KEY_CostumeType = "CostumeType";
	public const string  KEY_SoundEnabled = "SoundEnabled";

	[SerializeField]
	DmAccountType 	accountType;

	[SerializeField]
	string 			userName;

	// for current character
	[SerializeField]
	int  			avatarType;

	// for current character
	[SerializeField]
	int  			costumeType;

	// fishing field index
	[SerializeField]
	int 			fishingSpot;

	[SerializeField]
	long  			gameMoney;

	[SerializeField]
	long  			giftMoney;

	[SerializeField]
	long  			bonusMoney;

	long 			playPoint1;
	long 			playPoint2;
	long 			playPoint3;
	long 			playGift1;
	long 			playGift2;
	long 			playGift3;

	[SerializeField]
	List<DmAvatarInfo> avatars = new List<DmAvatarInfo> ();

 	/// <summary>
 	/// Starts at 1 (on) until LoadPrefs finds a stored value; 1 means on and any other value off.
 	/// </summary>
 	[SerializeField]
	int 			soundEnabled = 1;


	/// <summary>
	/// Does nothing when no value was stored, so the default and the current audio volume stay as
	/// they are; a stored 1 turns audio on, and any other number, e.g. 0 or 2, turns it off.
	/// </summary>
	public void LoadPrefs()
	{
		if(PlayerPrefs.HasKey(KEY_SoundEnabled))
		{
			soundEnabled = PlayerPrefs.GetInt(KEY_SoundEnabled);
			GD.SLog("LoadPrefs soundEnabled " + soundEnabled.ToString() );

			if(soundEnabled == 1)
				MyAudio.SetAudioSourceVolume(true);				
			else
				MyAudio.SetAudioSourceVolume(false);								
		}
	}

	public void SavePrefs()
	{
		PlayerPrefs.SetInt(KEY_SoundEnabled, soundEnabled);
	}

	public DmAccountType AccountType
	{
		get{
			return this.accountType;
		}
		set{
			this.accountType = value;
		}
	}

	public string UserName
	{
		get{
			return this.userName;
		}
		set{
			this.userName = value;
		}
	}

	public int AvatarType
	{
		get{
			return this.avatarType;
		}
		set{
			this.avatarType = value;
		}
	}

	public int CostumeType
	{
		get{
			return this.costumeType;
		}
		set{
			this.costumeType = value;
		}
	}

	public long GameMoney
	{
		get{
			return this.gameMoney;
		}
		set{
			this.gameMoney = value;
		}
	}

	public long GiftMoney
	{
		get{
			return this.giftMoney;
		}
		set{
			this.giftMoney = value;
		}
	}

	public long BonusMoney
	{
		get{
			return this.bonusMoney;
		}
		set{
			this.bonusMoney = value;
		}
	}


	/// <summary>
	/// With makeCurrent the new avatar also becomes the current avatar type, costume and user name;
	/// the list is updated either way.
	/// </summary>
	public void AddAvatar(int avatarType, int costumeType, string avatarName, bool makeCurrent = true)
	{
		if(makeCurrent)
		{
			this.avatarType = avatarType;
			this.costumeType = costumeType;
			this.userName = avatarName;
		}

		bool found = false;
		foreach(var item in avatars)
		{
			// Matches by avatarType only, so repeated calls with the same type overwrite that
			// entry instead of adding another; e.g. AddAvatar(2,5,"A") then AddAvatar(2,7,"B")
			// leaves a single entry (2,7,"B").
			if(item.avatarType == avatarType)
			{
				item.costumeType = costumeType;
				item.avatarName = avatarName;
				found = true;
				break;
			}
		}
		if(found == false)
			avatars.Add(new DmAvatarInfo(avatarType, costumeType, avatarName));
	}

	public List<DmAvatarInfo> Avatars
	{
		get{
			return this.avatars;
		}
		set{
			this.avatars = value;
		}
	}

	public int FishingSpot
    {
		get {
			return fishingSpot;
		}
		set {
			fishingSpot = value;
		}
    }	

	public int SoundEnabled
    {
		get {
			return soundEnabled;
		}
		// Saves to PlayerPrefs at once but, unlike LoadPrefs, does not change the audio volume.
		set
		{
			soundEnabled = value;

			PlayerPrefs.SetInt(KEY_SoundEnabled, soundEnabled);
		}
    }
}
