/*
 * Controls one slot machine instance. It reads its module number from the last character of its
 * GameObject name, keeps play money, gift money and spin bookkeeping in gameStatus, and drives the
 * slot from Update. DmGameMgr binds it to a machine with EnterMachine and releases it through
 * ReturnToLobby or QuitMachine. QuitMachine refunds money, reports to the web layer and
 * deactivates the object. While active, each queued spin starts the slot once it is idle, and
 * after a randomly chosen number of spins a random visual symptom is triggered. A separate Invoke
 * timer alternates day and night background tints.
 */
using UnityEngine;
using DG.Tweening;

public class DmGameModule : MonoBehaviour {

    /// <summary>
    /// Set in Awake from the final character of the object name, so the name must end in a digit
    /// that is a valid index into DmGameMgr's arrays (0 to 2).
    /// </summary>
    [SerializeField]
    int moduleIndex;

    public DmGameModuleUI ui;
    public DmFishingGame2 fishingGame;
    public DmSlotGame slotGame;
    public JSlot slot;
    public DmSpinPointMgr spinIndicator;


    bool canThrowBait;

    /// <summary>
    /// Money and spin bookkeeping for this module. It is reachable through GameStatus, which Update
    /// also uses for the symptom counters.
    /// </summary>
    [SerializeField]
    DmGameModuleStatus gameStatus = new DmGameModuleStatus();

    /// <summary>
    /// module이 하고있는 machineIndex / 이 값을 등록하지 않으면 다른 유저는 들어올 수 없다.
    /// - 이 값은 msg->slotMachineIndex-1이다. (로컬에서 select된 순번-1), 등록하지 않으면 (-1)이 된다.
    /// </summary>
    public int machineIndex = -1;

    ///////////////////////////////////////////symptom test.
    public int[,] eventWins; /// main_reel visual areas 
    /// <summary>
    /// These two sprites tween to nightColor at night and back to white by day, each over
    /// symptomTransitionTime seconds.
    /// </summary>
    public SpriteRenderer testBg;
    public SpriteRenderer testBg2;
    public Color nightColor;
    /// <summary>
    /// Each phase length is picked at random per switch: a day lasts 60, 120, 360 or 480 seconds,
    /// and a night lasts 40, 50 or 60 seconds.
    /// </summary>
    readonly float[] dayTimes = new float[]{ 60.0f, 120.0f, 360.0f, 480.0f };
    readonly float[] nightTimes = new float[]{ 40.0f, 50.0f, 60.0f};
    /// <summary>
    /// Current background phase. SetSymptomState writes it, and HandleDayNight flips it.
    /// </summary>
    DmSymptomState dayNightState;
    /// <summary>
    /// Win camera depths. Update uses the first while the quit popup is open and the second
    /// otherwise.
    /// </summary>
    public float cameraDepthQuitPopup = -1.0f;
    public float cameraDepthOrigin = -0.001f;


    /// <summary>
    /// Prepared ahead of use. A pay of 0 means no roll has been made yet.
    /// </summary>
    private DmGiftFishInfo currentGiftFishInfo = new DmGiftFishInfo( );
    /// <summary>
    /// Nine equally likely entries: pay 1 has 4 chances in 9, pay 2 has 3 and pay 3 has 2. The pay
    /// also indexes giftFishLengths, so pay 2 shows "16.0 CM".
    /// </summary>
    readonly int[] giftFishPayTable = new int[]{ 1, 2, 3, 1, 2, 3, 1, 2, 1};
    readonly string[] giftFishLengths = new string[]{ "", "14.5 CM", "16.0 CM", "18.5 CM" };


    ////////////////symptom
    float symptomTransitionTime = 5.0f;



    /// <summary>
    /// Relies on DmGameMgr.ins_ already being assigned. For example, a name ending in "2" gives
    /// moduleIndex 2 and the third UI.
    /// </summary>
    void Awake() {
        ///gameObject의 name 마지막 글자에서 module인덱스를 획득한다.
        string indexStr = gameObject.name.Substring(gameObject.name.Length - 1, 1);
        moduleIndex = int.Parse(indexStr);
        ui = DmGameMgr.ins_.GetGameModuleUI (moduleIndex);
    }

    void OnEnable (){
        // Every activation starts a fresh day-length timer, and OnDisable cancels it, so a
        // deactivated module stops switching.
        float delay = dayTimes [Random.Range(0, dayTimes.Length)];
        Invoke ("HandleDayNight", delay);
    }

    void OnDisable (){
        CancelInvoke ("HandleDayNight");
    }



