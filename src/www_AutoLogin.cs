using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;

public class www_AutoLogin : MonoBehaviour {

    private float request_time;

    void Start() {

    }

    /// <summary>
    /// 자동로그인.
    /// </summary>
    public void SendAutoLogin(WebProc.E_URL_TYPE msg) {
        string DeviceID = MyUtil.GetAndroidDeviceID();
        string UserID = string.Empty;
        string Pwd = string.Empty;

        if (DeviceID.Length > 50) {
            UserID = DeviceID.Substring(0, 50);
        }
        else {
            UserID = DeviceID;
        }
        
        // 게스트계정.
        UserInfo.Instance.m_UserID = UserID;
        UserInfo.Instance.m_UserPwd = Pwd;
        UserInfo.Instance.m_DeviceID = DeviceID;

        DmAppMgr.ins_.userInfo.AccountType = DmAccountType.kGuest;

        if(UserID.Length > 1 || DeviceID.Length > 1) {
            SendMsg(msg, UserID, Pwd, DeviceID, (int)DmAppMgr.ins_.userInfo.AccountType);
        } else {
            #if UNITY_IPHONE
            DmActivityLogin act_login = DmRefs.ins_.loginActivity;
            if(act_login != null) {
                act_login.SetLoginState(DmLoginState.kConnect);
            }
            #endif
        }
    }

    public void SendMsg(WebProc.E_URL_TYPE msg, string UserID, string Pwd, string DeviceID, int AccountType) {
        Dictionary<string, string> param_list = new Dictionary<string, string>();
        param_list.Add("p_szID", WGD.MBEMD5(UserID));
        param_list.Add("p_szPW", WGD.MBEMD5(Pwd));
        param_list.Add("p_szDeviceID", WGD.MBEMD5(DeviceID));
        param_list.Add("p_nAccountType", WGD.MBEMD5(AccountType.ToString()));

        request_time = Time.time;

        WebProc.Instance.Send(msg, param_list, OnHttpRequest);
    }

