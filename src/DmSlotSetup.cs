/*
 * Configures the JSlot on the same GameObject when it starts, then serves it scripted spin
 * results. SetUp registers this component as the slot's result constructor, defines three lines
 * and sets linesPlayed to match, and appends the symbol sets. GetNextResult reads from one of four
 * inspector lists chosen by currentResult. All four lists share resultIndex, which wraps to 0 when
 * it passes the end of the chosen list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmSlotSetup : MonoBehaviour, JSlotResultConstructor
{
    /// <summary>
    /// Values 0 to 3 select result0 to result3 in GetNextResult; any other value makes it return
    /// null.
    /// </summary>
    public int currentResult;
    /// <summary>
    /// Shared by all four lists, so changing currentResult keeps the position and continues the new
    /// list from it, wrapping to 0 if that list is shorter.
    /// </summary>
    public int resultIndex;

    public bool inTurn;
    private int inTurnIndex;

    public List<JSlotResult> result0;
    public List<JSlotResult> result1;
    public List<JSlotResult> result2;
    public List<JSlotResult> result3;

    private JSlot slot;

    private void Start()
    {
        SetUp();
    }

    private void SetUp()
    {
        slot = GetComponent<JSlot>();
        // Registers this component as the slot's JSlotResultConstructor, so the slot is given
        // GetNextResult and GetSymbolName from here.
        slot.resultConstructor = this;

        resultIndex = 0;

        SetUpLines();
        SetUpSymbolSets();
    }

    private void SetUpLines()
    {
        slot.lines = new List<JLinesWrapper>(4);

        slot.lines.Add(new JLinesWrapper(1, 1, 1, 1));

        slot.lines.Add(new JLinesWrapper(2, 2, 2, 2));

        slot.lines.Add(new JLinesWrapper(3, 3, 3, 3));

        // linesPlayed is read after the lines are added, so it follows any change to the list
        // above; here it is 3.
        slot.slotCredits.linesPlayed = slot.lines.Count;
    }

    private void SetUpSymbolSets()
    {
        // Entries are appended in order, and DmSlotWins uses a win's setIndex as the position in
        // this list. It shows the full-win object and may turn on the win camera for setIndex 3 or
        // higher, which here means every entry from Cherry 4ea onward. Reordering or inserting
        // entries changes which wins get that treatment.
        slot.symbolSets.Add(new JSetsWrapper(Dm.CHERRY, 1, 1, "Cherry 1ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.CHERRY, 2, 2, "Cherry 2ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.CHERRY, 3, 5, "Cherry 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.CHERRY, 4, 50, "Cherry 4ea"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.ORANGE, 3, 7, "Orange 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.ORANGE, 4, 50, "Orange 4ea"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.WATERMELON, 3, 12, "Watermelon 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.WATERMELON, 4, 75, "Watermelon 4ea"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.BELL, 3, 15, "Bell 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.BELL, 4, 150, "Bell 4ea"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.GREEN_FISH, 3, 20, "GreenFish 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.GREEN_FISH, 4, 200, "GreenFish 4ea"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.BLUE_FISH, 3, 30, "BlueFish 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.BLUE_FISH, 4, 200, "BlueFish 4ae"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.RED_FISH, 3, 50, "RedFish 3ae"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.RED_FISH, 4, 200, "RedFish 4ae"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.SEVEN, 3, 100, "Seven 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.SEVEN, 4, 200, "Seven 4ea"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.BARS, 3, 100, "Bars 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.BARS, 4, 200, "Bars 4ea"));

        slot.symbolSets.Add(new JSetsWrapper(Dm.GOLD_FISH, 3, 100, "GoldenFish 3ea"));
        slot.symbolSets.Add(new JSetsWrapper(Dm.GOLD_FISH, 4, 200, "GoldenFish 4ea"));
    }

    public JSlotResult GetNextResult()
    {
        switch (currentResult)
        {
            case 0:
                // The wrap check runs before the read and the index is post-incremented. With two
                // entries the reads go [0], [1], then the index 2 resets to 0 and [0] is read
                // again.
                if (resultIndex >= result0.Count)
                {
                    resultIndex = 0;
                }
                return result0[resultIndex++];
            case 1:
                if (resultIndex >= result1.Count)
                {
                    resultIndex = 0;
                }
                return result1[resultIndex++];
            case 2:
                if (resultIndex >= result2.Count)
                {
                    resultIndex = 0;
                }
                return result2[resultIndex++];
            case 3:
                if (resultIndex >= result3.Count)
                {
                    resultIndex = 0;
                }
                return result3[resultIndex++];
        }

        return null;
    }

    public string GetSymbolName(int symbolIndex)
    {
        // Passes symbolIndex straight through as an index into Dm.SYMBOL_NAMES.
        return Dm.SYMBOL_NAMES[symbolIndex];
    }
}
