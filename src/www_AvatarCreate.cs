/*
 * Sends an avatar-creation request and rebuilds the user's avatar list from the reply. SendMsg
 * wraps each of four fields with WGD.MBEMD5 and hands WebProc.Send its own OnHttpRequest. That
 * handler checks the reply with WebProc.CheckRecvData, applies WGD.MBDMD5 and Regex.Unescape, cuts
 * the text to its outer braces and passes the parsed JSON to RecvMsg. On result 0, RecvMsg clears
 * DmAppMgr.ins_.userInfo.Avatars and adds one avatar per valid entry in ResultArray.
 */
using UnityEngine;
using System;
using System.Text;    //include the System.text namespace
using System.Collections.Generic;
using SimpleJSON;  //include the SimpleJSON namespace


/// AvatarCreate 입니다.
public class www_AvatarCreate : MonoBehaviour
{
    /// <summary>
    /// Time of the last send, used only for the elapsed-time log.
    /// </summary>
    float request_time = 0f;

    void Start()
    {
    }
        
    /// <summary>
    /// Sends the avatar create request.
    /// </summary>
    public void SendMsg(WebProc.E_URL_TYPE msg, string UserID, int AvatarType, int CostumeType, string UserName)
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("p_szID", WGD.MBEMD5(UserID));
        args.Add("p_nAvatarType", WGD.MBEMD5(AvatarType.ToString()));
        args.Add("p_nCostumeType", WGD.MBEMD5(CostumeType.ToString()));
        args.Add("p_szUserName", WGD.MBEMD5(UserName));        
        
        request_time = Time.time;
        // Passing OnHttpRequest routes the reply here rather than to WebProc's default handler.
        WebProc.Instance.Send(msg, args, OnHttpRequest);
    }
    
    void RecvMsg(JSONNode N)
    {
        
        int key  = -1;
        int id  = 0;
        int type = 0;
        string name = string.Empty;

        // key holds the nResult code here and is later reused as the scratch target for each
        // integer field.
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

        // Only result 0 touches the avatar list; other codes are ignored without a log.
        if (key == 0)
        {
            if (WebProc.Instance.m_Log)
                Debug.Log("RecvMsg AvatarCreate " + key);

            // Cleared first so the list holds exactly the avatars in this reply; a ResultArray
            // with no valid entries leaves it empty.
            DmAppMgr.ins_.userInfo.Avatars.Clear();

            string AvatarText = N["ResultArray"].Value.Trim();

            char[] charSeparators = new char[] { ';' };
            char[] charSeparators2 = new char[] { ',' };

            // Entries are separated by ';' and fields by ','. Example: "3,1,abc;" gives "3,1,abc",
            // which adds id 3, type 1, name abc, plus a trailing empty entry whose id never
            // parses, so it is skipped.
            string[] Item_List_AvatarText = AvatarText.Split(charSeparators);
            foreach (string str_AvatarText in Item_List_AvatarText)
            {
                string[] str_AvatarText_Arr = str_AvatarText.Split(charSeparators2);

                {
                    // 아바타 인덱스
                    id = -1;

                    type = 0;
                    name = string.Empty;

                    for (int i = 0; i < str_AvatarText_Arr.Length; i++)
                    {
                        if (i == 0)
                        {
                            // A non-integer id leaves id at -1, which keeps the entry from being
                            // added.
                            if (!int.TryParse(str_AvatarText_Arr[i], out key))
                                continue;
                            id = key;
                        }
                        else if (i == 1)
                        {
                            // A non-integer type keeps the default 0.
                            if (!int.TryParse(str_AvatarText_Arr[i], out key))
                                continue;
                            type = key;
                        }
                        else if (i == 2)
                        {
                            // The name is taken as is; fields after the third are ignored.
                            name = str_AvatarText_Arr[i];
                        }
                    }

                    if (str_AvatarText_Arr.Length > 0)
                    {
                        if (id != -1)
                        {
                            DmAppMgr.ins_.userInfo.AddAvatar(id, type, name, false);

                            if (WebProc.Instance.m_Log)
                                Debug.Log(" AddAvatar " + id + " , " + type + " , " + name);
                        }
                    }
                }
            }            
        }

    }

    void OnHttpRequest(int id, WWW www)
    {
        if (WebProc.Instance.m_Log)
        {
            Debug.Log("Recv AvatarCreate " + id);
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
				// Turns escape sequences in the text into characters; if that fails, the text is
				// used unchanged.
				str = System.Text.RegularExpressions.Regex.Unescape(str);
			}
            catch (Exception e)
			{
				GD.DLog("Regex.Unescape:" + e.ToString());
			}
            if (WebProc.Instance.m_Log)
                Debug.Log("Len " + str.Length + ":" + str + ":");

            // Shows the decoded text in the debug Text object.
            WebProc.Instance.TextObjectLog(str);

            // Keeps the text from the first '{' to the last '}', so "ab{...}cd" becomes "{...}". A
            // missing '{' makes Substring throw ArgumentOutOfRangeException, caught below; a
            // missing '}' leaves an empty string.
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

        // Releases the request id after a handled reply and after either caught exception type.
        WWWHelper.Instance.SubRequest(id);
    }
}
