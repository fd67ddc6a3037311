/*
 * Boots the app and handles Facebook sign-in. Start runs as a coroutine: it hides the login,
 * character-select and lobby screens, disables the game scene, shows the intro (or, when
 * normalProcess is off, the lobby one frame later), fills placeholder machine statistics and
 * zeroes both money balances. Facebook login goes through LoginFacebook, which initialises the SDK
 * if needed; InitCallback and FBLogin lead to AuthCallback, which stores the user id in
 * resultDictionaryUserId and then invokes the callback saved in facebookLoginDelegate. OnHideUnity
 * pauses game time while the Facebook UI covers the app.
 */
using DG.Tweening;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

public class DmAppMgr : MonoBehaviour
{
    /// <summary>
    /// When true, startup pushes the intro screen; when false, it skips the intro and pushes the
    /// lobby after one frame.
    /// </summary>
    public bool normalProcess;
    public DmUserInfo userInfo;

    /// <summary>
    /// Per-machine statistics; CreateTempMachineStats allocates 3000 entries only when this is
    /// still null, otherwise it overwrites every slot of the existing array.
    /// </summary>
    [ReadOnly]
    public DmMachineStatus[] machineStats;
    public long jackpotMoney;
    public float shaftRatio;

    public int channel1Count;
    public int channel2Count;
    public int channel3Count;

    public List<DmAvatarInventoryData> femaleAvatars;
    /// <summary>
    /// Callback stored by LoginFacebook and invoked by AuthCallback after a successful login.
    /// </summary>
    private OnFacebookLoggedDelegate facebookLoginDelegate;

    /// <summary>
    /// Facebook user id from the last successful login; while it is empty, LoginFacebook and
    /// InitCallback run the login dialog again even when the SDK reports a session.
    /// </summary>
    public string resultDictionaryUserId = string.Empty;

    public static DmAppMgr ins_;

    /// <summary>
    /// Publishes this instance through ins_ as soon as it is constructed, before Start runs.
    /// </summary>
    public DmAppMgr()
    {
        ins_ = this;
    }

    IEnumerator Start()
    {
        // Keeps the screen awake and caps rendering at 45 frames per second.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 45;

        DOTween.Init();
        DmRefs.ins_.loginActivity.gameObject.SetActive(false);
        DmRefs.ins_.selectCharsActivity.gameObject.SetActive(false);
        DmRefs.ins_.lobbyActivity.gameObject.SetActive(false);

        DmGameMgr.ins_.DisableGameScene();

        if (normalProcess)
        {
            JActivityMgr.ins_.PushActivity(DmRefs.ins_.introActivity, JActivityDirection.kCenter);
        }

        CreateTempMachineStats();

        //앱은 0으로만 시작할 수 있게 한다.
        userInfo.LoadPrefs();

        // Zeroing after LoadPrefs overrides any balance restored from preferences.
        userInfo.GameMoney = 0;
        userInfo.GiftMoney = 0;

        yield return null;

        if (!normalProcess)
        {
            JActivityMgr.ins_.PushActivity(DmRefs.ins_.lobbyActivity, JActivityDirection.kCenter);
        }

        yield return null;
    }

