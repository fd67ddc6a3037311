/*
 * Declares empty notification message types and a MonoBehaviour holding one callback field per
 * type, a static instance field and a dispatch method taking a short category and a Thrift
 * message.
 */
using UnityEngine;
using System;
using Thrift.Transport;
using Thrift.Protocol;

public class NtfAddUser
{
}

public class NtfMyUserInfo
{
}

public class NtfRoomOption
{
}

public class NtfStartGame
{
}

public class DmNetMessageHandler : MonoBehaviour
{
	Action<NtfAddUser>		ntfAddUser;
	Action<NtfMyUserInfo>	ntfMyUserInfo;
	Action<NtfRoomOption>	ntfRoomOption;
	Action<NtfStartGame>	ntfStartGame;

	public static DmNetMessageHandler ins_;

	void ProcessMessages(short category, TBase thriftMessage)
	{
    }
}
