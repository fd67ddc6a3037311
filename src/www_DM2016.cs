/*
 * Sets WebProc's server address from a reply. SendMsg sends a request with no parameters, and
 * OnHttpRequest decodes and parses the reply. RecvMsg then reads the dm_info object, where the key
 * depends on WebProc.Instance.CHANNEL_CREATE_INDEX.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using SimpleJSON;

public class www_DM2016 : MonoBehaviour {

    private float request_time;

    void Start() {

    }

    public void SendMsg(WebProc.E_URL_TYPE msg) {

        request_time = Time.time;

        WebProc.Instance.Send(msg, null, OnHttpRequest);
    }

    private void RecvMsg(SimpleJSON.JSONNode N) {
        string value = string.Empty;

        // If dm_info is absent, reading from node can throw NullReferenceException, which
        // OnHttpRequest catches.
        SimpleJSON.JSONNode node = N["dm_info"];
        for (int i = 0; i < 10; i++) {
            // The key is "adress" plus CHANNEL_CREATE_INDEX + 1, so index 0 reads "adress1".
            value = node["adress" + (WebProc.Instance.CHANNEL_CREATE_INDEX + 1).ToString()].Value;

            // An empty value ends the loop before the URL or the connected flag is touched.
            if (value.Length == 0) break;
            if (WebProc.Instance.m_Log) 
                GD.DLog("N: " + value);
            WebProc.Instance.SetUrlServer("http://" + value);
            WebProc.Instance.m_Connected = true;
        }
    }

    void OnHttpRequest(int id, WWW www) {
        if(WebProc.Instance.m_Log) {
            GD.DLog("Recv DM2016 " + id);
            GD.DLog("diff_time: " + (Time.time - request_time).ToString());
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
                GD.DLog("Len " + text.Length + ":" + text + ":");

            WebProc.Instance.TextObjectLog(text);

            string json = text.Substring(text.IndexOf("{"));
            json = json.Substring(0, json.LastIndexOf("}") + 1);

            SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(json);
            RecvMsg(N);
        }
        catch (System.NullReferenceException e) {
            GD.DLog("No null: " + e.ToString());
        }
        catch (System.ArgumentOutOfRangeException e) {
            GD.DLog("not recv data: " + e.ToString());
        }

        // Releases the request id on success and on both caught exception types.
        WWWHelper.Instance.SubRequest(id);
    }

    void Update() { }
}
