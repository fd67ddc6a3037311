/*
 * Drives one simulated user through a timed cycle of offline, login, lobby, machine entry, play
 * and machine exit, and reports each step to the server through WebProc request components. The
 * manager calls AIStart once and then AIProcess every frame. AIProcess dispatches to one Update
 * method per state, and each of those walks a small m_ProcessStep counter, adding Time.deltaTime
 * to m_Time until an interval passes; most intervals are drawn at random from the manager's
 * min/max fields. SetState resets the step counter and the timer, so each state starts fresh.
 * During play, spins debit the bet from play points or gift points, periodic gift payouts are
 * credited, and QuitMachine settles both balances back.
 */
using UnityEngine;

public class AlphaNode : MonoBehaviour {
    /// <summary>
    /// Seconds counted while the state is past AI_LOGIN, and reset on entering AI_LOBBY. When it
    /// exceeds m_OnlineInterval, which is drawn as the node leaves AI_OFFLINE, AIProcess logs the
    /// node out.
    /// </summary>
    public float m_OnlineTime;
    public float m_OnlineInterval;
    /// <summary>
    /// Per-state timer and its target. SetState zeroes m_Time but keeps m_Interval, so the login
    /// and machine-in states, which draw no interval of their own, wait out the interval the
    /// previous state drew.
    /// </summary>
    public float m_Time;
    public float m_Interval;

    public int m_AccountType;
    public string m_UserID;
    public string m_UserName;

    /// <summary>
    /// Order matters: AIProcess tests for states greater than AI_LOGIN, and DmAlphaManager uses the
    /// values 0..5 as indices into its counters and labels.
    /// </summary>
    public enum E_AI_STATE {
        AI_OFFLINE = 0,
        AI_LOGIN,
        AI_LOBBY,
        AI_MACHINE_IN,
        AI_PLAY,
        AI_MACHINE_OUT
    };

    public E_AI_STATE m_State;
    public long m_GameMoney;
    public long m_GiftMoney;
    /// <summary>
    /// Credit moved onto the machine by AddPlayCredit and debited by the bet on each spin.
    /// </summary>
    public long m_PlayPoint;
    public long m_GiftPoint;

    public int m_ModuleIndex;
    /// <summary>
    /// -1 means the node is on no machine, as set by AIStart and QuitMachine.
    /// </summary>
    public int m_MachineIndex;
    /// <summary>
    /// Index into bets; m_BetMoney holds the chosen entry.
    /// </summary>
    public int m_BetSelect;
    public int m_BetMoney;
    public int m_SpinCount;

    /// <summary>
    /// When true, spins spend gift points instead of play points. OnBaitThrown flips it whenever
    /// the current pool can't cover a bet.
    /// </summary>
    public bool m_GiftEnabled;

    /// <summary>
    /// Sub-step inside the current state. Steps 0 and 1 each pass in a single frame, and step 2
    /// waits on the timer.
    /// </summary>
    long m_ProcessStep;

    public DmAlphaManager m_Manager;

    /// <summary>
    /// Spin and gift timers used only in UpdatePlay, which resets them in its step 1.
    /// </summary>
    float m_SpinTime = 0;
    float m_SpinInterval = 2.0f;
    float m_GiftTime = 0;
    float m_GiftInterval = 30.0f;

    /// <summary>
    /// Setting the current state again returns early, so the step and timer aren't restarted.
    /// Entering AI_MACHINE_IN clears gift mode so that a new session spends play points first, and
    /// entering AI_LOBBY restarts the online clock.
    /// </summary>
    public void SetState(E_AI_STATE state)
    {
        if (state == m_State)
        {
            return;
        }

        m_State = state;

        m_ProcessStep = 0;
        m_Time = 0.0f;

        if (m_State == E_AI_STATE.AI_MACHINE_IN)
        {
            m_GiftEnabled = false;
        }

        if (m_State == E_AI_STATE.AI_LOBBY)
        {
            m_OnlineTime = 0.0f;
        }
    }

