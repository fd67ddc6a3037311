/*
 * Scene-wide singleton that owns three game modules and their matching UIs, paired by array
 * position, and moves the player from the lobby into a machine and back. EnterMachine picks a
 * module (one already bound to that machine, else an idle one), binds it, makes it current, places
 * the others beside it, sets each module's mute state and reports the entry to the web layer.
 * ReturnToLobby and QuitMachine undo this and set the current index back to -1. The shared state
 * is currentModuleIndex, so GetCurrentGameModule, GetCurrentGameModuleUI and CurrentGameI only
 * work between EnterMachine and the return to the lobby; with -1 they throw on the array access.
 * DmAppMgr's machineStats[machineIndex].isRunning is set on entry and cleared when a module quits.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmGameMgr : MonoBehaviour {

    /// <summary>
    /// Indexed by module number. The loops here visit only the first SLOT_COUNT entries, and
    /// gameModuleUIs must line up with this array position for position.
    /// </summary>
    public DmGameModule[] gameModules;
    public DmGameModuleUI[] gameModuleUIs;
    public List<GameObject> spinFishPrefabs;
    public List<GameObject> giftFishPrefabs;
    public List<GameObject> lostFishPrefabs;
    public GameObject spinTextPrefab;
    public GameObject giftPointPrefab;
    public GameObject lostPrefab;

    /// <summary>
    /// Holds -1 (NONE_MODULE_INDEX) while the player is in the lobby, and 0 to 2 while a machine is
    /// on screen.
    /// </summary>
    [SerializeField]
    int currentModuleIndex;     /// GameModule currently in use.
    /// <summary>
    /// Optional camera for the final win sequence. Every use is null-checked, and it is hidden both
    /// on entering and on leaving a machine.
    /// </summary>
    public Transform m_WinCamera;

    public static DmGameMgr ins_;

    /// <summary>
    /// The constructor assigns the static reference, so the last constructed instance is the one
    /// other scripts reach through ins_ and CurrentGameI.
    /// </summary>
    public DmGameMgr(){ ins_ = this; }

    /// <summary>
    /// 모든 게임모듈을 활성화한다.
    /// </summary>
    void Start() {
        ///모두 활성화해야 animator들이 갱신된다.
        foreach (DmGameModule module in gameModules) {
            module.gameObject.SetActive(true);
        }
    }

    public DmGameModule GetCurrentGameModule() {
        return gameModules[currentModuleIndex];
    }

    /// <summary>
    /// Static shortcut to the current module. It throws while no machine is entered, because the
    /// index is then -1.
    /// </summary>
    public static DmGameModule CurrentGameI {
        get {
            return ins_.GetCurrentGameModule();
        }
    }

    public DmGameModuleUI GetCurrentGameModuleUI() {
        return gameModuleUIs[currentModuleIndex];
    }

    /// <summary>
    /// 활성화된 머신 수를 돌려준다.
    /// </summary>
    /// <returns></returns>
    public int GetActiveMachineCount() {
        // Counts modules that are active in the hierarchy. A module left running in the background
        // after ReturnToLobby still counts, because it is only deactivated when it quits.
        int count = 0;
        for (int i = 0; i < SLOT_COUNT; i++) {
            if (this.gameModules[i].gameObject.activeInHierarchy) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// index를 통해 gameModule을 돌려준다. (여기서 index는 각 머신의 모듈번호를 의미한다.)
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public DmGameModule GetGameModule(int index) {
        return gameModules[index];
    }

    /// <summary>
    /// 해당 머신을 처리하고있는 gameModule을 돌려준다. (없으면 null)
    /// </summary>
    /// <returns></returns>
    public DmGameModule GetGameModuleByMachine(int machineIndex) {
        // The 0 <= check stops an unbound module (machineIndex -1) from matching, so asking for -1
        // returns null.
        for (int i = 0; i < SLOT_COUNT; i++) {
            if ((0 <= this.gameModules[i].machineIndex) && (this.gameModules[i].machineIndex == machineIndex)) {
                return this.gameModules[i];
            }
        }
        return null;
    }

    /// <summary>
    /// index를 통해 gameModuleUI를 돌려준다.
    /// </summary>
    /// <returns></returns>
    public DmGameModuleUI GetGameModuleUI(int index) {
        return gameModuleUIs[index];
    }

    /// <summary>
    /// 게임화면의 모든 모듈과 게임 UI를 비활성화한다.
    /// </summary>
    /// <returns></returns>
    public void DisableGameScene() {
        // Skips null entries and also hides the shared gameUI from DmRefs. DmShaftMgr calls this
        // during its startup.
        foreach (DmGameModule gameModule in gameModules) {
            if (gameModule != null) {
                gameModule.gameObject.SetActive(false);
            }
        }
        DmRefs.ins_.gameUI.SetActive(false);
    }

    /// <summary>
    /// 해당 슬롯이 처리중인가를 판단한다.
    /// </summary>
    /// <param name="machineNumber"></param>
    /// <returns></returns>
    public bool IsPlaying(int machineNumber) {
        // Takes a 1-based machine number and compares it with the 0-based machineIndex on each
        // module. For example, machine number 2 matches a module bound to index 1.
        for (int i = 0; i < SLOT_COUNT; i++) {
            if (this.gameModules[i].machineIndex == (machineNumber - 1)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 해당 모듈이 처리하고있는 머신번호를 획득한다.
    /// </summary>
    /// <param name="moduleIndex"></param>
    /// <returns></returns>
    public int GetMachineIndex(int moduleIndex) {
        // Returns -1 for a module not bound to any machine.
        return gameModules[moduleIndex].machineIndex;
    }

    public int GetCurrentModuleIndex() {
        return currentModuleIndex;
    }

    private int GetValidModuleIndex(int machineIndex) {
        ///이미 이 머신을 처리하는 모듈이 있으면 그것을, 없으면 플레이중이 아닌 모듈을 선택한다.
        for (int i = 0; i < SLOT_COUNT; i++) {
            if (this.gameModules[i].machineIndex == machineIndex) {
                return i;
            }
        }
        // A module is idle when IsPlaying is false, meaning it has no play money and no pending
        // spins, even if it is still bound to another machine. Such a module is reused.
        for (int i = 0; i < SLOT_COUNT; i++) {
            if (this.gameModules[i].IsPlaying() == false) {
                return i;
            }
        }
        // Reached only when all three modules still hold money or spins for other machines.
        // EnterMachine treats this as "cannot enter" and returns early.
        return NONE_MODULE_INDEX;
    }


    private const int NONE_MODULE_INDEX = -1;
    /// <summary>
    /// Loops cap at this constant rather than gameModules.Length, so the inspector arrays must hold
    /// at least three entries.
    /// </summary>
    private const int SLOT_COUNT = 3;




    /// <summary>
    /// Entry point from the lobby. It does nothing for machine -1 or when no module is free;
    /// otherwise it swaps activities, binds the module and makes it current.
    /// </summary>
    public void EnterMachine(int machineIndex, int bet) {
        if (machineIndex == -1) {
            return;
        }

        int moduleIndex = GetValidModuleIndex(machineIndex);
        if (moduleIndex == NONE_MODULE_INDEX) {
            return;
        }

        // The back button stays disabled until ReturnToLobby enables it again.
        DmRefs.ins_.lobbyActivity.gameObject.SetActive(false);
        DmRefs.ins_.inGameActivity.gameObject.SetActive(true);
        JActivityMgr.ins_.backButtonEnabled = false;

        // An out-of-range index here is only logged, and execution continues.
        try {
            this.gameModules[moduleIndex].machineIndex = machineIndex;
        } catch (System.IndexOutOfRangeException exc)
        {
            GD.DLog("error EnterMachine: " + exc.ToString());
        }

        // The module and UI EnterMachine calls below index by currentModuleIndex, so it has to be
        // set first.
        SetCurrentMachine(moduleIndex);

        DmRefs.ins_.inGameActivity.EnterMachine(machineIndex, bet); // 여기에서 활성화한다.
        this.gameModules[currentModuleIndex].EnterMachine(machineIndex, bet); // 여기에서 활성화한다.
        this.gameModuleUIs[currentModuleIndex].EnterMachine(machineIndex, bet); // 여기에서 활성화한다.

        // Only the entered module may be audible, and only when the user's SoundEnabled flag is 1.
        // The other two modules are muted so background machines stay silent.
        for (int i = 0; i < DmGameMgr.SLOT_COUNT; i++)
        {
            if (i == moduleIndex)
            {
                if (DmAppMgr.ins_.userInfo.SoundEnabled == 1)
                {
                    ins_.SetModuleAudioSourceVolume(i, true);
                }
                else
                {
                    ins_.SetModuleAudioSourceVolume(i, false);
                }
            }
            else
            {
                ins_.SetModuleAudioSourceVolume(i, false);
            }
        }


        if (m_WinCamera)
            m_WinCamera.gameObject.SetActive(false);


        // Marks the machine as occupied in the app-wide stats. ReturnToLobby or QuitMachine clears
        // the flag when the module quits.
        DmAppMgr.ins_.machineStats[machineIndex].isRunning = true;

        // Reports the entry with type code -1 and an amount of 0. AddPlayCredit sends the same
        // message type with -1 and the credited amount, and the module's QuitMachine sends it with
        // -2.
        WebProc.Instance.GetComponent<www_ModulePlayMoneyChange>().SendMsg
            (
                WebProc.E_URL_TYPE.MODULE_PLAY_MONEY_CHANGE,
                WebProc.Instance.CHANNEL_SELECT_ID, UserInfo.Instance.m_UserID,
                -1, currentModuleIndex, machineIndex, 0
            );
    }

    /// <summary>
    /// Leaves the current machine. The module is shut down only if it has no play money and no
    /// spins left; otherwise it stays bound and active and keeps playing queued spins in the
    /// background.
    /// </summary>
    public void ReturnToLobby() {
        GD.DLog(string.Format("gameMgr.ReturnToLobby currentModuleIndex({0}) \n", currentModuleIndex));

        JActivityMgr.ins_.backButtonEnabled = true;
        DmRefs.ins_.inGameActivity.ReturnToLobby();

        // Guards against a call made while no machine is entered.
        if (currentModuleIndex >= 0) {

            bool quitMachine = (gameModules[currentModuleIndex].IsPlaying() == false);
            if (quitMachine) {
                // Read before the module's QuitMachine, which resets the module's machineIndex to
                // -1.
                int machineIndex = GetMachineIndex(currentModuleIndex);
                if (machineIndex >= 0) {
                    DmAppMgr.ins_.machineStats[machineIndex].isRunning = false;
                }
            }
            gameModules[currentModuleIndex].ReturnToLobby(quitMachine); // 여기에서 비활성화한다.
            gameModuleUIs[currentModuleIndex].ReturnToLobby(quitMachine); // 여기에서 비활성화한다.
            if (quitMachine ) {
                GD.DLog("has Shutdown the machine. \n" + currentModuleIndex);
            }
        }
        ///현재 머신은 없애기
        SetCurrentMachine(NONE_MODULE_INDEX);

        DmRefs.ins_.lobbyActivity.gameObject.SetActive(true);

        GD.DLog("EXIT PLAY");
        MyAudio.SetAudioSourceStop();

        if (m_WinCamera)
            m_WinCamera.gameObject.SetActive(false);
        if ( DmRefs.ins_.lobbyActivity.m_MachineAllFlag == true )
        {
            DmRefs.ins_.lobbyActivity.MachinePositionSort2();
        }
    }

    /// <summary>
    /// Quits the current machine whatever money remains; the module's QuitMachine refunds play
    /// money and deactivates it. Unlike ReturnToLobby, it needs a current module: with index -1 the
    /// GetCurrentGameModule call throws.
    /// </summary>
    public void QuitMachine() {
        if (currentModuleIndex >= 0) {
            int machineIndex = GetMachineIndex(currentModuleIndex);
            if (machineIndex >= 0) {
                DmAppMgr.ins_.machineStats[machineIndex].isRunning = false;
            }
        }
        GetCurrentGameModule().QuitMachine(); // 여기에서 비활성화한다.
        GetCurrentGameModuleUI().QuitMachine(); // 여기에서 비활성화한다.
        SetCurrentMachine(NONE_MODULE_INDEX);

    }

    /// <summary>
    /// Passing -1 only clears the index and leaves every module where it is.
    /// </summary>
    private void SetCurrentMachine(int moduleIndex) {
        currentModuleIndex = moduleIndex;
        if (moduleIndex >= 0) {
            gameModules[moduleIndex].gameObject.SetActive(true);
            gameModules[moduleIndex].transform.localPosition = new Vector3(0, 0, 0);
            // Other modules are placed at local x = 40 and 80, beside the current one at 0. For
            // example, with module 1 current, module 0 goes to 40 and module 2 goes to 80.
            float moduleCount = 1.0f;

            ///현재 모듈이 아닌 다른 모듈들은 40 간격으로 옆에 배치한다.
            for (int i = 0; i < DmGameMgr.SLOT_COUNT; i++) {
                if (i != moduleIndex && gameModules[i] != null) {
                    gameModules[i].transform.localPosition = new Vector3(40.0f * moduleCount, 0, 0);
                    moduleCount++;
                }
            }
        }
    }

    /// <summary>
    /// 사운드 on off 제어
    /// </summary>
    /// <param name="unmute"></param>
    public void SetModuleAudioSourceVolume(int moduleIndex, bool unmute) {
        // -1 is ignored, so a call made with the current index while in the lobby has no effect.
        if (moduleIndex == NONE_MODULE_INDEX)
        {
            return;
        }
        // Module sources are changed only while the module has money or spins; an idle module
        // keeps its previous mute state. Passing true to GetComponentsInChildren includes inactive
        // children.
        if (this.gameModules [moduleIndex].IsPlaying ()) {
            AudioSource[] audioSources = this.gameModules [moduleIndex].GetComponentsInChildren<AudioSource> (true);
            foreach (AudioSource audioSource in audioSources) {
                if (unmute) {
                    audioSource.mute = false;
                } else {
                    audioSource.mute = true;
                }
            }
        }
        // UI sources are handled separately, and only when the UI component is active and enabled.
        if (gameModuleUIs [moduleIndex].isActiveAndEnabled) {
            AudioSource[] audioSourcesUI = this.gameModuleUIs [moduleIndex].GetComponentsInChildren<AudioSource> (true);
            foreach (AudioSource audioSource in audioSourcesUI) {
                if (unmute) {
                    audioSource.mute = false;
                } else {
                    audioSource.mute = true;
                }
            }
        }
    }

    /// <summary>
    /// 사운드 on off 제어
    /// </summary>
    /// <param name="unmute"></param>
    public void SetAllModuleAudioSourceVolume(bool unmute) {
        // Each module still skips its own sources when it is not playing or its UI is inactive.
        for (int i = 0; i < DmGameMgr.SLOT_COUNT; i++) {
            SetModuleAudioSourceVolume(i, unmute);
        }
    }



}