    public void StartFacebook()
    {
        GD.SLog("FB: StartFacebook");
        // A first call initialises the SDK, and InitCallback then starts the login if there is no
        // session; later calls only report an app activation.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            GD.SLog("FB: FB.Init()");
            FB.Init(InitCallback, OnHideUnity);
            GD.SLog("FB: FB.Init() called with " + FB.AppId);
        }
        else
        {
            GD.SLog("FB: FB.ActivateApp()");
            FB.ActivateApp();
        }
    }
    public void LoginFacebook(OnFacebookLoggedDelegate callback)
    {
        GD.SLog("FB: LoginFacebook");

        // Three cases: the SDK is not ready (initialise it and let InitCallback drive the login),
        // already logged in, or ready but logged out (open the login dialog).
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
            GD.SLog("FB: FB.Init() called with " + FB.AppId);
            // Stored because the callback fires only later, from AuthCallback.
            facebookLoginDelegate = callback;
        }
        else if (FB.IsLoggedIn)
        {
            GD.SLog("FB: already logged in");
            // A session without a stored user id reopens the login dialog, yet the callback runs
            // right away; this branch does not store callback, so AuthCallback later invokes
            // whatever delegate was stored earlier.
            if (string.IsNullOrEmpty(resultDictionaryUserId))
            {
                GD.SLog("FB: resultDictionaryUserId null");
                FBLogin();
                callback();
            }
            else
            {
                callback();
            }
        }
        else
        {
            facebookLoginDelegate = callback;
            FBLogin();
        }

    }

    private void InitCallback()
    {
        GD.SLog("FB: InitCallback");
        // Runs after FB.Init; a missing session, or a session without a stored user id, both lead
        // to FBLogin.
        if (!FB.IsLoggedIn)
        {
            GD.SLog("FB: IsLoggedIn == false ");
            FBLogin();
        }
        else
        {
            // Already logged in
            GD.SLog("FB: Success - Check log for details");
            GD.SLog("FB: Success Response: InitCallback Called\n");

            GD.SLog(string.Format("FB: InitCallbackCalled IsLoggedIn='{0}' IsInitialized='{1}'",
            FB.IsLoggedIn, FB.IsInitialized));

            if (string.IsNullOrEmpty(resultDictionaryUserId))
            {
                FBLogin();
            }
        }

    }

    private void OnHideUnity(bool isGameShown)
    {
        GD.SLog("FB: Success - Check log for details");
        GD.SLog(string.Format("FB: Success Response: OnHideUnity Called {0}\n", isGameShown));
        GD.SLog("FB: Is game shown: " + isGameShown);
        // A time scale of 0 freezes time-based updates while the Facebook overlay hides the game;
        // 1 resumes them.
        Time.timeScale = (isGameShown) ? 1 : 0;
        GD.SLog("FB: tims scale " + isGameShown);
    }

    private void FBLogin()
    {
        GD.SLog("FB: login");
        var perms = new List<string>() { "public_profile, email", "user_friends" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    private void AuthCallback(ILoginResult result)
    {
        GD.SLog("FB: AuthCallback");

        // An error, or an SDK that is still logged out, ends here without invoking the callback.
        if (result.Error != null || !FB.IsLoggedIn)
        {
            GD.SLog("FB error: " + result.Error);
            return;
        }
        try
        {
            // The user id comes from the login result dictionary; any exception from this lookup
            // or from the callback is caught and discarded.
            resultDictionaryUserId = result.ResultDictionary["user_id"].ToString();

            GD.SLog("FB: resultDictionaryUserId : " + resultDictionaryUserId);
            facebookLoginDelegate();
        }
        catch (Exception)
        {
        }
    }

    private void FacebookProfilePicture(IResult result)
    {
        if (result.Error != null)
        {
        }
    }

    /// <summary>
    /// Classifies a Facebook result as null, error, cancelled, success or empty, checked in that
    /// order, and logs it; on success it logs every dictionary entry and then the name entry.
    /// </summary>
    protected void HandleResult(IResult result)
    {
        if (result == null)
        {
            GD.SLog("FB: Null Response\n");
            return;
        }

        // Some platforms return the empty string instead of null.
        if (!String.IsNullOrEmpty(result.Error))
        {
            GD.SLog("FB: Error - Check log for details");
            GD.SLog("FB: Error Response:\n" + result.Error);
        }
        else if (result.Cancelled)
        {
            GD.SLog("FB: Cancelled - Check log for details");
            GD.SLog("FB: Cancelled Response:\n" + result.RawResult);
        }
        else if (!String.IsNullOrEmpty(result.RawResult))
        {
            GD.SLog("FB: Success - Check log for details");
            GD.SLog("FB: Success Response:\n" + result.RawResult);

            foreach (var key in result.ResultDictionary.Keys)
            {
                GD.SLog("FB: " + key + " : " + result.ResultDictionary[key].ToString());
            }

            GD.SLog(result.ResultDictionary["name"].ToString());
        }
        else
        {
            GD.SLog("FB: Empty Response\n");
        }
    }



    #region Temp Prototype
    /// <summary>
    /// 아직 서버로부터 데이터를 받아오는 루틴이 없다.
    /// 따라서, 랜덤하게 데이터를 숫자를 만들어 낸다.
    /// 통계니까 랜덤으로해도 추세치가 나올 것이라 가정한다.
    /// </summary>
    private void CreateTempMachineStats()
    {
        if (machineStats == null)
        {
            // An array that already exists keeps its length; only a null array gets 3000 new
            // slots.
            machineStats = new DmMachineStatus[3000];
        }

        int[] bets = { 1, 10, 100 };
        for (int i = 0; i < machineStats.Length; i++)
        {
            DmMachineStatus stat = new DmMachineStatus();
            // In online mode every machine starts idle with no statistics; offline, the values are
            // randomised.
            if (GD.Instance.m_OnlineGame)
            {
                stat.isRunning = false;
                stat.UserID = string.Empty;
            }
            else
            {
                // Integer Random.Range excludes its upper bound, so 334 of the 1000 values 0..999
                // are divisible by 3, which leaves about one machine in three running.
                stat.isRunning = UnityEngine.Random.Range(0, 1000) % 3 == 0;
                stat.UserID = string.Empty;
                stat.todayReturnRatio = UnityEngine.Random.Range(0f, 1000.0f);
                stat.todaySpinCount = UnityEngine.Random.Range(0, 300);
                // Picks one of the three bet sizes; the index range 0..2 excludes bets.Length.
                stat.todayBet = bets[UnityEngine.Random.Range(0, bets.Length)];
                stat.todayBetPoint = 0;
                stat.todayWinPoint = UnityEngine.Random.Range(0, 1000000000);
                // Jackpot counts fall in 0..11 and spin counts in 0..299.
                stat.todayJackpotCount = UnityEngine.Random.Range(0, 12);

                stat.yesterdayReturnRatio = UnityEngine.Random.Range(0f, 1000.0f);
                stat.yesterdaySpinCount = UnityEngine.Random.Range(0, 300);
                stat.yesterdayBet = bets[UnityEngine.Random.Range(0, bets.Length)];
                stat.yesterdayBetPoint = 0;
                stat.yesterdayWinPoint = UnityEngine.Random.Range(0, 1000000000);
                stat.yesterdayJackpotCount = UnityEngine.Random.Range(0, 12);
            }
            machineStats[i] = stat;
        }
    }
    #endregion

    public void SetJackpotMoney(long jackpotMoney)
    {
        this.jackpotMoney = jackpotMoney;
    }

    /// <summary>
    /// Parameterless callback signalled once a Facebook login has finished.
    /// </summary>
    public delegate void OnFacebookLoggedDelegate();
}
