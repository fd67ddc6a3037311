/*
 * Computes payline wins for the JSlot on the same GameObject. CalculateAllLinesWins clears the
 * shared result list and totals, then calls CalculatePayForLine for each played line. Each call
 * finds the best-paying symbol set matched along that line and records it as a JSlotWinData. It
 * also adds that pay to totalWon, and the final total is scaled by the machine bet.
 * CalculateRandomEventWinsForLine separately checks one line against a table held by the parent's
 * DmGameModule. All methods read the slot field, which only CalculateAllLinesWins assigns, so it
 * must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class JSlotCompute : MonoBehaviour
{
    public JSlotWinSpin slotWinSpin;
    /// <summary>
    /// Refilled on every CalculateAllLinesWins, with one entry per line that paid.
    /// </summary>
    public List<JSlotWinData> lineResultData = new List<JSlotWinData>(16);
    /// <summary>
    /// Stays -1 when the last checked line had no random-event match.
    /// </summary>
    [ReadOnly] public int Match_RandomEventWins_Index = -1;
    JSlot slot;

    public JSlotWinSpin CalculateAllLinesWins()
    {
        // The other methods use this cached slot, so they must not run before this call.
        slot = GetComponent<JSlot>();

        this.lineResultData.Clear();
        this.slotWinSpin.totalWon = 0;
        this.slotWinSpin.totalWonAdjusted = 0;        

        // Returns the just-zeroed totals with an empty list when no paylines exist or more lines
        // are played than defined.
        if (slot.lines.Count == 0 || slot.slotCredits.linesPlayed > slot.lines.Count)
        {
            Debug.Log("ERROR: You must define at least 1 payline in Payline Setup");
            return this.slotWinSpin;
        }

        for (int i = 0; i < slot.slotCredits.linesPlayed; i++)
        {
            CalculatePayForLine(i);            
        }
        // Example: line pays summing to 15 with a machineBet of 3 give a totalWonAdjusted of 45.
        this.slotWinSpin.totalWonAdjusted = this.slotWinSpin.totalWon * slot.slotCredits.machineBet;

        Debug.Log(string.Format("JSlotCompute slotWinSpin.totalWonAdjusted( {0} ), bet({1})", slotWinSpin.totalWonAdjusted, slot.slotCredits.machineBet));
        return this.slotWinSpin;
    }

    void CalculateScatterPays()
    {

    }

    /// <summary>
    /// Returns randomEventWins[lineNumber] when the symbols on the first four reels of the line
    /// equal that line's row in randomEventSymbols. Otherwise it returns -1, including when the
    /// parent has no DmGameModule.
    /// </summary>
    int CalculateRandomEventWinsForLine(int lineNumber)
    {
        Match_RandomEventWins_Index = -1;
        int[,] randomEventSymbols = null;

        var module = slot.transform.parent.gameObject.GetComponent<DmGameModule>();
        if (module != null)
        {
            randomEventSymbols = module.ui.randomEventSymbols;
        }

        if (randomEventSymbols != null)
        {            
            List<int> positionList = slot.lines[lineNumber].positions;
            bool bMatch = false;
            int matches = 0;
                      
            // The check always covers exactly four reels, so the line, the reels and the table's
            // second dimension need at least four entries. The first mismatch breaks out with
            // bMatch false.
            for (int i = 0; i < 4; i++)
            {
                var posIndex = positionList[i];                
                JSlotSymbol symbol = slot.reels[i].symbols[posIndex].GetComponent<JSlotSymbol>();

                var symbolIndex = symbol.symbolIndex;

                if(randomEventSymbols[lineNumber, i] == symbolIndex)
                { 
                    bMatch = true;
                    matches++;
                }
                else
                {
                    bMatch = false;
                    break;
                }
                
            }

            if (bMatch)
            {
                var wins = module.ui.randomEventWins;
                Match_RandomEventWins_Index = wins[lineNumber];

                Debug.Log("<color=orange>" + wins + " " + wins[lineNumber] + "</color>");                            
            }
        }

        return Match_RandomEventWins_Index;
    }

    /// <summary>
    /// Tests every symbol set against the line, reading reel j at the line's position j for each of
    /// the set's symbols. A symbol counts when its index equals the set's entry, or when it is wild
    /// and the set allows wilds. The highest-paying valid set wins and is recorded. Example: if set
    /// A (pay 5) and set B (pay 20) both match, B is recorded. Returns 0 when nothing matches.
    /// </summary>
    int CalculatePayForLine(int lineNumber)
    {
        int pay = 0;
        JSetsWrapper matchedSet = null;
        JSlotWinData win = new JSlotWinData(lineNumber);
        List<int> positionList = slot.lines[lineNumber].positions;

        for (int i = 0; i < slot.symbolSets.Count; i++)
        {
            JSetsWrapper set = slot.symbolSets[i];

            int matches = 0;
            bool validLine = false;

            // Sets with allowAny leave validLine false, so they are never chosen here; a set with
            // no symbols is never chosen either.
            if (!set.allowAny)
            {                
                for (int j = 0; j < set.symbols.Count; j++)
                {
                    int posIndex = positionList[j];
                    JSlotSymbol symbol = slot.reels[j].symbols[posIndex].GetComponent<JSlotSymbol>();
                    int symbolIndex = symbol.symbolIndex;

                    if (set.symbols[j] == symbolIndex || (symbol.isWild && set.allowWilds))
                    {
                        validLine = true;
                    }
                    else
                    {
                        validLine = false;
                        break;
                    }

                    matches++;
                }
            }

            // The strict comparison means that of two sets with equal pay, the earlier index is
            // kept, and a set paying 0 never counts.
            if (validLine && set.pay > pay)
            {
                pay = set.pay;
                matchedSet = set;
                win.paid = pay;
                win.matches = matches;                
                win.setIndex = i;
            }
        }

        if (pay > 0)
        {
            win.setName = matchedSet.setName;
            // Example: 3 matches on lineNumber 1 paying 10 read "3 <setName> ON LINE-2 PAYS 10",
            // because line numbers are shown one-based.
            win.readOut = win.matches + " " + win.setName + " ON LINE-" + (win.lineNumber + 1) + " PAYS " + win.paid + "\n";
            win.symbols.Clear();
            
            // Stores the matched symbol GameObjects in reel order; JSlotWins places its colored
            // win boxes over these.
            for (int i = 0; i < matchedSet.symbols.Count; i++)
            {
                int posIndex = positionList[i];
                win.symbols.Add(slot.reels[i].symbols[posIndex]);
            }

            lineResultData.Add(win);
            slotWinSpin.totalWon += win.paid;

            Debug.Log("<color=orange>" + win.readOut + "</color>");
        }
        return pay;
    }

    /// <summary>
    /// Repeats the same set matching, recording and totalling steps as CalculatePayForLine.
    /// </summary>
    int ShaftRatio_CalculatePayForLine(int lineNumber)
    {
        int pay = 0;
        JSetsWrapper matchedSet = null;
        JSlotWinData win = new JSlotWinData(lineNumber);
        List<int> positionList = slot.lines[lineNumber].positions;

        for (int i = 0; i < slot.symbolSets.Count; i++)
        {
            JSetsWrapper set = slot.symbolSets[i];

            int matches = 0;
            bool validLine = false;

            if (!set.allowAny)
            {
                for (int j = 0; j < set.symbols.Count; j++)
                {
                    int posIndex = positionList[j];
                    JSlotSymbol symbol = slot.reels[j].symbols[posIndex].GetComponent<JSlotSymbol>();
                    int symbolIndex = symbol.symbolIndex;

                    if (set.symbols[j] == symbolIndex || (symbol.isWild && set.allowWilds))
                    {
                        validLine = true;
                    }
                    else
                    {
                        validLine = false;
                        break;
                    }

                    matches++;
                }
            }

            if (validLine && set.pay > pay)
            {
                pay = set.pay;
                matchedSet = set;
                win.paid = pay;
                win.matches = matches;
                win.setIndex = i;
            }
        }

        if (pay > 0)
        {
            win.setName = matchedSet.setName;
            win.readOut = win.matches + " " + win.setName + " ON LINE-" + (win.lineNumber + 1) + " PAYS " + win.paid + "\n";
            win.symbols.Clear();

            for (int i = 0; i < matchedSet.symbols.Count; i++)
            {
                int posIndex = positionList[i];
                win.symbols.Add(slot.reels[i].symbols[posIndex]);
            }

            lineResultData.Add(win);
            slotWinSpin.totalWon += win.paid;

            Debug.Log("<color=orange>" + win.readOut + "</color>");
        }
        return pay;
    }
}
