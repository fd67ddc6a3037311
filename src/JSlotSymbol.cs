/*
 * Data component on each symbol; symbolIndex is set when the symbol is created and isWild is read
 * during payline matching.
 */
using UnityEngine;

public class JSlotSymbol : MonoBehaviour
{
    public int symbolIndex;
    public int reelIndex;    
    public int clampPerReel = 0;
    public int clampTotal = 0;
    public bool isWild = false;
    public bool perReelFrequency = false;    
    public GameObject anim0;
    public GameObject anim1;
}