    /// <summary>
    /// Puts the node into its initial offline state with empty balances. The manager sets
    /// m_Manager, the account type and the IDs after this call, because AIStart clears the IDs.
    /// </summary>
    public void AIStart()
    {
        m_OnlineTime = 0.0f;
        m_OnlineInterval = 0.0f;

        m_Time = 0.0f;
        m_Interval = 0.0f;

        m_AccountType = 0;
        m_UserID = string.Empty;
        m_UserName = string.Empty;
        m_State = E_AI_STATE.AI_OFFLINE;

        m_GameMoney = 0;
        m_GiftMoney = 0;
        m_PlayPoint = 0;

        m_ModuleIndex = 0;
        m_MachineIndex = -1;
        m_BetSelect = 0;
        m_BetMoney = 0;
        m_SpinCount = 0;

        m_GiftEnabled = false;
    }

    /// <summary>
    /// Sends a logout only for a node that has an ID and isn't already offline, marking it offline
    /// first. Unlike SetState, it leaves the step and the timer as they are.
    /// </summary>
    public void AIEnd()
    {
        if (m_UserID == string.Empty)
        {
            return;
        }

        if (m_State == E_AI_STATE.AI_OFFLINE)
        {
            return;
        }

        m_State = E_AI_STATE.AI_OFFLINE;

        www_UserLogout www = WebProc.Instance.GetComponent<www_UserLogout>();
        if (www != null)
        {
            www.SendMsg(WebProc.E_URL_TYPE.USER_LOGOUT, m_UserID);
        }
    }

    public void AIProcess()
    {
        // The online clock runs only in lobby, machine-in, play and machine-out.
        if (m_State > E_AI_STATE.AI_LOGIN)
        {
            // 접속 유지 시간이 지나면 로그아웃 시킨다.
            m_OnlineTime += Time.deltaTime;
            if (m_OnlineTime > m_OnlineInterval)
            {
                SetState(E_AI_STATE.AI_OFFLINE);
                www_UserLogout www = WebProc.Instance.GetComponent<www_UserLogout>();
                www.SendMsg(WebProc.E_URL_TYPE.USER_LOGOUT, m_UserID);
            }
        }

        switch(m_State)
        {
            case E_AI_STATE.AI_OFFLINE:     UpdateOffline();    break;
            case E_AI_STATE.AI_LOGIN:       UpdateLogin();      break;
            case E_AI_STATE.AI_LOBBY:       UpdateLobby();      break;
            case E_AI_STATE.AI_MACHINE_IN:  UpdateMachineIn();  break;
            case E_AI_STATE.AI_PLAY:        UpdatePlay();       break;
            case E_AI_STATE.AI_MACHINE_OUT: UpdateMachineOut(); break;
        }
    }

    /// <summary>
    /// Step 0 only advances, which costs one frame. Step 1 draws the login delay and step 2 waits
    /// it out. Example: a draw of 40 means the login starts about 40 s after the node goes offline.
    /// </summary>
    void UpdateOffline()
    {
        if (m_ProcessStep == 0)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 1)
        {
            m_Interval = MyRandom.Range(m_Manager.m_AILoninMin, m_Manager.m_AILoginMax);
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 2)
        {
            m_Time += Time.deltaTime;
            if (m_Time > m_Interval)
            {
                SetState(E_AI_STATE.AI_LOGIN);
                // The session length is drawn after SetState and is then checked by the online
                // clock in AIProcess.
                m_OnlineInterval = MyRandom.Range(m_Manager.m_AILogoutMin, m_Manager.m_AILogoutMax);
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// No new interval is drawn here, so step 2 waits the same delay that UpdateOffline drew.
    /// </summary>
    void UpdateLogin()
    {
        if (m_ProcessStep == 0)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 1)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 2)
        {
            m_Time += Time.deltaTime;
            if (m_Time > m_Interval)
            {
                www_AutoLogin www = WebProc.Instance.GetComponent<www_AutoLogin>();
                www.SendMsg(WebProc.E_URL_TYPE.USER_AUTOLOGIN, m_UserID, "1111", m_UserID, m_AccountType);
                // Step 3 has no action, so the request is sent once and the node stays in AI_LOGIN
                // until SetState is called from outside this method.
                m_ProcessStep++;
            }
        }
        else
        {
        }
    }

