/*
 * Drives the win presentation for the JSlot on the same GameObject, in response to its win events.
 * OnPlayingWinsBegin stores the win data in inherited fields and calls ShowWins. ShowWins lights
 * the winning lines, schedules the symbol animations, and uses the highest win's symbol set to
 * choose audio, effects and the win camera. It also schedules the slot's end of the unskippable
 * phase and the OnWinAudioComplete callback. OnPlayingWinsDone calls ClearPlayingWinsImpl, which
 * hides everything, cancels the pending callbacks and resets the shared fields.
 */
using UnityEngine;
using System.Collections.Generic;


public class DmSlotWins : JSlotWins
{
    /// <summary>
    /// Seconds between ShowWins and AnimateWinSymbols.
    /// </summary>
    private const float ANIM_SYMBOLS_DELAY = 1.2f;
    /// <summary>
    /// Sets both how long each lit win line stays shown and the unskippable time when no
    /// symbol-specific audio is found.
    /// </summary>
    private const float DEFAULT_WIN_TIME = 2.0f;

    public GameObject winCreditTextUI;

    public GameObject[] dmWinLines;
    public GameObject translucentReelScreen;

    public AudioSource winLineAudio;

    public List<GameObject> symbolFXContainers;
    public List<GameObject> fullWins;

    /// <summary>
    /// Both lists are indexed by symbol constant. A null entry falls back to winLineAudio.
    /// </summary>
    public List<AudioSource> symbolx3Audio;
    public List<AudioSource> symbolx4Audio;


    public List<GameObject> fx00CherryFireworks;
    public List<GameObject> fx02WatermelonFireworks;

    private AudioSource currentWinAudio;

    /// <summary>
    /// Set to the highest win's set index on each ShowWins and not reset when the wins are cleared.
    /// </summary>
    [ShowOnly]
    public int m_CurrentShaftWinIndex;
    
    private void OnEnable()
    {
        // The slot is fetched here as well as in Start because OnEnable runs first and the
        // subscriptions need it.
        slot = GetComponent<JSlot>();
        slot.OnPlayingWinsBegin += OnPlayingWinsBegin;
        slot.OnUnskippablePlayingWinsDone += OnUnskippablePlayingWinsDone;
        slot.OnPlayingWinsDone += OnPlayingWinsDone;
    }

    private void OnDisable()
    {
        slot.OnPlayingWinsBegin -= OnPlayingWinsBegin;
        slot.OnUnskippablePlayingWinsDone -= OnUnskippablePlayingWinsDone;
        slot.OnPlayingWinsDone -= OnPlayingWinsDone;

        // With no argument this cancels every pending Invoke on this behaviour, so neither
        // AnimateWinSymbols nor OnWinAudioComplete fires while it is disabled.
        CancelInvoke();
    }

    void Start()
    {
        slot = GetComponent<JSlot>();

        // Adds five instances of winLinePrefab, hidden, to the inherited winLines; ShowWins lights
        // dmWinLines instead.
        for (int i = 0; i < 5; ++i)
        {
            GameObject line = Instantiate(winLinePrefab);
            line.transform.parent = winContainer;
            line.transform.localScale = Vector3.one;
            line.SetActive(false);

            winLines.Add(line);
        }
    }

    private void OnPlayingWinsBegin(int amount, List<JLinesWrapper> lines, List<JSlotWinData> lineResultData)
    {
        // These fields are the state that ShowWins, AnimateWinSymbols and ClearPlayingWinsImpl
        // share.
        currentWinAmount = amount;
        currentLines = lines;
        currentLineResultData = lineResultData;

        ShowWins();
    }

    private void OnUnskippablePlayingWinsDone()
    {
        Debug.Log("<color=white>DmSlotWins.OnUnskippablePlayingWinsDone </color>");
    }

    private void OnPlayingWinsDone()
    {
        ClearPlayingWinsImpl();
    }

