/*
 * Formats win, spin-total and scatter-hit data as single-line strings for logging. The win
 * overload returns an empty string for null. PrintDebugColors logs one text in five rich-text
 * colors so they can be compared in the console.
 */
using UnityEngine;

public static class JSlotL
{
    public static string Str(JSlotWinData win)
    {
        if (win == null)
            return string.Empty;

        return string.Format("line({0}), paid({1}), matches({2}), setType({3}), setIndex({4}), setName({5}), readOut({6})",
            win.lineNumber, win.paid, win.matches, win.setType, win.setIndex, win.setName, win.readOut);
    }

    public static string Str(JSlotWinSpin spin)
    {
        return string.Format("totalWon({0}), totalWonAdjusted({1})",
            spin.totalWon, spin.totalWonAdjusted);
    }
    public static string Str(JSlotScatterHitData hit)
    {
        return string.Format("wasAnticipating({0}), reel({1}), hits({2})",
            hit.wasAnticipating, hit.reel, hit.hits);
    }

    public static void PrintDebugColors()
    {

        Debug.Log("<color=#00ffffff>JcSlotCallbacks.OnEnable </color>"); // aqua
        Debug.Log("<color=lime>JcSlotCallbacks.OnEnable </color>"); // lime
        Debug.Log("<color=white>JcSlotCallbacks.OnEnable </color>"); // white
        Debug.Log("<color=lightblue>JcSlotCallbacks.OnEnable </color>"); // lightblue
        Debug.Log("<color=olive>JcSlotCallbacks.OnEnable </color>\n"); // olive
    }
}