    void UpdateLobby()
    {
        if (m_ProcessStep == 0)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 1)
        {
            m_Interval = MyRandom.Range(m_Manager.m_AIMachineInMin, m_Manager.m_AIMachineInMax);
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 2)
        {
            m_Time += Time.deltaTime;
            if (m_Time > m_Interval)
            {
                SetState(E_AI_STATE.AI_MACHINE_IN);
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Waits the interval drawn in UpdateLobby, then picks a machine and a bet and sends a single
    /// machine-in request.
    /// </summary>
    void UpdateMachineIn()
    {
        if (m_ProcessStep == 0)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 1)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 2)
        {
            m_Time += Time.deltaTime;
            if (m_Time > m_Interval)
            {
                m_MachineIndex = MyRandom.Range(0, m_Manager.m_MachineCount);
                m_BetSelect = MyRandom.Range(0, 3);
                // bets has three entries (1, 10, 100), so the draw must stay within 0..2.
                m_BetMoney = bets[m_BetSelect];

                www_MachineIn www = WebProc.Instance.GetComponent<www_MachineIn>();
                www.SendMsg(WebProc.E_URL_TYPE.MACHINE_IN, WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, m_MachineIndex, m_BetMoney);
                // Step 3 has no action, so the node stays in AI_MACHINE_IN until SetState is
                // called from outside this method.
                m_ProcessStep++;
            }
        }
        else
        {
        }
    }

