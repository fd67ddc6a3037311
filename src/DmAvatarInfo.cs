/*
 * Holds one serializable avatar record, an avatar type, a costume type and a name, set field by
 * field or through the three-argument constructor.
 */
using UnityEngine;

[System.Serializable]
public class DmAvatarInfo {

	public int avatarType;
    public int costumeType;
    public string avatarName;

    public DmAvatarInfo()
    {

    }

    public DmAvatarInfo(int avatarType, int costumeType, string avatarName)
    {
        this.avatarType = avatarType;
        this.costumeType = costumeType;
        this.avatarName = avatarName;
    }
}
