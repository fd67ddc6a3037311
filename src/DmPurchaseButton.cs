/*
 * Holds the avatar and costume indices a store button buys, read at purchase.
 */
using UnityEngine;

public class DmPurchaseButton : MonoBehaviour {
	public int avatarType;
	public int costumeType;
}