    private void RecvMsg(SimpleJSON.JSONNode N) {
        int result = -1;
        // Assign result with int.
        if (!int.TryParse(N["nResult"], out result)) {
            result = -1;
            GD.DLog("N No Key: " + result);
            GD.SLog("N No Key: " + result);
            return;
        } else {
            if (WebProc.Instance.m_Log) 
                GD.DLog("N: " + result);
        }
        
        if (result >= 10000) {
            if (result == 10000 || result == 10001) {
                // 로그인
                long temp = 0;

                AlphaNode node = null;

                int playerId = -1;

                if (int.TryParse(N["@nID"], out playerId)) {
                    node = DmAlphaManager.Instance.FindAlphaNode(playerId);
                }

                if (node != null) {
                    node.m_UserName = N["v_UserName"].Value;

                    if (long.TryParse(N["v_Point"], out temp)) {
                        node.m_GameMoney = temp;
                    }

                    if (long.TryParse(N["v_Gift"], out temp)) {
                        node.m_GiftMoney = temp;
                    }

                    node.SetState(AlphaNode.E_AI_STATE.AI_LOBBY);
                }

            }
            else {
                AlphaNode node = null;

                int playerId = -1;

                if (int.TryParse(N["@nID"], out playerId)) {
                    node = DmAlphaManager.Instance.FindAlphaNode(playerId);
                }

                if (node != null) {
                    node.SetState(AlphaNode.E_AI_STATE.AI_OFFLINE);
                }
            }

            return;            
        }
        
        
        switch (result) {
            // 로그인
            case 0:
            // 회원가입.
            case 1:
                if (result == 1) {
                    GD.DLog("자동 회원가입");
                }

                long temp = 0;
                int iTemp = 0;
                int avatar = 0;
                int costume = 0;

                DmAppMgr.ins_.userInfo.UserName = N["v_UserName"].Value;

                if (long.TryParse(N["v_Point"], out temp)) {
                    DmAppMgr.ins_.userInfo.GameMoney = temp;
                }

                if (long.TryParse(N["v_Gift"], out temp)) {
                    DmAppMgr.ins_.userInfo.GiftMoney = temp;
                }

                if (long.TryParse(N["v_AddPoint"], out temp)) {
                    DmAppMgr.ins_.userInfo.BonusMoney = temp;
                }
                
                if (int.TryParse(N["v_AvatarType"], out iTemp)) {
                    avatar = iTemp;
                }

                if (int.TryParse(N["v_CostumeType"], out iTemp)) {
                    costume = iTemp;
                }

                if (! string.IsNullOrEmpty(DmAppMgr.ins_.userInfo.UserName) ) {
                    DmAppMgr.ins_.userInfo.AddAvatar(avatar, costume, DmAppMgr.ins_.userInfo.UserName, true);

                    WebProc.Instance.GetComponent<www_AvatarCreate>().SendMsg(WebProc.E_URL_TYPE.AVATAR_CREATE, UserInfo.Instance.m_UserID, avatar, costume, DmAppMgr.ins_.userInfo.UserName);
                }

                if(DmAppMgr.ins_.userInfo.BonusMoney > 0) {
                    DmAppMgr.ins_.userInfo.GameMoney -= DmAppMgr.ins_.userInfo.BonusMoney;
                    DmAppMgr.ins_.userInfo.GameMoney += DmAppMgr.ins_.userInfo.BonusMoney;
                    DmAppMgr.ins_.userInfo.BonusMoney = 0;
                }

                // 캐릭터 선택화면.
                if (DmAppMgr.ins_.userInfo.UserName.Length > 0 ) {
                    JActivityMgr.ins_.PushActivity(DmRefs.ins_.selectSpotActivity, JActivityDirection.kCenter);
                    WebProc.Instance.GetComponent<www_ChannelInfo>().SendMsg(WebProc.E_URL_TYPE.CHANNEL_INFO);
                } else {
                    JActivityMgr.ins_.PushActivity(DmRefs.ins_.selectCharsActivity, JActivityDirection.kCenter);
                }

                WebProc.Instance.GetComponent<www_JackpotInfo>().SendMsg(WebProc.E_URL_TYPE.JACKPOT_INFO);
                WebProc.Instance.GetComponent<www_ShaftRatio>().SendMsg(WebProc.E_URL_TYPE.SHAFTRATIO);

                break;
            case 4:
                GD.DLog("자동 로그인 실패");
                GD.SLog("자동 로그인 실패");
                DmActivityLogin act_login_ = DmRefs.ins_.loginActivity;
                if (act_login_ != null) {
                    act_login_.SetLoginState(DmLoginState.kConnect);
                }
                break;
            default:
                GD.DLog("자동 로그인 실패 " + result);
                GD.SLog("자동 로그인 실패 " + result);
                DmActivityLogin act_login__ = DmRefs.ins_.loginActivity;
                if (act_login__ != null) {
                    act_login__.SetLoginState(DmLoginState.kConnect);
                }
                break;
        }        
    }

    /// <summary>
    /// http request delegate.
    /// </summary>
    void OnHttpRequest(int id, WWW www) {
        if (WebProc.Instance.m_Log) {
            GD.DLog("Recv AutoLogin " + id);
            GD.DLog("diff_time: " + (Time.time - request_time).ToString());
        }

        if (!WebProc.Instance.CheckRecvData(id, www)) {
            WWWHelper.Instance.SubRequest(id);
            GD.SLog("CheckRecvData == false");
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
            GD.SLog("No null: " + e.ToString());
        }
        catch (System.ArgumentOutOfRangeException e) {
            GD.DLog("not recv data: " + e.ToString());
            GD.SLog("not recv data: " + e.ToString());
        }

        WWWHelper.Instance.SubRequest(id);
    }
}
