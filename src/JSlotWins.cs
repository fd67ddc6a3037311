/*
 * Shows line wins on screen one at a time. It hooks JSlot's wins-begin and wins-done events while
 * enabled. On begin, it creates five win boxes and five lines under winContainer on first use,
 * stores the results and starts ShowWins. ShowWins boxes the current win's symbols in the line's
 * color and boxes the rest of that line in NO_WIN_COLOR. It then reschedules itself every 0.8
 * seconds. After the first full pass it tells the slot once; the done event sets pause, drops the
 * data and hides the boxes, which ends the loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JSlotWins : MonoBehaviour
{
    private const string ANIM_WINSCALING = "";

    public JSlotWinData currentWin;
    public GameObject winBoxPrefab;
    public GameObject winLinePrefab;
    protected List<GameObject> winBoxes = new List<GameObject>(16);
    protected List<GameObject> winLines = new List<GameObject>(16);
    public Transform winContainer;
    public float showWinTime = 2.0f;
    public float delayBetweenShowingWins = 0.25f;
    public Color NO_WIN_COLOR = Color.black;
    /// <summary>
    /// Makes NotifyPlayingWinsDone fire only once for each wins-begin.
    /// </summary>
    bool cycled = false;
    bool pause = false;
    int numberOfReels = 0;
    /// <summary>
    /// Starting at -1 makes the first FindNextWin return 0.
    /// </summary>
    int winLineOffset = -1;
    public JSlot slot;

    protected int currentWinAmount;
    protected List<JLinesWrapper> currentLines;
    protected List<JSlotWinData> currentLineResultData;
    public Color[] WINLINE_COLORS;

    private void OnEnable()
    {
        slot = GetComponent<JSlot>();

        slot.OnPlayingWinsBegin += OnPlayingWinsBegin;
        slot.OnPlayingWinsDone += OnPlayingWinsDone;
    }

    private void OnDisable()
    {        
        slot.OnPlayingWinsBegin -= OnPlayingWinsBegin;
        slot.OnPlayingWinsDone -= OnPlayingWinsDone;        
    }

    void OnPlayingWinsBegin(int amount, List<JLinesWrapper> lines, List<JSlotWinData> lineResultData)
    {
        // The boxes are built once and reused by later spins.
        if (winBoxes.Count == 0)
        {            
            Init();
        }
        
        winLineOffset = -1;
        pause = false;
        cycled = false;

        currentWinAmount = amount;
        currentLines = lines;
        currentLineResultData = lineResultData;
        
        ShowWins();
    }

    void OnPlayingWinsDone()
    {
        pause = true;

        currentLines = null;
        currentLineResultData = null;

        DisableAllBoxObjects();
    }

    /// <summary>
    /// Needs at least one entry. The strict comparison keeps the earliest of equal pays; example:
    /// paid values 5, 20, 20 return the entry at index 1.
    /// </summary>
    public static JSlotWinData FindHighestWin(List<JSlotWinData> wins)
    {
        JSlotWinData highestWin = wins[0];

        for (int i = 1; i < wins.Count; i++)
        {            
            if (highestWin.paid < wins[i].paid)
            {
                highestWin = wins[i];
            }
        }
        return highestWin;
    }

    void Init()
    {
        slot = GetComponent<JSlot>();
        numberOfReels = slot.numberOfReels;
        
        // ShowWins indexes these boxes by reel, from 0 up to numberOfReels.
        for (int i = 0; i < 5; i++)
        {
            GameObject sprite = Instantiate(winBoxPrefab);
            sprite.transform.parent = winContainer;
            sprite.transform.localScale = Vector3.one;
            sprite.SetActive(false);
            winBoxes.Add(sprite);
        }

        for (int i = 0; i < 5; i++)
        {
            GameObject sprite = Instantiate(winLinePrefab);
            sprite.transform.parent = winContainer;
            sprite.transform.localScale = Vector3.one;
            sprite.SetActive(false);
            winLines.Add(sprite);
        }
    }

    public void Reset()
    {
    }

    public void PauseWins()
    {
    }

    public void ResumeWins()
    {
    }

    public void ReleaseLineBoxes()
    {
    }

    public void ReleaseWinBoxes()
    {
    }

    void DisableAllBoxObjects()
    {
        foreach (GameObject go in winBoxes)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in winLines)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Example: with 3 wins, successive calls return 0, 1, 2, 0, 1. The slot is notified on the
    /// first wrap back to 0, after every win has been shown once.
    /// </summary>
    int FindNextWin(int winLineCount)
    {        
        if (++winLineOffset == winLineCount)
        { 
            winLineOffset = 0;
            if (!cycled)
            {
                cycled = true;                
                slot.NotifyPlayingWinsDone();                
            }
        }			

        return winLineOffset;
    }

    void ShowWins()
    {
        if (pause)
        {
            return;
        }
        
        winLineOffset = FindNextWin(currentLineResultData.Count);

        currentWin = currentLineResultData[winLineOffset];
        
        DisableAllBoxObjects();

        for (int j = 0; j < currentWin.symbols.Count; j++)
        {
            winBoxes[j].SetActive(true);

            winBoxes[j].transform.position = currentWin.symbols[j].transform.position;
            winBoxes[j].GetComponent<SpriteRenderer>().color = WINLINE_COLORS[currentWin.lineNumber % 5];
            
            currentWin.symbols[j].GetComponent<Animation>().Play("WinScaling");
        }

        // Reels on the line past the matched count get boxes in NO_WIN_COLOR, at the line's
        // positions taken from currentLines.
        for (int j = currentWin.symbols.Count; j < numberOfReels; j++)
        {
            winBoxes[j].SetActive(true);
            int posIndex = currentLines[currentWin.lineNumber].positions[j];
            winBoxes[j].transform.position = slot.reels[j].symbols[posIndex].transform.position;
            winBoxes[j].GetComponent<SpriteRenderer>().color = NO_WIN_COLOR;
        }

        if (!pause)
        {
            // Invoke finds the method by its name string, so renaming ShowWins stops the cycle.
            Invoke("ShowWins", 0.8f);
        }
    }

    void ShowWinsImpl()
    {        
    }
}
