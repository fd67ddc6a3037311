/*
 * Polls the server for the jackpot amount while the lobby or in-game activity is current. Update
 * adds frame time to m_AddTime and sends JACKPOT_INFO with no arguments once the total passes
 * m_NextTime. The reply is checked, unwrapped and parsed as in the other request classes. RecvMsg
 * stores the amount in DmAppMgr.ins_.jackpotMoney and refreshes the display of whichever activity
 * is in use. The timer restarts both when a request goes out and when a reply with a readable
 * nResult arrives.
 */
using UnityEngine;
using System;
using System.Text;    //include the System.text namespace
using SimpleJSON;  //include the SimpleJSON namespace


/// JackpotInfo 입니다.
public class www_JackpotInfo : MonoBehaviour
{

    public bool m_Log = false;

    float request_time = 0f;

    /// <summary>
    /// Seconds counted since the last poll or the last readable reply.
    /// </summary>
    float m_AddTime = 0f;
    /// <summary>
    /// Poll interval in seconds; the test is strictly greater, so with the default 1 and 0.25 s
    /// frames the fifth frame sends (1.25 &gt; 1, while 1.0 after four frames does not).
    /// </summary>
    public float m_NextTime = 1f;

    void Start()
    {
    }

    /// <summary>
    /// Sends the jackpot info request.
    /// </summary>
    public void SendMsg(WebProc.E_URL_TYPE msg)
    {
        request_time = Time.time;
        WebProc.Instance.Send(msg, null, OnHttpRequest);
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
            if (WebProc.Instance.m_Log)
                Debug.Log("N: " + key);
        }

        // Any reply with a readable code restarts the timer, so the next poll is counted from the
        // reply.
        m_AddTime = 0f;
        
        // 네트워크 오류
        if (key >= 10000)
        {
            return;
        }

        if (key == 0)
        {
            Int64 val = 0;
            // Read as Int64; an unreadable @JackpotMoney leaves the stored amount unchanged.
            if (Int64.TryParse(N["@JackpotMoney"], out val))
            {
                Int64 previousJackpotMoney = DmAppMgr.ins_.jackpotMoney;
                DmAppMgr.ins_.jackpotMoney = val;


                // A module index other than -1 refreshes the in-game display, and -1 refreshes the
                // lobby display; the log shows the change from the previous amount.
                if (DmGameMgr.ins_.GetCurrentModuleIndex() != -1)
                {
                    DmRefs.ins_.inGameActivity.UpdateJackpotMoney();

                    if (WebProc.Instance.m_Log)
                        Debug.Log("RecvMsg JackpotInfo GAME @Point " + val + " diff " + (val - previousJackpotMoney));
                }
                else
                {
                    DmRefs.ins_.lobbyActivity.UpdateJackpotMoney();

                    if (WebProc.Instance.m_Log)
                        Debug.Log("RecvMsg JackpotInfo LOBBY @Point " + val + " diff " + (val - previousJackpotMoney));
                }

                
            }


        }
        else
        {
            Debug.Log("failed: RecvMsg JackpotInfo result " + key);
        }

    }

    void OnHttpRequest(int id, WWW www)
    {
        if (WebProc.Instance.m_Log)
        {
            Debug.Log("Recv JackpotInfo " + id);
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
            // This general catch logs any other parse or refresh error, so the id below is still
            // released.
            Debug.Log("error: " + e.ToString());
        }


        WWWHelper.Instance.SubRequest(id);
    }

    void Update()
    {
        // The timer only advances while the lobby or in-game activity is current; elsewhere it
        // pauses without resetting.
        if (JActivityMgr.ins_ != null)
        {
            if (JActivityMgr.ins_.GetCurrentActivity() == DmRefs.ins_.lobbyActivity ||
                JActivityMgr.ins_.GetCurrentActivity() == DmRefs.ins_.inGameActivity)
            {
                m_AddTime += Time.deltaTime;
                if (m_AddTime > m_NextTime)
                {
                    m_AddTime = 0f;
                    request_time = Time.time;
                    SendMsg(WebProc.E_URL_TYPE.JACKPOT_INFO);
                }
            }

        }

    }
}
