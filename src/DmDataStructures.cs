/*
 * Serializable data holders for machine statistics, per-module play state and a money total. Only
 * DmGameModuleStatus carries logic: CanThrowBait decides from the module's balances whether a bait
 * may be thrown.
 */
using System;
using UnityEngine;

[Serializable]
public class DmMachineStatus
{
    public bool isRunning;

    public string UserID;

    public float todayReturnRatio;
    public long todaySpinCount;
    public int todayBet;
    public long todayBetPoint;
    public long todayWinPoint;
    public int todayJackpotCount;

    public float yesterdayReturnRatio;
    public long yesterdaySpinCount;
    public int yesterdayBet;
    public long yesterdayBetPoint;
    public long yesterdayWinPoint;
    public int yesterdayJackpotCount;
}

[Serializable]
public class DmGameModuleStatus
{
    public int machineBet = 100;

    public long playMoney;
    public long giftMoney;
    public bool giftEnabled;

    public int spinCount;
    public long synkGiftMoney = -1;
    public long synkJackpotChange;
    public int futureEventCountMax = 20;
    public int futureEventCount;

    /// <summary>
    /// With gifts enabled only giftMoney counts, so giftEnabled true, giftMoney 0 and playMoney 500
    /// returns false; with gifts off, playMoney must be positive.
    /// </summary>
    public bool CanThrowBait()
    {
        if (giftEnabled)
        {
            if (giftMoney > 0)
            {
                return true;
            }
        }
        else if (playMoney > 0)
        {
            return true;
        }

        return false;
    }
}

public class DmGameStatus
{
    public int gameMoney = 0;
}
