/*
 * Routes the game's HTTP calls: each E_URL_TYPE value picks a path from URL_STRINGS and also
 * serves as the request id that WWWHelper uses to match a reply to its callback. GetUrl joins that
 * path to a base address: URL_SERVER_INFO for DM2016, otherwise the channel server chosen by
 * CHANNEL_SELECT_ID from the entries SetUrlServer has filled in, so SetUrlServer must run before
 * any channel request. Send registers the callback, OnHttpRequest by default, and posts; replies
 * pass CheckRecvData, are unwrapped with WGD.MBDMD5 and parsed as JSON. The www_ request classes
 * reuse Send, CheckRecvData, TextObjectLog and m_Log, and quitting sends a logout through the
 * www_UserLogout component.
 */
using UnityEngine;
using System;
using System.Text;    //include the System.text namespace
using System.Collections.Generic;
using SimpleJSON;  //include the SimpleJSON namespace

using UnityEngine.UI;//include the UnityEngine.UI namespace


public class WebProc : MonoSingleton<WebProc>
{
    /// <summary>
    /// Each member's integer value indexes URL_STRINGS and is also the WWWHelper request id, so
    /// members and paths must stay in the same order; MEMBER_JOIN is 2 and selects the third path.
    /// </summary>
    public enum E_URL_TYPE
    {
        PING,       /// 핑
        DM2016,     /// 통신
        MEMBER_JOIN,    /// 회원가입
        USER_AUTOLOGIN, /// 자동로그인
        USER_LOGIN,     /// 로그인
        USER_LOGOUT,    /// 로그아웃
        GAME_MONEY_CHANGE,  /// 게임머니 증감
        GIFT_MONEY_CHANGE,  /// 선물머니 증감
        MODULE_PLAY_MONEY_CHANGE,  /// 모듈게임머니 증감
        MODULE_GIFT_MONEY_CHANGE,  /// 모듈선물머니 증감
        AVATAR_CREATE,  /// 아바타 생성
        AVATAR_SELECT,  /// 아바타 선택
        MACHINE_IN,     /// 게임 선택
        MACHINE_OUT,    /// 게임 종료
        MACHINE_ALL_CONNECT,    /// 현재 게임중인 머신정보
        MACHINE_INFO,     /// 개별 슬롯머신 잭팟과 누적횟수 확인
        JACKPOT_INFO,   /// 잭팟 확인
        SHAFTRATIO,     /// 타수율 확인
        CHANNEL_SELECT,     /// 채널선택
        CHANNEL_INFO,       /// 채널정보
    };


    /// <summary>
    /// Set once OneInit has reset UserInfo, so later OneInit calls only log.
    /// </summary>
    bool m_OneInit = false;
    /// <summary>
    /// When true, TextObjectLog called without a target writes into the Test_Send Text found in the
    /// scene.
    /// </summary>
    bool m_LogTextObjectFlag = true;

    /// <summary>
    /// Next free slot in URL_SERVER; after three SetUrlServer calls it is 3.
    /// </summary>
    [ReadOnly]
    public int CHANNEL_CREATE_INDEX = 0;
    /// <summary>
    /// Selected channel, used 1-based into URL_SERVER; 0 falls back to the first server, the same
    /// one channel 1 uses.
    /// </summary>
    [ReadOnly]
    public int CHANNEL_SELECT_ID = 0;

    E_URL_TYPE m_CurrentUrlType;
    /// <summary>
    /// Set by SendMemberJoinMsg so that OnHttpRequest can log the elapsed seconds.
    /// </summary>
    float request_time = 0f;


    /// <summary>
    /// Base address for DM2016 requests; Start may replace it.
    /// </summary>
    [SerializeField]
    string URL_SERVER_INFO = "http://203.0.113.10";
    /// <summary>
    /// Per-channel base addresses in registration order, grown one slot at a time by SetUrlServer.
    /// </summary>
    [SerializeField, ReadOnly]
    string[] URL_SERVER;
    string[] URL_STRINGS = 
    {
        //서버API
        "/dm2016/php/mp_Ping.php",
        "/dm2016/php/mp_DM2016.php",
        "/dm2016/php/mp_MemberJoin.php",
        "/dm2016/php/mp_UserAutoLogin.php",
        "/dm2016/php/mp_UserLogin.php",
        "/dm2016/php/mp_UserLogout.php",
        "/dm2016/php/mp_GameMoneyChange.php",
        "/dm2016/php/mp_GiftMoneyChange.php",
        "/dm2016/php/mp_ModulePlayMoneyChange.php",
        "/dm2016/php/mp_ModuleGiftMoneyChange.php",
        "/dm2016/php/mp_AvatarCreate.php",
        "/dm2016/php/mp_AvatarSelect.php",
        "/dm2016/php/mp_MachineIn.php",
        "/dm2016/php/mp_MachineOut.php",
        "/dm2016/php/mp_MachineAllConnect.php",
        "/dm2016/php/mp_MachineInfo.php",
        "/dm2016/php/mp_JackpotInfo.php",
        "/dm2016/php/mp_ShaftRatio.php",
        "/dm2016/php/mp_ChannelSelect.php",
        "/dm2016/php/mp_ChannelInfo.php",
    };

