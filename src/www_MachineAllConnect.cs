/*
 * Asks the server which machines are running on a channel and mirrors that into the isRunning
 * flags of DmAppMgr.ins_.machineStats. SendMsg sends the WGD.MBEMD5-wrapped channel id through
 * WebProc.Send. The reply is checked, unwrapped, unescaped and cut to its braces before RecvMsg
 * parses it. On result 0 every flag is cleared and each listed 1-based index is set. If the lobby
 * is active, it may re-sort machine positions and then refreshes its GUI.
 */
using UnityEngine;
using System;
using System.Text;    //include the System.text namespace
using System.Collections.Generic;
using SimpleJSON;  //include the SimpleJSON namespace


/// MachineAllConnect 입니다.
public class www_MachineAllConnect : MonoBehaviour
{

    float request_time = 0f;

    void Start()
    {
    }
        
    /// <summary>
    /// Sends the request for the machines in use on a channel.
    /// </summary>
    public void SendMsg(WebProc.E_URL_TYPE msg, int ChannelID)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("p_nChannelID", WGD.MBEMD5(ChannelID.ToString()));
        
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

        if (key == 0)
        {
            // Clearing first means machines missing from the reply end up marked as not running.
            foreach (DmMachineStatus machineStatus in DmAppMgr.ins_.machineStats)
            {
                machineStatus.isRunning = false;
            }

            int MachineIndex = 0;
            int cnt = 0;
            
            string MachineText = N["ResultArray"].Value.Trim();

            char[] charSeparators = new char[] { ';' };
            char[] charSeparators2 = new char[] { ',' };
            
            // Splitting by ';' and then by ',' flattens the list, so every integer field counts as
            // a machine index: "2,5;7" marks machines 2, 5 and 7.
            string[] Item_List_MachineText = MachineText.Split(charSeparators);

            foreach (string str_MachineText in Item_List_MachineText)
            {
                string[] str_MachineText_Arr = str_MachineText.Split(charSeparators2);

                for (int i = 0; i < str_MachineText_Arr.Length; i++)
                {
                    // Non-integer fields, such as the empty piece after a trailing ';', are
                    // skipped and not counted.
                    if (!int.TryParse(str_MachineText_Arr[i], out key))
                        continue;
                    MachineIndex = key;

                    // Indices are 1-based; 0 or a value above the array length sets nothing, so
                    // with 10 machines an index of 12 is skipped.
                    if (0 < MachineIndex && MachineIndex <= DmAppMgr.ins_.machineStats.Length)
                    {
                        DmAppMgr.ins_.machineStats[MachineIndex - 1].isRunning = true;
                    }
                    // cnt counts every parsed integer, out-of-range ones included, and is only
                    // logged.
                    cnt++;
                }
            }

            if (WebProc.Instance.m_Log)
                Debug.Log("RecvMsg MachineAllConnect ResultArray " + cnt);

            // lobby 갱신
            if (DmRefs.ins_.lobbyActivity.isCurrentActive)
            {
                // The re-sort runs only when the lobby's flag is set and a sort is pending;
                // resetting the count to 0 limits it to one sort until the count is raised again.
                if (DmRefs.ins_.lobbyActivity.m_MachineAllFlag &&
                    DmRefs.ins_.lobbyActivity.m_MachineSortCount > 0)
                {
                    DmRefs.ins_.lobbyActivity.MachinePositionSort2();
                    DmRefs.ins_.lobbyActivity.m_MachineSortCount = 0;
                }

                // GUI 갱신
                DmRefs.ins_.lobbyActivity.UpdateGUI();
            }
        }
        else
        {
            // On a non-zero result the running flags and the lobby are left as they were.
            Debug.Log("failed: RecvMsg MachineAllConnect result " + key);
        }

    }

    void OnHttpRequest(int id, WWW www)
    {
        if (WebProc.Instance.m_Log)
        {
            Debug.Log("Recv MachineAllConnect " + id);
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
        catch (Exception e)
        {
            // Any other exception is logged as well, so the id is still released below.
            Debug.Log("error: " + e.ToString());
        }
        WWWHelper.Instance.SubRequest(id);
    }
}