    /// <summary>
    /// update 
    /// </summary>
    void Update() {

        // Starts at most one queued spin per frame, and only when the slot is idle and not frozen,
        // so queued spins play back one after another.
        if (this.spinIndicator.spinCount > 0) {
            if (this.slot.State == JSlotState.kIdle && !this.slot.Freezed()) {
                this.spinIndicator.DecreaseSpinCount();
                this.slot.Spin();

                /// 여기에서 이벤트를 예측하여 배치한다.  
                if (++GameStatus.futureEventCount > GameStatus.futureEventCountMax) {
                    GameStatus.futureEventCount = 0;
                    GameStatus.futureEventCountMax = Random.Range(15, 30);
                    // rand ranges over 55 to 99. Values 91 to 99 give bubble, 81 to 90 goldfishes,
                    // 71 to 80 crabs, 61 to 70 minnows and 56 to 60 gold carps; 55 triggers
                    // nothing.
                    int rand = Random.Range(55, 100);
                    if (rand > 90) {
                        this.slotGame.EnableSymptom(DmSymptomType.kBubble);
                    }else if (rand > 80) {
                        this.slotGame.EnableSymptom(DmSymptomType.kGoldfishes);
                    } else if (rand > 70) {
                        this.slotGame.EnableSymptom(DmSymptomType.kCrabs);
                    } else if (rand > 60) {
                        this.slotGame.EnableSymptom(DmSymptomType.kMinnows);
                    } else if (rand > 55) {
                        this.slotGame.EnableSymptom(DmSymptomType.kGoldCarps);
                    }
                }
            }
        }

        // Debug line in the scene view from the origin along x; it does not affect game state.
        Debug.DrawLine(Vector3.zero, new Vector3(100.0f, 0.0f, 0.0f), Color.red);

        /// 최종우승 3연전 : winCamera 활성화 / use 'winCamera' in 'DmGameMgr.cs'
        if (DmRefs.ins_.inGameActivity.gameObject.activeSelf &&
            this.moduleIndex == DmGameMgr.ins_.GetCurrentModuleIndex () && 
            this.slot.State == JSlotState.kPlayingWinsSkippable && 
            ((this.slotGame.slot.slotWins as DmSlotWins).m_CurrentShaftWinIndex >= 3) &&
            DmGameMgr.ins_.m_WinCamera) {
            // The first qualifying frame shows the camera. Later frames only adjust its depth,
            // dropping it to cameraDepthQuitPopup while the quit popup is open.
            if (!DmGameMgr.ins_.m_WinCamera.gameObject.activeSelf) {
                DmGameMgr.ins_.m_WinCamera.gameObject.SetActive(true);
            } else {
                if (DmRefs.ins_.inGameActivity.quitMachinePopup.isCurrentActive) {
                    DmGameMgr.ins_.m_WinCamera.GetComponent<Camera> ().depth = cameraDepthQuitPopup;
                } else {
                    DmGameMgr.ins_.m_WinCamera.GetComponent<Camera> ().depth = cameraDepthOrigin;
                }
            }
        }
    }

    /// <summary>
    /// machine index에 따라서 활성화된다. (1,2,3) 
    /// </summary>
    /// <param name="machineIndex"></param>
    public void EnterMachine(int machineIndex, int bet) {
        // Activates the module and its UI and records the machine. A bet of 0 or less keeps the
        // previous machineBet on both the slot credits and gameStatus.
        this.gameObject.SetActive(true);
        this.machineIndex = machineIndex;
        ui = DmGameMgr.ins_.GetGameModuleUI(moduleIndex);
        ui.gameObject.SetActive(true);
        if (bet > 0) {
            slot.slotCredits.machineBet = bet;
            gameStatus.machineBet = bet;
        }
    }

    /// <summary>
    /// Without quitMachine the module stays active and bound, so Update keeps playing queued spins
    /// while the lobby is shown.
    /// </summary>
    public void ReturnToLobby(bool quitMachine) {
        if (DmGameMgr.ins_.m_WinCamera)
            DmGameMgr.ins_.m_WinCamera.gameObject.SetActive(false);
        if (quitMachine) {
            QuitMachine();
        }
    }

