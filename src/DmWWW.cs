/*
 * Seven MonoBehaviour request handlers each pair a SendMsg, which builds a string dictionary of
 * parameters and passes it to WebProc.Instance.Send with the class's own OnHttpRequest as
 * callback, with a RecvMsg that applies the reply. When a reply arrives, OnHttpRequest checks it
 * with WebProc.Instance.CheckRecvData, passes the body through WGD.MBDMD5 and Regex.Unescape, cuts
 * out the JSON object and hands the parsed node to RecvMsg. RecvMsg reads nResult first: 0 updates
 * the local player, machine or module state, and in four classes 10000 updates another player's
 * AlphaNode. The request_time field links SendMsg to the callback only for a timing log.
 * www_MachineOut's success path looks up www_MachineInfo on WebProc's GameObject, so that
 * component must be attached there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Requests status for one machine and copies each returned row into DmAppMgr.ins_.machineStats,
/// but only while the lobby activity is current.
/// </summary>
public class www_MachineInfo : MonoBehaviour {

	/// <summary>
	/// Set by SendMsg and read by OnHttpRequest only for the diff_time log; a second SendMsg before
	/// the reply arrives overwrites it, so the logged time then counts from the later send.
	/// </summary>
	float request_time;

	void Start () {
	}

	/// <summary>
	/// Both values go through WGD.MBEMD5 before sending; the result is not returned here but
	/// arrives later in OnHttpRequest.
	/// </summary>
	public void SendMsg (WebProc.E_URL_TYPE msg, int ChannelID, int MachineIndex) {
		var input_hash = new Dictionary<string, string>();
		input_hash.Add("p_nChannelID", WGD.MBEMD5(ChannelID.ToString()));
		input_hash.Add("p_nMachineIndex", WGD.MBEMD5(MachineIndex.ToString()));

		request_time = Time.time;
		WebProc.Instance.Send(msg, input_hash, OnHttpRequest);
	}

	void RecvMsg (JSONNode N) {
		int rec = -1;
		if (!Int32.TryParse(N["nResult"], out rec)) {
			// TryParse sets rec to 0 when it fails, so it is put back to -1 before logging;
			// nothing else in the node is read after this.
			rec = -1;
			Debug.Log("N No Key: " + rec);
			return;
		}
		if (WebProc.Instance.m_Log) {
			Debug.Log("N: " + rec);
		}

		if (rec == 0) {
			// The lobby check happens once, before any row is parsed; a reply that arrives after
			// the player has left the lobby is dropped whole.
			if (JActivityMgr.ins_.GetCurrentActivity() != DmRefs.ins_.lobbyActivity) {
				if (WebProc.Instance.m_Log) {
					Debug.Log("RecvMsg MachineInfo: Not Lobby");
				}
				return;
			}

			// UserID;todayBet;todaySpinCount;todayBetPoint;todayWinPoint;
			// todayJackpotCount;todayReturnRatio;yesterdayBet;yesterdaySpinCount;yesterdayBetPoint;
			// yesterdayWinPoint;yesterdayJackpotCount;yesterdayReturnRatio
			long ltmp = -1;
			float ftmp = -1;
			int machineindex = 0;
			// Scratch holder for one row's values, copied field by field into the stored entry
			// only after the row's fields have all parsed.
			DmMachineStatus m = new DmMachineStatus();
			int parsedFieldCount = 0;
			// ResultArray holds rows split by ';' and fields split by ','. Field 0 is the 1-based
			// machine index and fields 1 to 13 follow the order listed above; e.g. a row starting
			// "3,..." updates machineStats[2].
			string str = N["ResultArray"].Value.Trim();
			char[] rowSeparators = { ';' };
			char[] fieldSeparators = { ',' };

			string[] rows = str.Split(rowSeparators);  // 각 기계 데이터
			foreach (string row in rows) {
				string[] fields = row.Split(fieldSeparators);  // 기계 한대의 info
				for (int i = 0; i < fields.Length; i++) {
					switch(i) {
					case 0:
						// A field that fails to parse returns from the whole method: rows already
						// stored stay stored, later rows are skipped and the closing log is not
						// written. An empty ResultArray or a trailing ';' produces an empty row
						// whose field 0 fails here.
						if (!Int32.TryParse(fields[i], out rec)) {
							return;
						}
						machineindex = rec;
						break;
					case 1:
						m.UserID = fields[i];
						break;
					case 2:
						if (!Int32.TryParse(fields[i], out rec)) {
							return;
						}
						m.todayBet = rec;
						break;
					case 3:
						if (!Int64.TryParse(fields[i], out ltmp)) {
							return;
						}
						m.todaySpinCount = ltmp;
						break;
					case 4:
						if (!Int64.TryParse(fields[i], out ltmp)) {
							return;
						}
						m.todayBetPoint = ltmp;
						break;
					case 5:
						if (!Int64.TryParse(fields[i], out ltmp)) {
							return;
						}
						m.todayWinPoint = ltmp;
						break;
					case 6:
						if (!Int32.TryParse(fields[i], out rec)) {
							return;
						}
						m.todayJackpotCount = rec;
						break;
					case 7:
						// float.TryParse without a format provider uses the current culture, so
						// the ratio's decimal separator must match the device's culture.
						if (!float.TryParse(fields[i], out ftmp)) {
							return;
						}
						m.todayReturnRatio = ftmp;
						break;
					case 8:
						if (!Int32.TryParse(fields[i], out rec)) {
							return;
						}
						m.yesterdayBet = rec;
						break;
					case 9:
						if (!Int64.TryParse(fields[i], out ltmp)) {
							return;
						}
						m.yesterdaySpinCount = ltmp;
						break;
					case 10:
						if (!Int64.TryParse(fields[i], out ltmp)) {
							return;
						}
						m.yesterdayBetPoint = ltmp;
						break;
					case 11:
						if (!Int64.TryParse(fields[i], out ltmp)) {
							return;
						}
						m.yesterdayWinPoint = ltmp;
						break;
					case 12:
						if (!Int32.TryParse(fields[i], out rec)) {
							return;
						}
						m.yesterdayJackpotCount = rec;
						break;
					case 13:
						if (!float.TryParse(fields[i], out ftmp)) {
							return;
						}
						m.yesterdayReturnRatio = ftmp;
						break;
					}
					// Counts every field of every row, including any past index 13 that the switch
					// ignores, for the closing log.
					parsedFieldCount++;
				}
				
				// DmMachineStatus 대입 (MachineIndex==1 의 머신상태[0] )
				if (0 < machineindex && machineindex <= DmAppMgr.ins_.machineStats.Length) {
					DmMachineStatus ms = DmAppMgr.ins_.machineStats[machineindex-1];
					ms.UserID = m.UserID;
					ms.todayBet = m.todayBet;
					ms.todaySpinCount = m.todaySpinCount;
					ms.todayBetPoint = m.todayBetPoint;
					ms.todayWinPoint = m.todayWinPoint;
					ms.todayJackpotCount = m.todayJackpotCount;
					ms.todayReturnRatio = m.todayReturnRatio;
					ms.yesterdayBet = m.yesterdayBet;
					ms.yesterdaySpinCount = m.yesterdaySpinCount;
					ms.yesterdayBetPoint = m.yesterdayBetPoint;
					ms.yesterdayWinPoint = m.yesterdayWinPoint;
					ms.yesterdayJackpotCount = m.yesterdayJackpotCount;
					ms.yesterdayReturnRatio = m.yesterdayReturnRatio;

					// 기계아이콘 표시 토글
					if (DmAppMgr.ins_.machineStats[machineindex-1].UserID != string.Empty) {
						DmAppMgr.ins_.machineStats[machineindex-1].isRunning = true;
					}
					else {
						DmAppMgr.ins_.machineStats[machineindex-1].isRunning = false;
					}

					// Runs for each stored row in turn, so after a multi-row reply the lobby's
					// current machine is the last valid row's.
					if (JActivityMgr.ins_.GetCurrentActivity() == DmRefs.ins_.lobbyActivity) {
						DmRefs.ins_.lobbyActivity.SetCurrentMachine(machineindex-1);
					}
				}
			}
			if (WebProc.Instance.m_Log) {
				Debug.Log("RecvMsg MachineInfo ResultArray " + parsedFieldCount);
			}
		}
		else {
			Debug.Log("failed: RecvMsg MachineInfo result " + rec);
		}
	}

	/// <summary>
	/// Callback for WebProc.Instance.Send; id identifies the request and is passed to
	/// WWWHelper.Instance.SubRequest on both the rejected and the normal exit.
	/// </summary>
	void OnHttpRequest(int id, WWW www) {
		if (WebProc.Instance.m_Log) {
			Debug.Log("Recv MachineInfo " + id);
			Debug.Log("diff_time: " + (Time.time - request_time).ToString());
		}

		// When CheckRecvData rejects the reply, SubRequest is still called for this id before
		// returning.
		if (!WebProc.Instance.CheckRecvData(id, www)) {
			WWWHelper.Instance.SubRequest(id);
			return ;
		}

		try {
			string re = WGD.MBDMD5(www.text);

			try {
				// If Unescape throws, re keeps the WGD.MBDMD5 output unchanged and processing
				// continues with it.
				re = System.Text.RegularExpressions.Regex.Unescape(re);
			}
			catch (Exception e) {
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
			if (WebProc.Instance.m_Log) {
				Debug.Log("Len " + re.Length + ":" + re + ":");
			}
			WebProc.Instance.TextObjectLog(re);

			// Keeps text from the first '{' to the last '}', dropping anything around the object;
			// e.g. x{"nResult":"0"}y becomes {"nResult":"0"}. With no '{', IndexOf gives -1 and
			// Substring throws ArgumentOutOfRangeException, caught below.
			string json = re.Substring(re.IndexOf("{")); 
			json = json.Substring(0, json.LastIndexOf("}") + 1); 
			var N = JSON.Parse(json);
			RecvMsg(N);
		} catch (NullReferenceException e) {
			Debug.Log( "No null: " + e.ToString() );
		} catch (ArgumentOutOfRangeException e) {
			Debug.Log( "not recv data: " + e.ToString() );
		}

		WWWHelper.Instance.SubRequest(id);
	}
}

/// <summary>
/// Reports that a user left a machine; code 0 triggers a MachineInfo refresh for it and code 10000
/// returns another player's AlphaNode to the lobby state.
/// </summary>
public class www_MachineOut : MonoBehaviour {

	float request_time;

	void Start ()
	{
	}

	public void SendMsg (WebProc.E_URL_TYPE msg, int ChannelID, string UserID, int MachineIndex)
	{
		var input_hash = new Dictionary<string, string>();
		input_hash.Add("p_nChannelID", WGD.MBEMD5(ChannelID.ToString()));
		input_hash.Add("p_szID", WGD.MBEMD5(UserID));
		input_hash.Add("p_nMachineIndex", WGD.MBEMD5(MachineIndex.ToString()));

		request_time = Time.time;
		WebProc.Instance.Send(msg, input_hash, OnHttpRequest);
	}
	
	void RecvMsg (JSONNode N)
	{
		int rec = -1;
		if (!Int32.TryParse(N["nResult"], out rec)) {
			rec = -1;
			Debug.Log("N No Key: " + rec);
			return;
		}
		if (WebProc.Instance.m_Log) {
			Debug.Log("N: " + rec);
		}

		// Only 10000 is acted on; larger codes pass through with no change and no log.
		if (rec >= 10000) {	// use socket
			if (rec == 10000) {
				int machineindex;
				AlphaNode alpha = null;
				// @nID selects the AlphaNode; if it is missing or matches no node, nothing
				// changes.
				if (Int32.TryParse(N["@nID"], out machineindex)) {
					alpha = DmAlphaManager.Instance.FindAlphaNode(machineindex);
				}
				if (alpha != null) {
					// The parsed index is not used; m_MachineIndex becomes -1 only when
					// p_nMachineIndex parses, while SetState runs either way.
					if (Int32.TryParse(N["p_nMachineIndex"], out machineindex)) {
						alpha.m_MachineIndex = -1;
					}
					alpha.SetState(AlphaNode.E_AI_STATE.AI_LOBBY);
				}
			}
		} else if (rec == 0) {
			int machineindex;
			// The index echoed in the reply picks the machine to refresh; without it no
			// MachineInfo request is sent.
			if (!Int32.TryParse(N["p_nMachineIndex"], out machineindex)) {
				return;
			}
			if (WebProc.Instance.m_Log) {
				Debug.Log("RecvMsg MachineOut p_nMachineIndex " + machineindex);
			}

			// Uses WebProc.Instance.CHANNEL_SELECT_ID, not the ChannelID passed to SendMsg. If
			// www_MachineInfo is not attached, GetComponent returns null and the
			// NullReferenceException is caught in OnHttpRequest.
			WebProc.Instance.gameObject.GetComponent<www_MachineInfo>().SendMsg(WebProc.E_URL_TYPE.MACHINE_INFO, WebProc.Instance.CHANNEL_SELECT_ID, machineindex);
		} else {
			Debug.Log("failed: RecvMsg MachineOut result " + rec);
		}
	}

	/// <summary>
	/// Same receive sequence as www_MachineInfo.OnHttpRequest; only the log labels differ.
	/// </summary>
	void OnHttpRequest(int id, WWW www)
	{
		if (WebProc.Instance.m_Log) {
			Debug.Log("Recv MachineOut " + id);
			Debug.Log("diff_time: " + (Time.time - request_time).ToString());
		}

		if (!WebProc.Instance.CheckRecvData(id, www)) {
			WWWHelper.Instance.SubRequest(id);
			return ;
		}

		try {
			string re = WGD.MBDMD5(www.text);
			
			try {
				re = System.Text.RegularExpressions.Regex.Unescape(re);
			}
			catch (Exception e) {
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
			if (WebProc.Instance.m_Log) {
				Debug.Log("Len " + re.Length + ":" + re + ":");
			}
			WebProc.Instance.TextObjectLog(re);
			
			string json = re.Substring(re.IndexOf("{")); 
			json = json.Substring(0, json.LastIndexOf("}") + 1); 
			var N = JSON.Parse(json);
			RecvMsg(N);
		} catch (NullReferenceException e) {
			Debug.Log( "No null: " + e.ToString() );
		} catch (ArgumentOutOfRangeException e) {
			Debug.Log( "not recv data: " + e.ToString() );
		}
		
		WWWHelper.Instance.SubRequest(id);
	}
}

/// <summary>
/// Sends a change to a user's game money and stores the new total from the reply, in userInfo for
/// code 0 or in another player's AlphaNode for code 10000.
/// </summary>
public class www_GameMoneyChange : MonoBehaviour {

	float request_time;

	void Start ()
	{
	}

	public void SendMsg (WebProc.E_URL_TYPE msg, string UserID, long MoneyChange)
	{
		var input_hash = new Dictionary<string, string>();
		input_hash.Add("p_szID", WGD.MBEMD5(UserID));
		input_hash.Add("p_nMoneyChange", WGD.MBEMD5(MoneyChange.ToString()));

		request_time = Time.time;
		WebProc.Instance.Send(msg, input_hash, OnHttpRequest);
	}
	
	void RecvMsg (JSONNode N)
	{
		int rec = -1;
		if (!Int32.TryParse(N["nResult"], out rec)) {
			rec = -1;
			Debug.Log("N No Key: " + rec);
			return;
		}
		if (WebProc.Instance.m_Log) {
			Debug.Log("N: " + rec);
		}

		if (rec >= 10000) {
			if (rec == 10000) {
				long point = 0;
				// alpha is other userGameMoney
				int uid;
				AlphaNode alpha = null;
				if (Int32.TryParse(N["@nID"], out uid)) {
					alpha = DmAlphaManager.Instance.FindAlphaNode(uid);
				}
				// The absolute @Point replaces m_GameMoney; e.g. old 500 and @Point 450 stores 450
				// and logs diff -50, while an unchanged value is not logged.
				if (alpha != null && Int64.TryParse(N["@Point"], out point)) {
					long old = alpha.m_GameMoney;
					alpha.m_GameMoney = point;
					if (point - old != 0 && WebProc.Instance.m_Log) {
						Debug.Log("RecvMsg GameMoneyChange @Point " + point + " diff " + (point - old));
					}
				}
			}
		} else if (rec == 0) {
			long point = 0;
			// If @Point is missing or not numeric, the local GameMoney stays as it was.
			if (Int64.TryParse(N["@Point"], out point)) {
				// UserGameMoney
				long old = DmAppMgr.ins_.userInfo.GameMoney;
				DmAppMgr.ins_.userInfo.GameMoney = point;
				if (point - old != 0 && WebProc.Instance.m_Log) {
					Debug.Log("RecvMsg GameMoneyChange @Point " + point + " diff " + (point - old));
				}
			}
		} else {
			Debug.Log("failed: RecvMsg GameMoneyChange result " + rec);
		}
	}

	void OnHttpRequest(int id, WWW www)
	{
		if (WebProc.Instance.m_Log) {
			Debug.Log("Recv GameMoneyChange " + id);
			Debug.Log("diff_time: " + (Time.time - request_time).ToString());
		}

		if (!WebProc.Instance.CheckRecvData(id, www)) {
			WWWHelper.Instance.SubRequest(id);
			return ;
		}

		try {
			string re = WGD.MBDMD5(www.text);
			
			try {
				re = System.Text.RegularExpressions.Regex.Unescape(re);
			}
			catch (Exception e) {
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
			if (WebProc.Instance.m_Log) {
				Debug.Log("Len " + re.Length + ":" + re + ":");
			}
			WebProc.Instance.TextObjectLog(re);
			
			string json = re.Substring(re.IndexOf("{")); 
			json = json.Substring(0, json.LastIndexOf("}") + 1); 
			var N = JSON.Parse(json);
			RecvMsg(N);
		} catch (NullReferenceException e) {
			Debug.Log( "No null: " + e.ToString() );
		} catch (ArgumentOutOfRangeException e) {
			Debug.Log( "not recv data: " + e.ToString() );
		}
		
		WWWHelper.Instance.SubRequest(id);
	}
}

public class www_GiftMoneyChange : MonoBehaviour {

	float request_time;

	void Start ()
	{
	}

	public void SendMsg (WebProc.E_URL_TYPE msg, string UserID, long MoneyChange)
	{
		var input_hash = new Dictionary<string, string>();
		input_hash.Add("p_szID", WGD.MBEMD5(UserID));
		input_hash.Add("p_nMoneyChange", WGD.MBEMD5(MoneyChange.ToString()));

		request_time = Time.time;
		WebProc.Instance.Send(msg, input_hash, OnHttpRequest);
	}

	void RecvMsg (JSONNode N)
	{
		int rec = -1;
		if (!Int32.TryParse(N["nResult"], out rec)) {
			rec = -1;
			Debug.Log("N No Key: " + rec);
			return;
		}
		if (WebProc.Instance.m_Log) {
			Debug.Log("N: " + rec);
		}

		if (rec >= 10000) {
			if (rec == 10000) {
				long gift = 0;
				// alpha is other userGiftMoney
				int uid;
				AlphaNode alpha = null;
				if (Int32.TryParse(N["@nID"], out uid)) {
					alpha = DmAlphaManager.Instance.FindAlphaNode(uid);
				}
				if (alpha != null && Int64.TryParse(N["@Gift"], out gift)) {
					long old = alpha.m_GiftMoney;
					alpha.m_GiftMoney = gift;
					if (gift - old != 0 && WebProc.Instance.m_Log) {
						Debug.Log("RecvMsg GiftMoneyChange @Gift " + gift + " diff " + (gift - old));
					}
				}
			}
		} else if (rec == 0) {
			long gift = 0;
			if (Int64.TryParse(N["@Gift"], out gift)) {
				// UserGiftMoney
				long old = DmAppMgr.ins_.userInfo.GiftMoney;
				DmAppMgr.ins_.userInfo.GiftMoney = gift;
				// Unlike the AlphaNode branch, this log is written even when the difference is 0.
				if (WebProc.Instance.m_Log) {
					Debug.Log("RecvMsg GiftMoneyChange @Gift " + gift + " diff " + (gift - old));
				}
			}
		} else {
			Debug.Log("failed: RecvMsg GiftMoneyChange result " + rec);
		}
	}

	void OnHttpRequest(int id, WWW www)
	{
		if (WebProc.Instance.m_Log) {
			Debug.Log("Recv GiftMoneyChange " + id);
			Debug.Log("diff_time: " + (Time.time - request_time).ToString());
		}
		
		if (!WebProc.Instance.CheckRecvData(id, www)) {
			WWWHelper.Instance.SubRequest(id);
			return ;
		}
		
		try {
			string re = WGD.MBDMD5(www.text);
			
			try {
				re = System.Text.RegularExpressions.Regex.Unescape(re);
			}
			catch (Exception e) {
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
			if (WebProc.Instance.m_Log) {
				Debug.Log("Len " + re.Length + ":" + re + ":");
			}
			WebProc.Instance.TextObjectLog(re);
			
			string json = re.Substring(re.IndexOf("{")); 
			json = json.Substring(0, json.LastIndexOf("}") + 1);
			var N = JSON.Parse(json);
			RecvMsg(N);
		} catch (NullReferenceException e) {
			Debug.Log( "No null: " + e.ToString() );
		} catch (ArgumentOutOfRangeException e) {
			Debug.Log( "not recv data: " + e.ToString() );
		}

		WWWHelper.Instance.SubRequest(id);
	}
}

/// <summary>
/// Reports a gift-money change from one game module and writes the server's values back into that
/// module's GameStatus and the shared jackpot amount.
/// </summary>
public class www_ModuleGiftMoneyChange : MonoBehaviour {

	float request_time;

	void Start ()
	{
	}

	/// <summary>
	/// The reply is expected to echo p_nModuleIndex, which RecvMsg uses to find the module to
	/// update.
	/// </summary>
	public void SendMsg (WebProc.E_URL_TYPE msg, int ChannelID, string UserID, int Type, int ModuleIndex, int MachineIndex, long MoneyChange)
	{
		var input_hash = new Dictionary<string, string>();
		input_hash.Add("p_nChannelID", WGD.MBEMD5(ChannelID.ToString()));
		input_hash.Add("p_szID", WGD.MBEMD5(UserID));
		input_hash.Add("p_nType", WGD.MBEMD5(Type.ToString()));
		input_hash.Add("p_nModuleIndex", WGD.MBEMD5(ModuleIndex.ToString()));
		input_hash.Add("p_nMachineIndex", WGD.MBEMD5(MachineIndex.ToString()));
		input_hash.Add("p_nMoneyChange", WGD.MBEMD5(MoneyChange.ToString()));

		request_time = Time.time;
		WebProc.Instance.Send(msg, input_hash, OnHttpRequest);
	}

	void RecvMsg (JSONNode N)
	{
		int rec = -1;
		if (!Int32.TryParse(N["nResult"], out rec)) {
			rec = -1;
			Debug.Log("N No Key: " + rec);
			return;
		}
		if (WebProc.Instance.m_Log) {
			Debug.Log("N: " + rec);
		}
		
		if (rec >= 10000) {
			// For code 10000 @PlayGift is only logged; no state changes.
			if (rec == 10000) {
				long gift = 0;
				if (Int64.TryParse(N["@PlayGift"], out gift)) {
					if (WebProc.Instance.m_Log) {
						Debug.Log("RecvMsg ModuleGiftMoneyChange @PlayGift " + gift);
					}
				}
			}
		} else if (rec == 0) {
			long gift = 0;
			int module = -1;
			// rec is reused here; if p_nModuleIndex is missing, module stays -1 and all three
			// updates below are skipped even when their values parse.
			if (Int32.TryParse(N["p_nModuleIndex"], out rec)) {
				module = rec;
			}
			if (Int64.TryParse(N["@PlayGift"], out gift) && module != -1) {
				if (WebProc.Instance.m_Log) {
					Debug.Log("RecvMsg ModuleGiftMoneyChange @PlayGift " + gift);
				}
				// synkGiftMoney and synkJackpotChange are only stored here; this method does not
				// apply them to any displayed balance.
				DmGameMgr.ins_.GetGameModule(module).GameStatus.synkGiftMoney = gift;
			}
			// jackpot money sync field
			if (Int64.TryParse(N["@JackpotMoney"], out gift) && module != -1) {
				// The jackpot total lives in DmAppMgr, not the module, but still needs a parsed
				// module index; UpdateJackpotMoney is called after the store so it reads the new
				// value.
				DmAppMgr.ins_.jackpotMoney = gift;
				DmRefs.ins_.inGameActivity.UpdateJackpotMoney();
				if (WebProc.Instance.m_Log) {
					Debug.Log("RecvMsg ModuleGiftMoneyChange @JackpotMoney " + gift);
				}
			}
			// jackpot increase money sync
			if (Int64.TryParse(N["v_JackpotChange"], out gift) && module != -1) {
				DmGameMgr.ins_.GetGameModule(module).GameStatus.synkJackpotChange = gift;
			}
		} else {
			Debug.Log("failed: RecvMsg ModuleGiftMoneyChange result " + rec);
		}
	}

	/// <summary>
	/// Same receive sequence as the other handlers, with its own log labels.
	/// </summary>
	void OnHttpRequest(int id, WWW www)
	{
		if (WebProc.Instance.m_Log) {
			Debug.Log("Recv ModuleGiftMoneyChange " + id);
			Debug.Log("diff_time: " + (Time.time - request_time).ToString());
		}

		if (!WebProc.Instance.CheckRecvData(id, www)) {
			WWWHelper.Instance.SubRequest(id);
			return ;
		}

		try {
			string re = WGD.MBDMD5(www.text);
			
			try {
				re = System.Text.RegularExpressions.Regex.Unescape(re);
			}
			catch (Exception e) {
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
			if (WebProc.Instance.m_Log) {
				Debug.Log("Len " + re.Length + ":" + re + ":");
			}
			WebProc.Instance.TextObjectLog(re);
			
			string json = re.Substring(re.IndexOf("{")); 
			json = json.Substring(0, json.LastIndexOf("}") + 1);
			var N = JSON.Parse(json);
			RecvMsg(N);
		} catch (NullReferenceException e) {
			Debug.Log( "No null: " + e.ToString() );
		} catch (ArgumentOutOfRangeException e) {
			Debug.Log( "not recv data: " + e.ToString() );
		}
		
		WWWHelper.Instance.SubRequest(id);
	}
}

public class www_ModulePlayMoneyChange : MonoBehaviour {

	float request_time;

	void Start ()
	{
	}

	public void SendMsg (WebProc.E_URL_TYPE msg, int ChannelID, string UserID, int Type, int ModuleIndex, int MachineIndex, long MoneyChange)
	{
		var input_hash = new Dictionary<string, string>();
		input_hash.Add("p_nChannelID", WGD.MBEMD5(ChannelID.ToString()));
		input_hash.Add("p_szID", WGD.MBEMD5(UserID));
		input_hash.Add("p_nType", WGD.MBEMD5(Type.ToString()));
		input_hash.Add("p_nModuleIndex", WGD.MBEMD5(ModuleIndex.ToString()));
		input_hash.Add("p_nMachineIndex", WGD.MBEMD5(MachineIndex.ToString()));
		input_hash.Add("p_nMoneyChange", WGD.MBEMD5(MoneyChange.ToString()));

		request_time = Time.time;
		WebProc.Instance.Send(msg, input_hash, OnHttpRequest);
	}
	
	void RecvMsg (JSONNode N)
	{
		int rec = -1;
		if (!Int32.TryParse(N["nResult"], out rec)) {
			rec = -1;
			Debug.Log("N No Key: " + rec);
			return;
		}
		if (WebProc.Instance.m_Log) {
			Debug.Log("N: " + rec);
		}

		if (rec >= 10000) {
			if (rec == 10000) {
				long point = 0;
				// alpha is other userGameMoney
				int uid;
				AlphaNode alpha = null;
				if (Int32.TryParse(N["@nID"], out uid)) {
					alpha = DmAlphaManager.Instance.FindAlphaNode(uid);
				}
				// All three parses must succeed; for type -2 the other player's m_GameMoney
				// becomes @Point and m_PlayPoint is set to 0, while other types only log.
				if (alpha != null && Int32.TryParse(N["p_nType"], out rec) && Int64.TryParse(N["@Point"], out point)) {
					if (WebProc.Instance.m_Log) {
						Debug.Log("RecvMsg GiftMoneyChange @Point " + point);
					}
					if (rec == -2) {
						alpha.m_GameMoney = point;
						alpha.m_PlayPoint = 0;
					}
				}
			}
		} else if (rec == 0) {
			// If p_nType is missing, TryParse leaves rec at 0, so the -2 check below fails and
			// GameMoney is untouched; e.g. p_nType -2 with @Point 1200 sets GameMoney to 1200.
			if (Int32.TryParse(N["p_nType"], out rec) && WebProc.Instance.m_Log) {
				Debug.Log("RecvMsg ModulePlayMoneyChange p_nType " + rec);
			}
			long point = 0;
			if (Int64.TryParse(N["@Point"], out point)) {
				if (WebProc.Instance.m_Log) {
					Debug.Log("RecvMsg ModulePlayMoneyChange @Point " + point);
				}
				if (rec == -2) {
					// UserGameMoney
					DmAppMgr.ins_.userInfo.GameMoney = point;
				}
			}
			// @PlayPoint is only logged; nothing stores it.
			if (Int64.TryParse(N["@PlayPoint"], out point)) {
				if (WebProc.Instance.m_Log) {
					Debug.Log("RecvMsg ModulePlayMoneyChange @PlayPoint " + point);
				}
			}
		} else {
			Debug.Log("failed: RecvMsg ModulePlayMoneyChange result " + rec);
		}
	}

	/// <summary>
	/// Same receive sequence as the other handlers, with its own log labels.
	/// </summary>
	void OnHttpRequest(int id, WWW www)
	{
		if (WebProc.Instance.m_Log) {
			Debug.Log("Recv ModulePlayMoneyChange " + id);
			Debug.Log("diff_time: " + (Time.time - request_time).ToString());
		}
		
		if (!WebProc.Instance.CheckRecvData(id, www)) {
			WWWHelper.Instance.SubRequest(id);
			return ;
		}
		
		try {
			string re = WGD.MBDMD5(www.text);
			
			try {
				re = System.Text.RegularExpressions.Regex.Unescape(re);
			}
			catch (Exception e) {
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
			if (WebProc.Instance.m_Log) {
				Debug.Log("Len " + re.Length + ":" + re + ":");
			}
			WebProc.Instance.TextObjectLog(re);
			
			string json = re.Substring(re.IndexOf("{")); 
			json = json.Substring(0, json.LastIndexOf("}") + 1);
			var N = JSON.Parse(json);
			RecvMsg(N);
		} catch (NullReferenceException e) {
			Debug.Log( "No null: " + e.ToString() );
		} catch (ArgumentOutOfRangeException e) {
			Debug.Log( "not recv data: " + e.ToString() );
		}
		
		WWWHelper.Instance.SubRequest(id);
	}
}

/// <summary>
/// Sends a user id for a duplicate check and logs the returned code; neither code changes any
/// state.
/// </summary>
public class www_EmailCheck : MonoBehaviour {

	float request_time;

	void Start ()
	{
	}

	public void SendMsg (WebProc.E_URL_TYPE msg, string UserID)
	{
		var input_hash = new Dictionary<string, string>();
		// The id is sent as given, without WGD.MBEMD5, unlike every other parameter in this file.
		input_hash.Add("p_szID", UserID);

		request_time = Time.time;
		WebProc.Instance.Send(msg, input_hash, OnHttpRequest);
	}

	void RecvMsg(JSONNode N)
	{
		// nResult == 0 : 중복, nResult == 1: 사용가능
		int rec = -1;
		if (!Int32.TryParse(N["nResult"], out rec)) {
			rec = -1;
			Debug.Log("N No Key: " + rec);
			return;
		}
		// Logging in this class ignores WebProc.Instance.m_Log, so these lines appear in every
		// build.
		Debug.Log("N: " + rec);
		if (rec == 0) {	// overlap
		} else if (rec == 1) {	// complete
		}
	}

	/// <summary>
	/// Same receive sequence as the other handlers, except that its logs are unconditional.
	/// </summary>
	void OnHttpRequest(int id, WWW www)
	{
		Debug.Log("Recv EmailCheck " + id);
		Debug.Log("diff_time: " + (Time.time - request_time).ToString());

		if (!WebProc.Instance.CheckRecvData(id, www)) {
			WWWHelper.Instance.SubRequest(id);
			return ;
		}

		try {
			string re = WGD.MBDMD5(www.text);

			try {
				re = System.Text.RegularExpressions.Regex.Unescape(re);
			}
			catch (Exception e) {
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
			Debug.Log("Len " + re.Length + ":" + re + ":");

			WebProc.Instance.TextObjectLog(re);
			string json = re.Substring(re.IndexOf("{")); 
			json = json.Substring(0, json.LastIndexOf("}") + 1);
			var N = JSON.Parse(json);
			RecvMsg(N);
		} catch (NullReferenceException e) {
			Debug.Log( "No null: " + e.ToString() );
		} catch (ArgumentOutOfRangeException e) {
			Debug.Log( "not recv data: " + e.ToString() );
		}

		WWWHelper.Instance.SubRequest(id);
	}
}
