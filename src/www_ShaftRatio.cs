/*
 * Keeps DmAppMgr.ins_.shaftRatio up to date from the server. SendMsg is called directly or by
 * Update every m_NextTime seconds while the lobby or in-game activity is current. OnHttpRequest
 * decodes the reply (MBDMD5, Regex.Unescape, brace trimming, SimpleJSON) and RecvMsg stores the
 * value.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using SimpleJSON;

public class www_ShaftRatio : MonoBehaviour {
    public bool m_Log;

    private float request_time;
    /// <summary>
    /// Seconds counted toward the next periodic request; it is zeroed when Update sends and when
    /// any reply with an integer nResult arrives.
    /// </summary>
    private float m_AddTime;
    public float m_NextTime = 300f;

    void Start() {

    }

    public void SendMsg(WebProc.E_URL_TYPE msg) {
        request_time = Time.time;

        WebProc.Instance.Send(msg, null, OnHttpRequest);
    }

    private void RecvMsg(SimpleJSON.JSONNode N) {
        int result = -1;
        // Assign result with int.
        if (!int.TryParse(N["nResult"], out result)) {
            result = -1;
            Debug.Log("N No Key: " + result);
            return;
        } else {
            if(WebProc.Instance.m_Log) Debug.Log("N: " + result);
        }

        // This runs before any result check, so even a reply with an error code pushes the next
        // periodic poll back by a full interval.
        m_AddTime = 0f;

        // Codes of 10000 and up return quietly, without the failure log in the default case.
        if ( result >= 10000 ) return;

        switch (result) {
            case 0:
                float fVal = 0;
                
                // If @ShaftRatio is missing or not a float, the previous ratio is kept.
                if (float.TryParse(N["@ShaftRatio"], out fVal)) {
                    DmAppMgr.ins_.shaftRatio = fVal;
                }
                break;
            default:
                Debug.Log("failed: RecvMsg ShaftRatio result " + result);
                break;
        }        
    }

    /// <summary>
    /// http request delegate.
    /// </summary>
    void OnHttpRequest(int id, WWW www) {
        if(WebProc.Instance.m_Log) {
            Debug.Log("Recv ShaftRatio " + id);
            Debug.Log("diff_time: " + (Time.time - request_time).ToString());
        }

        if (!WebProc.Instance.CheckRecvData(id, www)) {
            WWWHelper.Instance.SubRequest(id);
            return;
        }

        try {
            string text = WGD.MBDMD5(www.text);
            
            try {
                text = Regex.Unescape(text);
            } catch (System.Exception e) {
                GD.DLog("Regex.Unescape:" + e.ToString());
            }

            if (WebProc.Instance.m_Log) 
                Debug.Log("Len " + text.Length + ":" + text + ":");

            WebProc.Instance.TextObjectLog(text);

            string json = text.Substring(text.IndexOf("{"));
            json = json.Substring(0, json.LastIndexOf("}") + 1);

            SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(json);
            RecvMsg(N);
        }
        catch (System.NullReferenceException e) {
            Debug.Log("No null: " + e.ToString());
        }
        catch (System.ArgumentOutOfRangeException e) {
            Debug.Log("not recv data: " + e.ToString());
        }
        catch (System.Exception e) {
            Debug.Log("error: " + e.ToString());
        }

        WWWHelper.Instance.SubRequest(id);
    }

    void Update() { 
        if(JActivityMgr.ins_ != null) {
            // Time only adds up while one of these two activities is current; on other screens the
            // timer pauses without resetting. With the default 300, a request goes out after five
            // minutes spent in those screens.
            if(JActivityMgr.ins_.GetCurrentActivity() == DmRefs.ins_.lobbyActivity || JActivityMgr.ins_.GetCurrentActivity() == DmRefs.ins_.inGameActivity) {
                m_AddTime += Time.deltaTime;

                if(m_AddTime > m_NextTime) {
                    // The timer is zeroed before sending, so only one request goes out per
                    // interval.
                    m_AddTime = 0;

                    request_time = Time.time;
                    SendMsg(WebProc.E_URL_TYPE.SHAFTRATIO);
                }
            }
        }
    }
}