    /// <summary>
    /// 남은 머니를 돌려주고 머신에서 나간다.
    /// quitMachine.
    /// </summary>
    public void QuitMachine() {
        // Leftover play money goes back to the user's balance; an amount of zero or less is not
        // added.
        if (gameStatus.playMoney > 0) {
            DmAppMgr.ins_.userInfo.GameMoney += this.gameStatus.playMoney; 
        }

        // Sent with type -2 and the negated play money before playMoney is zeroed below. For
        // example, 300 left is reported as -300.
        WebProc.Instance.GetComponent<www_ModulePlayMoneyChange> ().SendMsg
        (
            WebProc.E_URL_TYPE.MODULE_PLAY_MONEY_CHANGE,
            WebProc.Instance.CHANNEL_SELECT_ID ,UserInfo.Instance.m_UserID,
            -2, GetModuleIndex(), machineIndex, - this.gameStatus.playMoney
        );
        gameStatus.playMoney = 0;

        // Gift money is credited and reported only when positive, and this report carries 0 as its
        // amount.
        if (gameStatus.giftMoney > 0) {
            DmAppMgr.ins_.userInfo.GiftMoney += this.gameStatus.giftMoney;
            WebProc.Instance.GetComponent<www_ModuleGiftMoneyChange> ().SendMsg
            (
                WebProc.E_URL_TYPE.MODULE_GIFT_MONEY_CHANGE,
                WebProc.Instance.CHANNEL_SELECT_ID ,UserInfo.Instance.m_UserID,
                -2, GetModuleIndex (), machineIndex, 0
            );
        }

        gameStatus.giftMoney = 0;
        gameStatus.synkGiftMoney = -1;
        gameStatus.synkJackpotChange = 0;

        // Tells the server the user left this machine, using machineIndex before it is reset on
        // the next line.
        WebProc.Instance.GetComponent<www_MachineOut>().SendMsg
        (
            WebProc.E_URL_TYPE.MACHINE_OUT,
            WebProc.Instance.CHANNEL_SELECT_ID, UserInfo.Instance.m_UserID,machineIndex
        );

        machineIndex = -1;
        gameStatus.spinCount = 0;
        this.spinIndicator.ResetSpinPoint();
        (this.slotGame.slot.slotWins as DmSlotWins).ClearPlayingWinsImpl();
        fishingGame.baitLauncher.StopThrowRepeat();
        slot.ResetState();

        ///symptom 예측 카운트를 초기화한다.
        GameStatus.futureEventCount = 0;
        // Restarts the symptom countdown with a shorter first interval of 10 to 19 spins.
        GameStatus.futureEventCountMax = UnityEngine.Random.Range(10, 20);


        // Deactivating also fires OnDisable, which cancels the day/night timer.
        gameObject.SetActive (false);
    }

    /// <summary>
    /// 이 모듈에 남은 플레이 머니나 스핀이 있는가를 판단한다.
    /// </summary>
    /// <returns></returns>
    public bool IsPlaying() {
        // DmGameMgr uses this to decide whether a module can be reused for another machine and
        // whether leaving the machine quits it.
        return (gameStatus.playMoney > 0) || spinIndicator.spinCount > 0;
    }

    /// <summary>
    /// 무료 스핀을 이미 소유했는가를 판단한다.
    /// </summary>
    /// <returns></returns>
    public bool HasSpins() {
        ///여기에서는 이 모듈의 무료 스핀만 본다.
        bool hasFreeSpins = (spinIndicator.spinCount > 0); ///남은 무료스핀이 0 이상인가
        return hasFreeSpins;
    }

    public DmGameModuleStatus GameStatus {
        get { return gameStatus; }
    }

    /// <summary>
    /// 게임 머니 지불하고 이 모듈에 플레이 할 수 있는 credits 획득
    /// </summary>
    /// <param name="amount"></param>
    public void AddPlayCredit(int amount) {
        //이미 다른 머신에서 코인은 소모되었는데 발사 버튼 누를 경우
        if (DmAppMgr.ins_.userInfo.GameMoney < amount) {
            return;
        }

        // The module credit and its -1 report come first, then the user's balance drops, the lobby
        // display refreshes and a negative balance change is sent. For example, 100 with a balance
        // of 500 leaves 400; with a balance of 50 nothing changes.
        gameStatus.playMoney += amount;

        WebProc.Instance.GetComponent<www_ModulePlayMoneyChange> ().SendMsg
        (
            WebProc.E_URL_TYPE.MODULE_PLAY_MONEY_CHANGE,
            WebProc.Instance.CHANNEL_SELECT_ID ,UserInfo.Instance.m_UserID,
            -1, GetModuleIndex (), machineIndex, amount
        );

        DmAppMgr.ins_.userInfo.GameMoney -= amount;
        DmRefs.ins_.lobbyActivity.UpdateGameMoney();
        WebProc.Instance.GetComponent<www_GameMoneyChange>().SendMsg(WebProc.E_URL_TYPE.GAME_MONEY_CHANGE, UserInfo.Instance.m_UserID, -amount);
    }

