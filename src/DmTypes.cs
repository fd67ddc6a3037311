public enum DmLoginState
{
	kNone,
	kConnect,
	kMemberJoin,
	kAutoLogin,
	kLogin,
	kFacebookLogin,
	kNextActivity,
}

public enum DmAccountType
{
	kGuest = 0,
	kFacebook = 1,
}

public enum DmFishType
{
	kNormal,
	kSpin,
	kGift,
	kLost,
}

/// <summary>
/// Indexes DmSlotGame.symptoms.
/// </summary>
public enum DmSymptomType
{
	kBubble,
	kGoldfishes,
	kCrabs,
	kMinnows,
	kGoldCarps,
}

public enum DmSymptomState
{
	kDay,
	kNight,
}

/// <summary>
/// The gift fish of a machine; pay 0 means not rolled yet.
/// </summary>
public class DmGiftFishInfo
{
	public int pay;
	public string length;
}
