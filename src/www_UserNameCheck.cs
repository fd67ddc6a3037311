/*
 * Sends a nickname to the server and logs the reply. SendMsg puts UserNick into p_szNick and sends
 * it with OnHttpRequest as the callback. The reply is decoded through MBDMD5, Regex.Unescape,
 * brace trimming and a SimpleJSON parse. RecvMsg reads nResult, but no result changes any state.
 * The logging here does not depend on WebProc.Instance.m_Log.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;

public class www_UserNameCheck : MonoBehaviour {

    private float request_time;

    void Start() {

    }

    public void SendMsg(WebProc.E_URL_TYPE msg, string UserNick) {
        Dictionary<string, string> param_list = new Dictionary<string, string>();
        // The nickname is added as it is, without going through WGD.MBEMD5.
        param_list.Add("p_szNick", UserNick);

        request_time = Time.time;

        WebProc.Instance.Send(msg, param_list, OnHttpRequest);
    }

    private void RecvMsg(SimpleJSON.JSONNode N) {
        int result = -1;
        // Assign result with int.
        if (!int.TryParse(N["nResult"], out result)) {
            result = -1;
            Debug.Log("N No Key: " + result);
            return;
        } else {
            Debug.Log("N: " + result);
        }
        // Results 0 and 1 have empty cases, so any parsed result is only logged above.
        switch (result) {
            case 0:
                break;
            case 1:
                break;
        }        
    }

    /// <summary>
    /// http request delegate.
    /// </summary>
    void OnHttpRequest(int id, WWW www) {
        Debug.Log("Recv NickNameCheck " + id);
        Debug.Log("diff_time: " + (Time.time - request_time).ToString());

        // A rejected response releases its id and stops before decoding.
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

            Debug.Log("Len " + text.Length + ":" + text + ":");
            WebProc.Instance.TextObjectLog(text);

            // A body with no '{' throws ArgumentOutOfRangeException, which is caught below.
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

        // Releases the request id after a parse or a caught exception.
        WWWHelper.Instance.SubRequest(id);
    }
}
