/*
 * Requests entry to a slot machine with a bet and acts on the outcome. SendMsg sends the channel,
 * user id, machine index and bet, each wrapped with WGD.MBEMD5, through WebProc.Send. The reply is
 * checked, unwrapped, unescaped and cut to its braces before RecvMsg reads nResult. Result 0 pops
 * the current activity and enters the machine with the index and bet the server echoes. Results
 * 10000 and 10001 instead update the AlphaNode named by @nID, and other codes below 10000 pop the
 * activity without entering a machine.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using SimpleJSON;  //include the SimpleJSON namespace

/// MachineIn 입니다.
public class www_MachineIn : MonoBehaviour
{

    float request_time = 0f;

    void Start()
    {
    }

    /// <summary>
    /// Sends the request to enter a machine with a bet.
    /// </summary>
    public void SendMsg(WebProc.E_URL_TYPE msg, int ChannelID, string UserID, int MachineIndex, int BetMoney)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("p_nChannelID", WGD.MBEMD5(ChannelID.ToString()));
        args.Add("p_szID", WGD.MBEMD5(UserID));
        args.Add("p_nMachineIndex", WGD.MBEMD5(MachineIndex.ToString()));
        args.Add("p_nBetMoney", WGD.MBEMD5(BetMoney.ToString()));
        
        request_time = Time.time;
        WebProc.Instance.Send(msg, args, OnHttpRequest);
    }
    
    void RecvMsg(JSONNode N)
    {
        
        int key  = -1;

        if( !int.TryParse(N["nResult"], out key) )
        {
            key = -1;
            Debug.Log("N No Key: " + key);
            return;
        }
        else
        {
            if(WebProc.Instance.m_Log)
                Debug.Log("N: " + key);
        }

        // 실패
        if (key >= 10000)
        {
            // For 10000, the node found by @nID takes the reply's machine index and bet, each only
            // if it parses, and switches to AI_PLAY; if no node matches, nothing changes.
            if (key == 10000)
            {
                AlphaNode node = null;
                if (int.TryParse(N["@nID"], out key))
                    node = DmAlphaManager.Instance.FindAlphaNode(key);
                if (node != null)
                {
                    if (int.TryParse(N["p_nMachineIndex"], out key))
                        node.m_MachineIndex = key;
                    if (int.TryParse(N["p_nBetMoney"], out key))
                        node.m_BetMoney = key;

                    node.SetState(AlphaNode.E_AI_STATE.AI_PLAY);
                }
            }
            else if (key == 10001)
            {
                // For 10001, the node's machine index is cleared to -1 and the node returns to
                // AI_LOBBY.
                AlphaNode node = null;
                if (int.TryParse(N["@nID"], out key))
                    node = DmAlphaManager.Instance.FindAlphaNode(key);
                if (node != null)
                {
                    node.m_MachineIndex = -1;
                    node.SetState(AlphaNode.E_AI_STATE.AI_LOBBY);
                }
            }
            // Every code of 10000 or more returns here without popping the activity.
            return;
        }

        // The machine index and bet used are the ones the server echoes back, not the values sent.
        if (key == 0)
        {
            // 성공
            int machineIndex = -1;
            int betMoney = 0;

            // MachineIndex
            if (!int.TryParse(N["p_nMachineIndex"], out key))
            {
                // A missing machine index or bet ends handling before PopActivity, so the current
                // activity stays in place.
                return;
            }
            else
            {
                if (WebProc.Instance.m_Log)
                    Debug.Log("RecvMsg MachineIn p_nMachineIndex " + key);
            }
            machineIndex = key;

            // BetMoney
            if (!int.TryParse(N["p_nBetMoney"], out key))
            {
                return;
            }
            else
            {
                if (WebProc.Instance.m_Log)
                    Debug.Log("RecvMsg MachineIn p_nBetMoney " + key);
            }
            betMoney = key;

            // One activity is popped on success, as it is on the failure branch below, so both
            // outcomes remove it.
            JActivityMgr.ins_.PopActivity();

            if (WebProc.Instance.m_Log)
                Debug.Log(string.Format("DmPopupBetSettings selectedMachine({0}), bet({1}) \n", machineIndex, betMoney));

            DmGameMgr.ins_.EnterMachine(machineIndex, betMoney);
        }
        else
        {
            Debug.Log("failed: RecvMsg MachineIn result " + key);

            JActivityMgr.ins_.PopActivity();
        }

    }

    // Http Request
    void OnHttpRequest(int id, WWW www)
    {
        if (WebProc.Instance.m_Log)
        {
            Debug.Log("Recv MachineIn " + id);
            Debug.Log("diff_time: " + (Time.time - request_time).ToString());
        }

        if (WebProc.Instance.CheckRecvData(id, www) == false)
        {
            WWWHelper.Instance.SubRequest(id);
            return;
        }

        try
        {
            string str = WGD.MBDMD5(www.text);
			try 
			{
				str = System.Text.RegularExpressions.Regex.Unescape(str);
			}
            catch (Exception e)
			{
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
            if (WebProc.Instance.m_Log)
                Debug.Log("Len " + str.Length + ":" + str + ":");
            WebProc.Instance.TextObjectLog(str);

            str = str.Substring(str.IndexOf("{"));
            str = str.Substring(0, str.LastIndexOf("}") + 1);

            
            JSONNode N = JSON.Parse(str);
            RecvMsg(N);
        }
        catch (System.NullReferenceException e)
        {
            Debug.Log("No null: " + e.ToString());
        }
        catch (ArgumentOutOfRangeException e)
        {
            Debug.Log("not recv data: " + e.ToString());
        }
        // Releases the request id after a handled reply or after either caught exception type.
        WWWHelper.Instance.SubRequest(id);
    }
}