    public void ClearPlayingWinsImpl()
    {
        winCreditTextUI.SetActive(false);
        translucentReelScreen.SetActive(false);

        // The null check lets this run when no win is showing, for example a second time.
        if (currentLineResultData != null)
        {
            for (int i = 0; i < currentLineResultData.Count; ++i)
            {
                for (int j = 0; j < currentLineResultData[i].symbols.Count; ++j)
                {
                    JSlotSymbol symbol = currentLineResultData[i].symbols[j].GetComponent<JSlotSymbol>();

                    if (symbol.anim0)
                    {
                        symbol.anim0.SetActive(false);
                    }
                }
            }
        }

        foreach (GameObject symbolFxContainer in symbolFXContainers)
        {
            if (symbolFxContainer != null)
                symbolFxContainer.SetActive(false);
        }
        foreach (GameObject fullWin in fullWins)
        {
            if (fullWin != null)
                fullWin.SetActive(false);
        }

        if (currentWinAudio)
        {
            // The pending completion callback, or its retry after the audio ended, is cancelled so
            // a stale OnWinAudioComplete cannot end the next spin's wins.
            CancelInvoke("OnWinAudioComplete");
            currentWinAudio.Stop();
            currentWinAudio = null;
        }


        foreach (GameObject fx in fx00CherryFireworks)
        {
            fx.SetActive(false);
        }
        foreach (GameObject fx in fx02WatermelonFireworks)
        {
            fx.SetActive(false);
        }

        // AnimateWinSymbols is cancelled because it would otherwise run later and read
        // currentLineResultData after it is set to null below.
        CancelInvoke("AnimateWinSymbols");
        currentWinAmount = 0;
        currentLines = null;
        currentLineResultData = null;


        if (DmGameMgr.ins_.m_WinCamera)
        {
            DmGameMgr.ins_.m_WinCamera.gameObject.SetActive(false);
        }
    }