    /// <summary>
    /// Base address priority: BundleManager's bundleUrl if the manager exists, then a non-empty
    /// saved "bundleUrl" preference, else the serialized value.
    /// </summary>
    public void Start()
    {
        OneInit();

        if(BundleManager.instance != null)
            URL_SERVER_INFO = BundleManager.instance.bundleUrl;
        else
        {
            // PlayerPrefs.GetString returns an empty string for a missing key, so the length check
            // keeps the serialized default in that case.
            string savedBundleUrl = PlayerPrefs.GetString("bundleUrl");
            if (savedBundleUrl.Length > 0)
                URL_SERVER_INFO = savedBundleUrl;
        }
    }

    void OneInit()
    {
        GD.DLog("WebProc OneInit");

        if (!m_OneInit)
        {
            UserInfo.Instance.Reset();

            
            m_OneInit = true;
        }
    }

    
    /// <summary>
    /// 서립별 서버 주소를 세팅합니다.
    /// </summary>
    /// <param name="url"></param>
    public void SetUrlServer(string url)
    { 
        // Array.Resize on a null array creates a new one, so the first call with index 0 yields a
        // one-element array; later calls grow it by one whenever the index reaches its length.
        if (URL_SERVER == null || URL_SERVER.Length <= CHANNEL_CREATE_INDEX)
        {
            System.Array.Resize(ref URL_SERVER, CHANNEL_CREATE_INDEX + 1);

        }

        URL_SERVER[CHANNEL_CREATE_INDEX] = url;
        // Registration order defines channel numbers: the first URL becomes channel 1 at index 0,
        // the second channel 2 at index 1.
        CHANNEL_CREATE_INDEX++;
    }

    /// <summary>
    /// url 을 리턴합니다.
    /// </summary>
    public string GetUrl(WebProc.E_URL_TYPE urlType)
    {
        m_CurrentUrlType = urlType;

        // DM2016 ignores the channel selection and uses the base address set in Start.
        if (m_CurrentUrlType == E_URL_TYPE.DM2016)
            return URL_SERVER_INFO + URL_STRINGS[(int)urlType];

        // Example: CHANNEL_SELECT_ID 2 with MACHINE_IN joins URL_SERVER[1] and URL_STRINGS[12]; an
        // id past the registered count, or no servers registered at all, makes this indexing
        // throw.
        if (CHANNEL_SELECT_ID == 0)
            return URL_SERVER[0] + URL_STRINGS[(int)urlType];
        return URL_SERVER[CHANNEL_SELECT_ID - 1] + URL_STRINGS[(int)urlType];
    }

    /// <summary>
    /// 지정된 URL 에 함수를 호출합니다.
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="data"></param>
    /// <param name="func"></param>
    public void Send(E_URL_TYPE msg, Dictionary<string, string> data = null, WWWHelper.HttpRequestDelegate func = null)
    {
        // While not connected only DM2016 gets through: the first test drops every type except
        // PING and DM2016, and the second drops PING.
        if (Instance.m_Connected == false)
        {
            if (msg != WebProc.E_URL_TYPE.PING &&
                msg != WebProc.E_URL_TYPE.DM2016)
                return;
            if (msg == WebProc.E_URL_TYPE.PING)
                return;
        }
        
        string url = GetUrl(msg); 
        
        WWWHelper wwwh = WWWHelper.Instance;
        

        // The callback is registered under the same integer id that is posted below, so the reply
        // can be matched to it.
        if (func == null)
            wwwh.AddRequest((int)msg, OnHttpRequest);
        else wwwh.AddRequest((int)msg, func);

        // data may be null, as the jackpot poll sends no arguments.
        wwwh.post((int)msg, url, data);
    }

    
    /// <summary>
    /// 서버에 회원가입 정보를 요청하고 받습니다.
    /// </summary>
    public void SendMemberJoinMsg(string UserName, string Pwd, string UserNick)
    {
        // Values go in as given; no callback is passed, so the reply reaches OnHttpRequest and
        // from there RecvMemberJoinMsg.
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("p_szID", UserName);
        args.Add("p_szPW", Pwd);
        args.Add("p_szNick", UserNick);
                
        request_time = Time.time;
        Send(E_URL_TYPE.MEMBER_JOIN, args);

        
    }

