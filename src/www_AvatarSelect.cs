/*
 * Sends an avatar-selection request with the same four WGD.MBEMD5-wrapped fields as avatar
 * creation, through WebProc.Send with its own callback. The reply goes through
 * WebProc.CheckRecvData, WGD.MBDMD5, Regex.Unescape and trimming to the outer braces. RecvMsg then
 * reads nResult and only logs it.
 */
using UnityEngine;
using System;
using System.Text;    //include the System.text namespace
using System.Collections.Generic;
using SimpleJSON;  //include the SimpleJSON namespace


/// AvatarSelect 입니다.
public class www_AvatarSelect : MonoBehaviour
{
    float request_time = 0f;

    void Start()
    {
    }

    /// <summary>
    /// Sends the avatar select request.
    /// </summary>
    public void SendMsg(WebProc.E_URL_TYPE msg, string UserID, int AvatarType, int CostumeType, string UserName)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("p_szID", WGD.MBEMD5(UserID));
        args.Add("p_nAvatarType", WGD.MBEMD5(AvatarType.ToString()));
        args.Add("p_nCostumeType", WGD.MBEMD5(CostumeType.ToString()));
        args.Add("p_szUserName", WGD.MBEMD5(UserName));
        
        request_time = Time.time;
        WebProc.Instance.Send(msg, args, OnHttpRequest);
    }

    void RecvMsg(JSONNode N)
    {
        int key = -1;
        

        // A missing or non-integer nResult is logged and handling stops.
        if (!int.TryParse(N["nResult"], out key))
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

        if (key == 0)
        {
            if (WebProc.Instance.m_Log)
                Debug.Log("RecvMsg AvatarSelect " + key);
        }

    }

    void OnHttpRequest(int id, WWW www)
    {
        if (WebProc.Instance.m_Log)
        {
            Debug.Log("Recv AvatarSelect " + id);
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
				// If unescaping fails, the text is parsed unchanged.
				str = System.Text.RegularExpressions.Regex.Unescape(str);
			}
            catch (Exception e)
			{
				GD.DLog("Regex.Unescape:" + e.ToString());
			}

            if (WebProc.Instance.m_Log)
                Debug.Log("Len " + str.Length + ":" + str + ":");

            WebProc.Instance.TextObjectLog(str);

            // Cuts the text to the span from the first '{' to the last '}'; no '{' throws
            // ArgumentOutOfRangeException, which is caught below.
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

        // Releases the request id on the success path and after either caught exception type.
        WWWHelper.Instance.SubRequest(id);
    }
}