    private void ShowWins()
    {
        #region linewins
        // Each lineNumber indexes dmWinLines directly. Each lit line is scheduled through
        // JEventMgr to switch off after DEFAULT_WIN_TIME.
        for (int i = 0; i < currentLineResultData.Count; ++i)
        {
            int lineNumber = currentLineResultData[i].lineNumber;

            dmWinLines[lineNumber].SetActive(true);
            JEventMgr.ins_.AddActiveFlagEvent(dmWinLines[lineNumber], false, DEFAULT_WIN_TIME);
        }

        #endregion

        Invoke("AnimateWinSymbols", ANIM_SYMBOLS_DELAY);

        // The set at setIndex supplies the symbol as symbols[0] and the match length as
        // symbols.Count. For Watermelon 4ea this gives Dm.WATERMELON and a count of 4, so the
        // audio is symbolx4Audio[Dm.WATERMELON].
        JSlotWinData highestWin = FindHighestWin(currentLineResultData);
        m_CurrentShaftWinIndex = highestWin.setIndex;


        JSetsWrapper set = slot.symbolSets[highestWin.setIndex];
        int symbolNumber = set.symbols[0];
        int symbolCount = set.symbols.Count;

        float winEffectTime = DEFAULT_WIN_TIME;

        //  Win Audio
        currentWinAudio = null;
        // Counts other than 3 or 4, such as Cherry 1ea or 2ea, leave no audio selected. Those wins
        // fall back to winLineAudio and keep the 2 s effect time.
        if (symbolCount == 3)
        {
            currentWinAudio = symbolx3Audio[symbolNumber];
        }
        else if (symbolCount == 4)
        {
            currentWinAudio = symbolx4Audio[symbolNumber];
        }

        if (currentWinAudio == null)
        {
            currentWinAudio = winLineAudio;
        }
        else
        {
            // With symbol audio, the unskippable time becomes the clip length.
            winEffectTime = currentWinAudio.clip.length;
        }
        
        symbolFXContainers[symbolNumber].SetActive(true);


        // full win check (shaft)
        if(highestWin.setIndex >= 3)
        {
            // Shown only for set indices 3 and up, the same threshold that turns the win camera on
            // below.
            fullWins[symbolNumber].SetActive(true);
        }

        switch (symbolNumber)
        {
            case Dm.CHERRY:
            case Dm.ORANGE:

                // Cherry and Orange fix the unskippable time at 3 s even if their clip is longer.
                // OnWinAudioComplete still waits for the full clip.
                winEffectTime = 3.0f;

                if (symbolCount == 4)
                {
                    for (int i = 0; i < fx00CherryFireworks.Count; ++i)
                    {
                        // Fireworks are staggered by 0.27 s, so the fourth starts at 0.81 s. Their
                        // scale is 1.4 + 0.2 × a value from 1 to 6, which gives 1.6 to 2.6.
                        float delay = i * 0.27f;
                        float rnd = 1.4f + 0.2f * Random.Range(1f, 6f);
                        fx00CherryFireworks[i].transform.localScale = new Vector3(rnd, rnd, 1.0f);

                        JEventMgr.ins_.AddActiveFlagEvent(fx00CherryFireworks[i], true, delay);
                    }
                }
                break;


            case Dm.WATERMELON:

                if (symbolCount == 4)
                {
                    for (int i = 0; i < fx02WatermelonFireworks.Count; ++i)
                    {
                        float delay = i * 0.27f;
                        float rnd = 1.4f + 0.2f * Random.Range(1f, 6f);
                        fx02WatermelonFireworks[i].transform.localScale = new Vector3(rnd, rnd, 1.0f);

                        JEventMgr.ins_.AddActiveFlagEvent(fx02WatermelonFireworks[i], true, delay);
                    }
                }
                break;


            case Dm.BELL:
            case Dm.GREEN_FISH:
            case Dm.BLUE_FISH:
            case Dm.RED_FISH:
            case Dm.SEVEN:
            case Dm.BARS:
            case Dm.GOLD_FISH:
                break;
        }

        // This Invoke is scheduled on the slot's own behaviour, so the CancelInvoke calls in this
        // class do not cancel it.
        slot.Invoke("DoneUnskippablePlayingWins", winEffectTime);


        currentWinAudio.Play();
        Debug.Log("currentWinAudio.time " + currentWinAudio.clip.length);
        // Scheduled at the clip length whatever winEffectTime was, so wins end with the audio
        // rather than the unskippable time.
        Invoke("OnWinAudioComplete", currentWinAudio.clip.length);


        if (highestWin.setIndex >= 3)
        {
            // Even for set indices 3 and up, the camera turns on only when GetCurrentModuleIndex
            // is not -1.
            if (DmGameMgr.ins_.GetCurrentModuleIndex() != -1 && DmGameMgr.ins_.m_WinCamera)
            {
                DmGameMgr.ins_.m_WinCamera.gameObject.SetActive(true);
            }
        }
        else
        {
            if (DmGameMgr.ins_.m_WinCamera)
            {
                DmGameMgr.ins_.m_WinCamera.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A closed slot stops the chain. While the slot is still unskippable, the check is retried
    /// every 2 s. Otherwise the fireworks are hidden, and the slot is notified only in the
    /// skippable state.
    /// </summary>
    private void OnWinAudioComplete()
    {
        Debug.Log("<color=white>OnWinAudioComplete </color>");

        if (slot.State == JSlotState.kClosed)
            return;

        if(slot.State == JSlotState.kPlayingWinsUnskippable)
        {
            Invoke("OnWinAudioComplete", 2.0f);
            return;
        }

        foreach (GameObject fx in fx00CherryFireworks)
        {
            fx.SetActive(false);
        }
        foreach (GameObject fx in fx02WatermelonFireworks)
        {
            fx.SetActive(false);
        }

        switch (slot.State)
        {
            case JSlotState.kPlayingWinsSkippable:
                slot.NotifyPlayingWinsDone ();
                break;
        }
    }

    /// <summary>
    /// Runs 1.2 s after ShowWins: it shows the translucent screen over the reels and turns on anim0
    /// for every symbol on every winning line. A symbol shared by several lines is simply activated
    /// again.
    /// </summary>
    private void AnimateWinSymbols()
    {
        translucentReelScreen.SetActive(true);

        for (int i = 0; i < currentLineResultData.Count; ++i)
        {
            for (int j = 0; j < currentLineResultData[i].symbols.Count; ++j)
            {
                JSlotSymbol symbol = currentLineResultData[i].symbols[j].GetComponent<JSlotSymbol>();

                if (symbol.anim0)
                {
                    symbol.anim0.SetActive(true);
                }
            }
        }
    }
}