    public int GetModuleIndex() {
        return moduleIndex;
    }

    /// <summary>
    /// 등장할 기프트 피쉬 정보를 돌려준다.
    /// </summary>
    /// <returns></returns>
    public DmGiftFishInfo GetGiftFishInfo() {
        // The first call, with pay still 0, rolls at once. Every call also schedules a new roll
        // 0.2 seconds later for the next fish.
        if (this.currentGiftFishInfo.pay == 0) {
            UpdateGiftFishInfo ();
        }
        /// 돌려준 직후, 다음 값을 예측하여 저장해놓는다.
        Invoke ("UpdateGiftFishInfo", 0.2f);
        return currentGiftFishInfo;
    }


    private void UpdateGiftFishInfo () {
        // Integer Random.Range excludes the upper bound, so this gives 0 to 8 and covers all nine
        // table entries.
        int rand = Random.Range (0, 9);
        this.currentGiftFishInfo.pay = this.giftFishPayTable [rand];
        this.currentGiftFishInfo.length = this.giftFishLengths [this.giftFishPayTable [rand]];
    }



    /// <summary>
    /// (Deligate에서) 콜백한 머신이 1,2,3중 어떤것인지 결정하기 위해 모듈인덱스(0,1,2)를 계산한다.
    /// </summary>
    /// <param name="child"></param>
    /// <returns></returns>
    public static int FindModuleIndex(GameObject child) {
        // Climbs from the parent to the topmost transform and parses the last character of its
        // name, so a root named with a final "1" gives 1. The child needs a parent.
        Transform root = child.transform.parent;
        while (root.parent != null) {
            root = root.parent;
        }

        ///이 머신의 모듈인덱스 획득 (0, 1, 2)
        string indexStr = root.gameObject.name.Substring(root.gameObject.name.Length - 1, 1);
        int moduleIndex = int.Parse(indexStr);
        return moduleIndex;
    }

    /// <summary>
    /// Maps any object inside a module's hierarchy to its DmGameModule through DmGameMgr.
    /// </summary>
    public static DmGameModule FindGameModule (GameObject child) {
        int moduleIndex = DmGameModule.FindModuleIndex(child);
        DmGameModule module = DmGameMgr.ins_.GetGameModule(moduleIndex);
        return module;
    }

    /// <summary>
    /// Records the new state at once, while the tween is still running. Values other than kDay and
    /// kNight are ignored.
    /// </summary>
    public void SetSymptomState (DmSymptomState state) {
        switch (state) {
            case DmSymptomState.kNight: {
                testBg.DOColor (this.nightColor, this.symptomTransitionTime);
                testBg2.DOColor (this.nightColor, this.symptomTransitionTime);
                this.dayNightState = DmSymptomState.kNight;
                break;
            }
            case DmSymptomState.kDay: {
                testBg.DOColor (new Color (1.0f, 1.0f, 1.0f), this.symptomTransitionTime);
                testBg2.DOColor (new Color (1.0f, 1.0f, 1.0f), this.symptomTransitionTime);
                this.dayNightState = DmSymptomState.kDay;
                break;
            }
        }
    }

	/// <summary>
    /// 배경
    /// </summary>
    private void HandleDayNight(){
        // Reschedules itself: each call flips the phase and queues the next call after a delay
        // drawn from the new phase's table. If the state is neither kDay nor kNight, nothing is
        // queued and the cycle stops until the next enable.
        switch (this.dayNightState) {
        case DmSymptomState.kDay: {
                SetSymptomState (DmSymptomState.kNight);
                float delay = this.nightTimes [Random.Range (0, this.nightTimes.Length)];
                GD.SLog ("HandleDayNight kNight delay" + delay);
                Invoke ("HandleDayNight", delay);
                break;
            }
        case DmSymptomState.kNight: {	
                SetSymptomState (DmSymptomState.kDay);
                float delay = this.dayTimes [Random.Range (0, this.dayTimes.Length)];
                GD.SLog ("HandleDayNight kDay delay" + delay);
                Invoke ("HandleDayNight", delay);
                break;
            }
        }
	}

    /// <summary>
    /// Same as the GameObject overload. child must have a parent.
    /// </summary>
    public static int FindModuleIndex(Transform child) {
        Transform root = child.parent;
        while (root.parent != null) {
            root = root.parent;
        }

        ///이 머신의 모듈인덱스 획득 (0, 1, 2)
        string indexStr = root.gameObject.name.Substring(root.gameObject.name.Length - 1, 1);
        int moduleIndex = int.Parse(indexStr);
        return moduleIndex;
    }

}
