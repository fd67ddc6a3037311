/*
 * Sends the user's chosen channel to the server. SendMsg runs the ID and the channel number
 * through WGD.MBEMD5 and sends them with OnHttpRequest as the callback. The reply is decoded the
 * usual way (MBDMD5, Regex.Unescape, trimming to the braces, SimpleJSON parse). RecvMsg only logs
 * result 0, so a reply changes no game state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;

public class www_ChannelSelect : MonoBehaviour {

    private float request_time;

	void Start() {

    }

    public void SendMsg(WebProc.E_URL_TYPE msg, string UserID, int ChannelID) {
        Dictionary<string, string> param_list = new Dictionary<string, string>();
        param_list.Add("p_szID", WGD.MBEMD5(UserID));
        // The channel number is sent as its decimal string, so channel 2 becomes "2" before
        // encoding.
        param_list.Add("p_nChannelID", WGD.MBEMD5(ChannelID.ToString()));

        request_time = Time.time;

        WebProc.Instance.Send(msg, param_list, OnHttpRequest);
    }

    /// <summary>
    /// A missing or non-integer nResult logs -1 and returns; every code except 0 is ignored without
    /// a log.
    /// </summary>
    private void RecvMsg(SimpleJSON.JSONNode N) {
        int result = -1;
        // Assign result with int.
        if (!int.TryParse(N["nResult"], out result)) {
            result = -1;
            Debug.Log("N No Key: " + result);
            return;
        } else {
            if (WebProc.Instance.m_Log) 
                Debug.Log("N: " + result);
        }

        switch (result) {
            case 0:
                if (WebProc.Instance.m_Log) 
                    Debug.Log("RecvMsg ChannelSelect " + result);
                break;
        }        
    }

    /// <summary>
    /// http request delegate.
    /// </summary>
    void OnHttpRequest(int id, WWW www) {
        if(WebProc.Instance.m_Log) {
            Debug.Log("Recv ChannelSelect " + id);
            Debug.Log("diff_time: " + (Time.time - request_time).ToString());
        }
        // A rejected response still releases its request id before returning.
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

            // Text before the first '{' or after the last '}' is dropped. A body with no '{'
            // throws ArgumentOutOfRangeException, which is caught below.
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

        // Releases the request id after a successful parse or a caught exception; other exception
        // types skip this.
        WWWHelper.Instance.SubRequest(id);
    }
}
