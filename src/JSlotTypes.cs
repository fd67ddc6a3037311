/*
 * Data holders and contracts that JSlot works with: paylines and symbol sets, weight tables,
 * credits, preset results, and the per-line and per-spin win records that JSlotCompute's scoring
 * produces. JSlot uses perReelFrequency to choose between a symbol's per-reel weights and
 * symbolFrequencies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JSlotWinData
{
    public int lineNumber;
    public int paid;
    public int matches;
    public int setIndex;
    public string setName;
    public string readOut;
    public int setType;
    public List<GameObject> symbols = new List<GameObject>();

    public JSlotWinData(int lineNumber)
    {
        this.lineNumber = lineNumber;
    }
}

[Serializable]
public class JSlotWinSpin
{
    public int totalWon;
    /// <summary>
    /// JSlot plays wins only when this is above zero, and passes it to OnSpinDone and
    /// OnPlayingWinsBegin.
    /// </summary>
    public int totalWonAdjusted;
}

public class JSlotScatterHitData
{
    public bool wasAnticipating;
    public int reel;
    public int hits;
}

public class JLinesWrapper
{
    public List<int> positions;

    /// <summary>
    /// The params array is copied into a new list.
    /// </summary>
    public JLinesWrapper(params int[] positions)
    {
        this.positions = new List<int>(positions);
    }
}

public class JSetsWrapper
{
    public List<int> symbols = new List<int>();
    public int pay;
    public string setName;
    public bool allowAny;
    public bool allowWilds;

    /// <summary>
    /// The set holds count copies of one symbol, so a count of zero or less leaves it empty.
    /// </summary>
    public JSetsWrapper(int symbol, int count, int pay, string name)
    {
        for (int i = 0; i < count; i++)
        {
            symbols.Add(symbol);
        }
        this.pay = pay;
        setName = name;
    }
}

[Serializable]
public class JSlotSymbolInfo
{
    public bool perReelFrequency;
}

[Serializable]
public class JSlotReelFrequency
{
    /// <summary>
    /// Indexed by reel, and read only for a symbol whose info has perReelFrequency set.
    /// </summary>
    public int[] freq;
}

[Serializable]
public class JSlotCredits
{
    public int machineBet = 1;
    public int linesPlayed = 1;
}

[Serializable]
public class JSlotContent
{
    public AudioSource reelStopAudio;
}

/// <summary>
/// One preset outcome: the visible rows from top to bottom, one symbol per reel in each row.
/// </summary>
[Serializable]
public class JSlotResult
{
    /// <summary>
    /// JSlot reads this at row * numberOfReels + reel, so it needs reelHeight * numberOfReels
    /// entries; with 4 reels, row 1 reel 2 is index 6.
    /// </summary>
    public int[] symbols;
}

public interface JSlotResultConstructor
{
    /// <summary>
    /// When this returns null, JSlot picks each symbol at random by weight.
    /// </summary>
    JSlotResult GetNextResult();
}

public interface JSlotDeligate
{
}