    /// <summary>
    /// Check Recv Data
    /// </summary>
    public bool CheckRecvData(int id, WWW www)
    {
        // Returns false on any transport error or empty body; callers then release the id with
        // SubRequest themselves.
        if (!String.IsNullOrEmpty(www.error))
        {
            GD.DLog("OnHttpRequest Error:  id: " + id + ", " + www.error);

			// Four error texts, matched case-insensitively, show the ErrorControl screen; any
			// other error text is only logged.
			if (www.error.IndexOf("Failed to connect", StringComparison.OrdinalIgnoreCase) != -1)
			{
				ErrorControl.Instance.Show();
				GD.DLog("Network not connected");
			}
			else if (www.error.IndexOf("Could not resolve host", StringComparison.OrdinalIgnoreCase) != -1)
			{
				ErrorControl.Instance.Show();
				GD.DLog("Network not connected");
			}
            else if (www.error.IndexOf("500 Internal Server Error", StringComparison.OrdinalIgnoreCase) != -1)
            {
                ErrorControl.Instance.Show();
                GD.DLog("Network not connected");
            }
            else if (www.error.IndexOf("404 Not Found", StringComparison.OrdinalIgnoreCase) != -1)
            {
                ErrorControl.Instance.Show();
                GD.DLog("Network not connected");
            }
                    

            return false;
        }

        // A reply with no error but no body is also rejected, after its id is logged.
        if (String.IsNullOrEmpty(www.text))
        {
            GD.DLog("OnHttpRequest blink:  id: " + id + ", ");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Text 오브젝트 체크하기
    /// </summary>
    public void TextObjectLog(string data, Text textObject = null)
    {
        // An empty string is only logged; an explicit Text target takes precedence over the scene
        // lookup.
        if (data.Length > 0)
        {
            if (textObject != null)
                textObject.text = data;
            else
            {
                if (m_LogTextObjectFlag)
                {
                    // Looked up by full hierarchy path on each call; nothing happens if the object
                    // or its Text component is missing.
                    GameObject obj = GameObject.Find("/PPP_WebProc/Test_Send");
                    if (obj != null)
                    {
                        Text t = obj.GetComponent<Text>();
                        if (t)
                        {
                            t.text = data;
                        }
                    }
                }
            }
        }
        else GD.DLog("Text NULL");

    }

    

    /// <summary>
    /// Send reads this through Instance, so the singleton's flag governs every caller.
    /// </summary>
    [ReadOnly]
    public bool m_Connected = false;
    /// <summary>
    /// Verbose logging switch read by the www_ response handlers.
    /// </summary>
    public bool m_Log = false;

    /// <summary>
    /// Default reply handler for requests sent without their own callback.
    /// </summary>
    void OnHttpRequest(int id, WWW www)
    {
        WWWHelper wwwh = WWWHelper.Instance;

        float diff_time = Time.time - request_time;
        GD.DLog("diff_time: " + diff_time.ToString());

        // On a failed check the id is released and nothing is parsed.
        if (CheckRecvData(id, www) == false)
        {
            wwwh.SubRequest(id);
            return;
        }

        try
        {
            string str = WGD.MBDMD5(www.text);
            // Text before the first brace is dropped; with no brace IndexOf gives -1 and Substring
            // throws ArgumentOutOfRangeException, which is caught below.
            str = str.Substring(str.IndexOf("{"));

            JSONNode N = JSON.Parse(str);
                        
            // Only MEMBER_JOIN has a handler here; replies for other ids are parsed and then
            // ignored.
            switch ((E_URL_TYPE)id)
            {
                case E_URL_TYPE.MEMBER_JOIN:
                    RecvMemberJoinMsg(N);
                    break;
            }

        }
        catch (System.NullReferenceException e)
        {
            GD.DLog("No null: " + e.ToString());
        }
        catch (ArgumentOutOfRangeException e)
        {
            GD.DLog("not recv data: " + e.ToString());
        }

        // Also reached after either caught exception, so the id is released on those paths.
        wwwh.SubRequest(id);
    }

    /// <summary>
    /// 서버에서 받은 회원가입 결과를 처리합니다.
    /// </summary>
    void RecvMemberJoinMsg(JSONNode N)
    {

        int result = -1;

        // A missing or non-integer nResult is logged and handling stops.
        if (!int.TryParse(N["nResult"], out result))
        {
            result = -1;
            GD.DLog("N No Key: " + result);
            return;
        }
        else
        {
            GD.DLog("N: " + result);
        }

        if (result == 0)
        {
        }
        else if (result == 1)
        {
        }
    }


    /// <summary>
    /// OnApplicationQuit 이건 꼭 있어야 합니다.
    /// </summary>
    void OnApplicationQuit()
    {
        // Looks for www_UserLogout on the singleton's GameObject and sends USER_LOGOUT with the
        // current user id; any exception is swallowed so quitting is not interrupted.
        try
        {
            if (Instance != null && UserInfo.Instance != null)
            {
                www_UserLogout userLogout = Instance.GetComponent<www_UserLogout>();
                if (userLogout != null)
                    userLogout.SendMsg(WebProc.E_URL_TYPE.USER_LOGOUT, UserInfo.Instance.m_UserID);
            }
        }
        catch (Exception)
        {
            return;
        }
    }

}
