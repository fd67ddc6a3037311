using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public enum JSlotState
{
    kClosed,
    kIdle,
    kSpinning,
    kPlayingWinsUnskippable,
    kPlayingWinsSkippable,
    kPlayingWinsDone,
}

/// <summary>
/// Spins its JSlotReel children, scores the board with JSlotCompute and steps through the win
/// states. Every spin lands on suppliedResult (int[row, reel]); a plain Spin fills it from the
/// resultConstructor's next preset, or at random by symbol weight when there is none.
/// </summary>
public class JSlot : MonoBehaviour
{
    public List<JLinesWrapper> lines = new List<JLinesWrapper>();
    public JSlotCredits slotCredits = new JSlotCredits();
    public List<JSetsWrapper> symbolSets = new List<JSetsWrapper>();
    public JSlotReel[] reels;
    public int numberOfReels = 4;
    public int reelHeight = 3;
    public float symbolHeight = 1.0f;
    public float symbolWidth = 1.0f;
    public float verticalSymbolPaddingPercent = 100.0f;
    public float horizontalSymbolPaddingPercent = 100.0f;
    public bool usePool = false;
    public List<GameObject> symbolPrefabs = new List<GameObject>();
    public List<int> symbolFrequencies = new List<int>();
    public List<JSlotSymbolInfo> symbolInfoList = new List<JSlotSymbolInfo>();
    public List<JSlotReelFrequency> reelFrequencies = new List<JSlotReelFrequency>();
    public bool useSuppliedResult = false;
    public int[,] suppliedResult;
    public float spinningSpeed = 0.1f;
    public float spinTime = 1.0f;
    public float reelStopDelay = 0.3f;
    public float easeOutTime = 0.3f;
    public Ease reelEase = Ease.OutSine;
    public JSlotContent content = new JSlotContent();
    public JSlotResultConstructor resultConstructor;
    public JSlotWins slotWins;

    public event Action OnInitSlotGame;
    public event Action<JSlotState> OnSlotStateChangeFrom;
    public event Action<JSlotState> OnSlotStateChangeTo;
    public event Action<JSlotWinData> OnSpinBegin;
    public event Action<int, int> OnSpinDone;
    public event Action<int, List<JLinesWrapper>, List<JSlotWinData>> OnPlayingWinsBegin;
    public event Action OnUnskippablePlayingWinsDone;
    public event Action OnPlayingWinsDone;

    public JSlotState State { get; private set; }

    JSlotCompute compute;
    bool[] reelSpinning;
    bool freezed;
    int[,] keptResult;

    void Start()
    {
        compute = GetComponent<JSlotCompute>();
        slotWins = GetComponent<JSlotWins>();
        reels = GetComponentsInChildren<JSlotReel>();
        numberOfReels = reels.Length;
        reelSpinning = new bool[numberOfReels];
        for (int i = 0; i < numberOfReels; i++)
        {
            reels[i].reelIndex = i;
            reels[i].CreateReelSymbols();
        }
        SetState(JSlotState.kIdle);
        OnInitSlotGame?.Invoke();
    }

    public bool Freezed()
    {
        return freezed;
    }

    public void SetFreezed(bool freezed)
    {
        this.freezed = freezed;
    }

    public void Spin()
    {
        if (State == JSlotState.kIdle)
            SpinWithResult(keptResult ?? NextResult(), keptResult != null);
    }

    /// <summary>
    /// With keepResult, later Spin calls land on the same result too.
    /// </summary>
    public void SpinWithResult(int[,] result, bool keepResult)
    {
        if (State != JSlotState.kIdle)
            return;
        keptResult = keepResult ? result : null;
        suppliedResult = (int[,])result.Clone();
        BeginSpin();
        for (int i = 0; i < numberOfReels; i++)
            StartReel(i, spinTime + i * reelStopDelay);
    }

    /// <summary>
    /// Respins one reel at random, joining a spin under way or starting one (which ends any wins
    /// being shown). A reel that is still spinning is left alone.
    /// </summary>
    public void SpinReel(int reel)
    {
        if (State == JSlotState.kClosed || reelSpinning[reel])
            return;
        if (State != JSlotState.kSpinning)
        {
            EndWins();
            suppliedResult = new int[reelHeight, numberOfReels];
            BeginSpin();
        }
        for (int row = 0; row < reelHeight; row++)
            suppliedResult[row, reel] = RandomSymbol(reel);
        StartReel(reel, spinTime);
    }

