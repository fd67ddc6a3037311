using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;

public class DmShaftMgr : MonoBehaviour {

    public delegate void OnFacebookLoggedDelegate();

    public bool normalProcess;

    public DmUserInfo userInfo;

    [ReadOnly]
    public DmMachineStatus[] machineStats;


    ///jackpot money 온라인 리스트 전체가 아니라, key jackpot에 대한 개별 값이다.
    public long jackpotMoney;
    public float shaftRatio;

    ///female avatar data model
    public List<DmAvatarInventoryData> femaleAvatars;
    private OnFacebookLoggedDelegate facebookLoginDelegate;

    public static DmShaftMgr ins_;
    public DmShaftMgr() { ins_ = this; }

    /// <summary>
    /// 스타트
    /// </summary>
    /// <returns></returns>
    IEnumerator Start() {
        ///화면 계속 켜놓기
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Frame rate is capped at 45.
        Application.targetFrameRate = 45;

        /// DOTween 모든 tween의 기본 옵션을 설정해준다.
        DOTween.Init();

        ///activity  중에서 하나만 남기는 설정.
        DmRefs.ins_.loginActivity.gameObject.SetActive(false);
        DmRefs.ins_.selectCharsActivity.gameObject.SetActive(false);
        DmRefs.ins_.lobbyActivity.gameObject.SetActive(false);

        ///gameModule 비활성.
        DmGameMgr.ins_.DisableGameScene();

        // With normalProcess off, the intro is skipped and the lobby is pushed one frame later
        // instead.
        if (normalProcess) {
            ///intro 호출
            JActivityMgr.ins_.PushActivity(DmRefs.ins_.introActivity, JActivityDirection.kCenter);
        }

        //PlayerPrefs에 저장 정보 로드.
        userInfo.LoadPrefs();

        // Zeroed after LoadPrefs so balances from PlayerPrefs never stand as the current money.
        userInfo.GameMoney = 0;
        userInfo.GiftMoney = 0;

        // Waits one frame so other Start methods run before the lobby is pushed.
        yield return null;

        /// IntroActivity...
        if (normalProcess == false) {
            JActivityMgr.ins_.PushActivity(DmRefs.ins_.lobbyActivity, JActivityDirection.kCenter);
        }

        yield return null;
    }

    /// <summary>
    /// jackpotMoney를 받아온다.
    /// </summary>
    /// <param name="jackpotMoney"></param>
    public void SetJackpotMoney(long jackpotMoney) {
        this.jackpotMoney = jackpotMoney;
    }

}
