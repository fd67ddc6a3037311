using UnityEngine;

public partial class DmFishingGame2
{
	/// <summary>
	/// Shows the caught fish's info text of its type where it was caught, with the number fading out.
	/// </summary>
	public void ShowFishInfo(Vector3 position, DmFishType type, int number)
	{
		GameObject info = Instantiate(this.fishInfoPrefabs[(int)type], this.fishContainer);
		DmFishingBonus bonus = info.GetComponent<DmFishingBonus>();
		if (bonus != null)
			bonus.SetNumber(number, position);
		else
			info.transform.position = position;
		Destroy(info, 1.2f);
	}
}