    /// <summary>
    /// row is the reels' symbol list index, 1..reelHeight from the top.
    /// </summary>
    public void SetSymbols(int row, int[] symbols)
    {
        // The wins shown point at the symbols about to be destroyed.
        EndWins();
        for (int i = 0; i < numberOfReels; i++)
            reels[i].SetSymbols(row, symbols[i]);
    }

    /// <summary>
    /// Scores the board as it stands and plays its wins. During a spin the landing scores it.
    /// </summary>
    public void CalculateWins()
    {
        if (State == JSlotState.kClosed || State == JSlotState.kSpinning)
            return;
        EndWins();
        PlayWins(compute.CalculateAllLinesWins());
    }

    public void DoneReelSpinning(int reel)
    {
        reelSpinning[reel] = false;
        // After ResetState a reel still landing is not scored.
        if (State != JSlotState.kSpinning || Array.IndexOf(reelSpinning, true) >= 0)
            return;
        JSlotWinSpin win = compute.CalculateAllLinesWins();
        OnSpinDone?.Invoke(win.totalWonAdjusted, compute.lineResultData.Count);
        PlayWins(win);
    }

    public void NotifyPlayingWinsDone()
    {
        if (State == JSlotState.kPlayingWinsSkippable)
            EndWins();
    }

    /// <summary>
    /// The win display's count-off and the slot wins' effect time (DoneUnskippablePlayingWins,
    /// invoked by name) each end the unskippable phase; whichever comes first does.
    /// </summary>
    public void NotifyUnskippablePlayingWinsDone()
    {
        DoneUnskippablePlayingWins();
    }

    void DoneUnskippablePlayingWins()
    {
        if (State != JSlotState.kPlayingWinsUnskippable)
            return;
        SetState(JSlotState.kPlayingWinsSkippable);
        OnUnskippablePlayingWinsDone?.Invoke();
    }

    public void ResetState()
    {
        CancelInvoke("DoneUnskippablePlayingWins");
        freezed = false;
        if (State != JSlotState.kClosed)
            SetState(JSlotState.kIdle);
    }

    void BeginSpin()
    {
        useSuppliedResult = true;
        SetState(JSlotState.kSpinning);
        OnSpinBegin?.Invoke(null);
    }

    void StartReel(int reel, float time)
    {
        if (reelSpinning[reel])
            return;
        reelSpinning[reel] = true;
        reels[reel].SpinReel(time);
    }

    void PlayWins(JSlotWinSpin win)
    {
        if (win.totalWonAdjusted > 0)
        {
            SetState(JSlotState.kPlayingWinsUnskippable);
            OnPlayingWinsBegin?.Invoke(win.totalWonAdjusted, lines, compute.lineResultData);
        }
        else
        {
            SetState(JSlotState.kIdle);
        }
    }

    void EndWins()
    {
        CancelInvoke("DoneUnskippablePlayingWins");
        if (State != JSlotState.kPlayingWinsUnskippable && State != JSlotState.kPlayingWinsSkippable)
            return;
        SetState(JSlotState.kPlayingWinsDone);
        OnPlayingWinsDone?.Invoke();
        SetState(JSlotState.kIdle);
    }

    void SetState(JSlotState state)
    {
        if (state == State)
            return;
        OnSlotStateChangeFrom?.Invoke(State);
        State = state;
        OnSlotStateChangeTo?.Invoke(state);
    }

    int[,] NextResult()
    {
        JSlotResult preset = resultConstructor != null ? resultConstructor.GetNextResult() : null;
        int[,] result = new int[reelHeight, numberOfReels];
        for (int row = 0; row < reelHeight; row++)
            for (int reel = 0; reel < numberOfReels; reel++)
                result[row, reel] = preset != null ? preset.symbols[row * numberOfReels + reel] : RandomSymbol(reel);
        return result;
    }

    /// <summary>
    /// Weighted as JSlotReel's frequency table: the symbol's per-reel weight when its info asks for
    /// it, else symbolFrequencies. Without weights every prefab is equally likely.
    /// </summary>
    int RandomSymbol(int reel)
    {
        int total = 0;
        for (int i = 0; i < symbolFrequencies.Count; i++)
            total += Frequency(i, reel);
        if (total <= 0)
            return UnityEngine.Random.Range(0, symbolPrefabs.Count);
        int pick = UnityEngine.Random.Range(0, total);
        int symbol = 0;
        while ((pick -= Frequency(symbol, reel)) >= 0)
            symbol++;
        return symbol;
    }

    int Frequency(int symbol, int reel)
    {
        bool perReel = symbol < symbolInfoList.Count && symbolInfoList[symbol].perReelFrequency;
        return perReel ? reelFrequencies[symbol].freq[reel] : symbolFrequencies[symbol];
    }
}
