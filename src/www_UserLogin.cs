/*
 * Sends a login request through WebProc and handles the reply. SendMsg passes each credential
 * through WGD.MBEMD5 and registers OnHttpRequest as the callback. The callback checks the reply
 * and turns it back into text with WGD.MBDMD5. It keeps the span from the first "{" to the last
 * "}", parses that as JSON and reads "nResult".
 */
using UnityEngine;
using System;

public class www_UserLogin : MonoBehaviour
{
    float request_time;
    void Start()
    {
    }

    public void SendMsg(WebProc.E_URL_TYPE msg, string UserID, string Pwd, string DeviceID, int AccountType)
    {
        var param = new System.Collections.Generic.Dictionary<string, string>();

        param.Add("p_szID", WGD.MBEMD5(UserID));
        param.Add("p_szPW", WGD.MBEMD5(Pwd));
        param.Add("p_szDeviceID", WGD.MBEMD5(DeviceID));
        param.Add("p_nAccountType", WGD.MBEMD5(AccountType.ToString()));

        // Kept only so the round-trip time can be logged when the reply arrives.
        request_time = Time.time;
        WebProc.Instance.Send(msg, param, OnHttpRequest);
    }


    void RecvMsg(SimpleJSON.JSONNode N)
    {
        // A missing or non-numeric "nResult" is logged, and the reply is dropped.
        int ret = -1;
        if (false == Int32.TryParse(N["nResult"], out ret))
        {
            ret = -1;
            Debug.Log("N No Key: " + ret);
            return;
        }

        if (true == WebProc.Instance.m_Log)
        {
            Debug.Log("N: " + ret);
        }

        if (ret == 0)
        {
        }
        else if (ret == 1)
        {
        }
    }

    private void OnHttpRequest(int id, WWW www)
    {
        if (true == WebProc.Instance.m_Log)
        {
            Debug.Log("Recv UserLogin " + id);
            Debug.Log("diff_time: " + (Time.time - this.request_time).ToString());
        }

        if (false == WebProc.Instance.CheckRecvData(id, www))
        {
            WWWHelper.Instance.SubRequest(id);
            return;
        }

        try
        {
            string recv_msg = WGD.MBDMD5(www.text);

            try
            {
                recv_msg = System.Text.RegularExpressions.Regex.Unescape(recv_msg);
            }
            catch (System.Exception ex)
            {
                GD.DLog("Regex.Unescape:" + ex.ToString());
            }

            if (true == WebProc.Instance.m_Log)
            {
                Debug.Log("Len " + recv_msg.Length + ":" + recv_msg + ":");
            }

            WebProc.Instance.TextObjectLog(recv_msg);

            // With no "{" in the text, IndexOf gives -1 and Substring throws
            // ArgumentOutOfRangeException, which the catch below logs as missing data.
            string msg = recv_msg.Substring(recv_msg.IndexOf("{"));
            msg = msg.Substring(0, msg.LastIndexOf("}") + 1);

            var N = SimpleJSON.JSON.Parse(msg);

            RecvMsg(N);
        }
        catch (System.NullReferenceException ex)
        {
            Debug.Log("No null: " + ex.ToString());
        }
        catch (System.ArgumentOutOfRangeException ex)
        {

            Debug.Log("not recv data: " + ex.ToString());
        }
        // Reached after success or after either caught exception, so SubRequest runs for this id
        // in those cases too.
        WWWHelper.Instance.SubRequest(id);
    }

    void Update()
    {

    }
}