    void UpdatePlay()
    {
        if (m_ProcessStep == 0)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 1)
        {
            // Draws the play length, then buys in with up to 10,000 credit.
            m_Interval = MyRandom.Range(m_Manager.m_AIGamePlayMin, m_Manager.m_AIGamePlayMax);

            OnClick_InsertChips();

            m_SpinTime = 0.0f;
            m_SpinInterval = 2.0f;
            m_GiftTime = 0.0f;
            m_GiftInterval = 30.0f;

            m_ProcessStep++;
        }
        else if (m_ProcessStep == 2)
        {
            m_Time += Time.deltaTime;
            if (m_Time > m_Interval)
            {
                SetState(E_AI_STATE.AI_MACHINE_OUT);
                // This is set after SetState zeroed the timer, so machine-out waits 0.5 s before
                // quitting.
                m_Interval = 0.5f;
            }
            else
            {
                // A spin about every 2 s and a gift credit about every 30 s. Example: a 300 s
                // session gives roughly 150 spins and 10 gift credits.
                m_SpinTime += Time.deltaTime;
                if (m_SpinTime > m_SpinInterval)
                {
                    m_SpinTime = 0.0f;
                    OnBaitThrown();
                }

                m_GiftTime += Time.deltaTime;
                if (m_GiftTime > m_GiftInterval)
                {
                    m_GiftTime = 0.0f;
                    AdaptGiftFishCredit();
                }
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Step 2 waits 0.5 s and then calls QuitMachine, which already sends one machine-out message.
    /// Step 3 sends another one a further 0.5 s later, and step 4 does nothing.
    /// </summary>
    void UpdateMachineOut()
    {
        if (m_ProcessStep == 0)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 1)
        {
            m_ProcessStep++;
        }
        else if (m_ProcessStep == 2)
        {
            m_Time += Time.deltaTime;
            if (m_Time > m_Interval)
            {
                QuitMachine();

                m_Time = 0;
                m_Interval = 0.5f;
                m_ProcessStep++;
            }
        }
        else if(m_ProcessStep == 3)
        {
            m_Time += Time.deltaTime;
            if (m_Time > m_Interval)
            {
                www_MachineOut www = WebProc.Instance.GetComponent<www_MachineOut>();
                www.SendMsg(WebProc.E_URL_TYPE.MACHINE_OUT, 
                    WebProc.Instance.CHANNEL_SELECT_ID, 
                    m_UserID, m_MachineIndex);
                m_ProcessStep++;
            }
        }
        else
        {
        }
    }

    private int[] bets = new int[] { 1, 10, 100 };

    public void OnClick_InsertChips()
    {
        // Fixed buy-in request; InsertChips may lower it to the balance.
        int amount = 10000;
        InsertChips(amount);
    }

    // 크레딧 선택
    void InsertChips(int amount)
    {
        // 회원자금;
        if (m_GameMoney < amount)
        {
            // Caps the buy-in at the whole balance. Example: with 3,000 game money a 10,000
            // request becomes 3,000, and with none nothing is done.
            amount = (int)m_GameMoney;
            if (amount == 0)
            {
                // 머니가 없는 상황에서는 처리하지 않는다.
                return;
            }
        }

        AddPlayCredit(amount);
    }



    /// <summary>
    /// Moves the amount from game money to play points. It reports the module side with code -1 and
    /// a positive amount, then reports a game-money change of minus the amount. Amounts above the
    /// balance are ignored.
    /// </summary>
    public void AddPlayCredit(int amount)
    {
        if (m_GameMoney < amount)
        {
            return;
        }

        m_PlayPoint += amount;
        www_ModulePlayMoneyChange www = WebProc.Instance.GetComponent<www_ModulePlayMoneyChange>();
        www.SendMsg(WebProc.E_URL_TYPE.MODULE_PLAY_MONEY_CHANGE, WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, -1, m_ModuleIndex, m_MachineIndex, amount);

        m_GameMoney -= amount;

        www_GameMoneyChange wwwMoney = WebProc.Instance.GetComponent<www_GameMoneyChange>();
        wwwMoney.SendMsg(WebProc.E_URL_TYPE.GAME_MONEY_CHANGE, m_UserID, -amount);
    }






    /// <summary>
    /// Settles the machine. Play points return to game money and gift points to gift money, and
    /// each is reported to the module with code -2 and a negative amount. The machine-out message
    /// is then sent and the node is marked as being on no machine.
    /// </summary>
    public void QuitMachine()
    {
        if (m_PlayPoint > 0)
        {
            m_GameMoney += m_PlayPoint;
        }

        www_ModulePlayMoneyChange www = WebProc.Instance.GetComponent<www_ModulePlayMoneyChange>();
        // This is sent even with no play points left, in which case the amount is zero.
        www.SendMsg(WebProc.E_URL_TYPE.MODULE_PLAY_MONEY_CHANGE, WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, -2, m_ModuleIndex, m_MachineIndex, -m_PlayPoint);

        m_PlayPoint = 0;

        if (m_GiftPoint > 0)
        {
            m_GiftMoney += m_GiftPoint;

            www_ModuleGiftMoneyChange wwwGift = WebProc.Instance.GetComponent<www_ModuleGiftMoneyChange>();
            wwwGift.SendMsg(WebProc.E_URL_TYPE.MODULE_GIFT_MONEY_CHANGE, WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, -2, m_ModuleIndex, m_MachineIndex, -m_GiftPoint);
        }

        m_GiftPoint = 0;

        www_MachineOut wwwOut = WebProc.Instance.GetComponent<www_MachineOut>();
        wwwOut.SendMsg(WebProc.E_URL_TYPE.MACHINE_OUT, WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, m_MachineIndex);
        m_MachineIndex = -1;
        m_SpinCount = 0;
    }





    /// <summary>
    /// One spin debits m_BetMoney from the active pool and counts it. If the pool can't cover the
    /// bet, the spin only switches pools. Example: a bet of 100 with 50 play points turns gift mode
    /// on, and if gift points are also below 100 the next spin turns it off again.
    /// </summary>
    void OnBaitThrown()
    {

        if (m_GiftEnabled)
        {
            if ((m_GiftPoint > 0) && (m_GiftPoint >= m_BetMoney))
            {
                m_GiftPoint -= m_BetMoney;

                www_ModuleGiftMoneyChange www = WebProc.Instance.GetComponent<www_ModuleGiftMoneyChange>();
                www.SendMsg(WebProc.E_URL_TYPE.MODULE_GIFT_MONEY_CHANGE,
                    WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, 0, m_ModuleIndex, m_MachineIndex, -m_BetMoney);
                m_SpinCount++;
            }
            else
            {
                m_GiftEnabled = false;
            }
        }
        else
        {
            if ((m_PlayPoint > 0) && (m_PlayPoint >= m_BetMoney))
            {
                m_PlayPoint -= m_BetMoney;

                www_ModulePlayMoneyChange www = WebProc.Instance.GetComponent<www_ModulePlayMoneyChange>();
                www.SendMsg(WebProc.E_URL_TYPE.MODULE_PLAY_MONEY_CHANGE,
                    WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, 0, m_ModuleIndex, m_MachineIndex, -m_BetMoney);
                m_SpinCount++;
            }
            else
            {
                m_GiftEnabled = true;
            }
        }
    }

    /// <summary>
    /// Nine entries, drawn uniformly by index, so pay is 1 in 4 of 9 draws, 2 in 3 of 9 and 3 in 2
    /// of 9. Each pay value also indexes giftFishLengths, whose slot 0 this table never reaches.
    /// </summary>
    private readonly int [] giftFishPayTable = { 1, 2, 3, 1, 2, 3, 1, 2, 1 };
    private readonly string[] giftFishLengths = { string.Empty, "14.5 CM", "16.0 CM", "18.5 CM" };

    /// <summary>
    /// GetGiftFishInfo treats a pay of 0 as not yet drawn.
    /// </summary>
    DmGiftFishInfo currentGiftFishInfo = new DmGiftFishInfo();

    void UpdateGiftFishInfo()
    {
        int index = MyRandom.Range(0, 9);

        currentGiftFishInfo.pay = giftFishPayTable[index];
        // Pay and length come from the same index, so each pay always pairs with its own length
        // label.
        currentGiftFishInfo.length = giftFishLengths[giftFishPayTable[index]];
    }
  
    /// <summary>
    /// Draws at once if nothing has been drawn yet. Otherwise it returns the value left by the
    /// previous draw and schedules a fresh draw 0.2 s later through Unity's Invoke.
    /// </summary>
    public DmGiftFishInfo GetGiftFishInfo()
    {
        if (currentGiftFishInfo.pay == 0)
        {
            UpdateGiftFishInfo();
        }

        Invoke("UpdateGiftFishInfo", 0.2f);

        return currentGiftFishInfo;
    }

    /// <summary>
    /// Skipped while disconnected. Credits the bet times the pay. Example: a bet of 10 with pay 3
    /// adds 30 gift points and reports them with code 2. A bet of 0 gives 0, and then nothing is
    /// sent.
    /// </summary>
    void AdaptGiftFishCredit()
    {
        if (!WebProc.Instance.m_Connected)
        {
            return;
        }

        int giftPoint = m_BetMoney * GetGiftFishInfo().pay;
        if (giftPoint == 0)
        {
            return;
        }

        m_GiftPoint += giftPoint;

        www_ModuleGiftMoneyChange www = WebProc.Instance.GetComponent<www_ModuleGiftMoneyChange>();
        www.SendMsg(WebProc.E_URL_TYPE.MODULE_GIFT_MONEY_CHANGE,
            WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, 2, m_ModuleIndex, m_MachineIndex, giftPoint);
    }

    /// <summary>
    /// Reports a win to the module gift balance with code 1, without changing m_GiftPoint.
    /// </summary>
    void OnPlayingWinsBegin(int amount)
    {
        www_ModuleGiftMoneyChange www = WebProc.Instance.GetComponent<www_ModuleGiftMoneyChange>();
        www.SendMsg(WebProc.E_URL_TYPE.MODULE_GIFT_MONEY_CHANGE, WebProc.Instance.CHANNEL_SELECT_ID, m_UserID, 1, m_ModuleIndex, m_MachineIndex, amount);
    }
}
