/*
 * Sends a logout request for one user ID through WebProc and handles the JSON reply the same way
 * as the login handler: check it, decode it with WGD.MBDMD5, unescape it, cut it to the outermost
 * braces and parse it. A reply whose "nResult" is 10000 or more is handled as a notice rather than
 * a plain result. For 10000, the node named by "@nID" is looked up through DmAlphaManager and set
 * to AI_OFFLINE.
 */
using UnityEngine;
using SimpleJSON;
using System;

public class www_UserLogout : MonoBehaviour
{
    float request_time;
    void Start()
    {
    }

    public void SendMsg(WebProc.E_URL_TYPE msg, string UserID)
    {
        var param = new System.Collections.Generic.Dictionary<string, string>();

        param.Add("p_szID", WGD.MBEMD5(UserID));

        request_time = Time.time;
        WebProc.Instance.Send(msg, param, OnHttpRequest);
    }

    void RecvMsg(JSONNode N)
    {
        int ret = -1;

        if (false == Int32.TryParse(N["nResult"], out ret))
        {
            ret = -1;
            GD.DLog("N No Key: " + ret);
            return;
        }

        // Codes of 10000 and above are handled in this block, which then returns; lower codes fall
        // through.
        if (ret >= 10000)
        {
            switch (ret)
            {
                case 10000:
                    {
                        AlphaNode alpha = null;

                        // ret is reused to hold the node id, so the log below prints the id, not
                        // 10000. If "@nID" is missing or not a number, alpha stays null and
                        // nothing changes.
                        if (true == Int32.TryParse(N["@nID"], out ret))
                        {
                            alpha = DmAlphaManager.Instance.FindAlphaNode(ret);
                        }

                        if (alpha != null)
                        {
                            alpha.SetState(AlphaNode.E_AI_STATE.AI_OFFLINE);

                            if (true == WebProc.Instance.m_Log)
                            {
                                Debug.Log("RecvMsg UserLogout @nID " + ret);
                            }
                        }
                    }
                    break;
                // Any other code of 10000 or more is only logged.
                default:
                    {
                        if (true == WebProc.Instance.m_Log)
                        {
                            Debug.Log("RecvMsg UserLogout nResult " + ret);
                        }
                    }
                    break;
            }
            return;
        }

        if (ret == 0)
        {
        }
    }

    private void OnHttpRequest(int id, WWW www)
    {
        if (true == WebProc.Instance.m_Log)
        {
            GD.DLog("Recv UserLogout " + id);
            GD.DLog("diff_time: " + (Time.time - this.request_time).ToString());
        }

        if (false == WebProc.Instance.CheckRecvData(id, www))
        {
            WWWHelper.Instance.SubRequest(id);
            return;
        }

        // A NullReferenceException or ArgumentOutOfRangeException from decoding or cutting the
        // text is logged, and SubRequest still runs for this id afterwards.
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
                GD.DLog("Len " + recv_msg.Length + ":" + recv_msg + ":");
            }

            WebProc.Instance.TextObjectLog(recv_msg);

            string msg = recv_msg.Substring(recv_msg.IndexOf("{"));
            msg = msg.Substring(0, msg.LastIndexOf("}") + 1);

            var N = JSON.Parse(msg);

            RecvMsg(N);
        }
        catch (System.NullReferenceException ex)
        {
            GD.DLog("No null: " + ex.ToString());
        }
        catch (System.ArgumentOutOfRangeException ex)
        {
            GD.DLog("not recv data: " + ex.ToString());
        }
        WWWHelper.Instance.SubRequest(id);
    }
}
