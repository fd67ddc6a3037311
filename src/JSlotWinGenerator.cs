/*
 * AddWins takes a symbol, count and line but has an empty body.
 */
using UnityEngine;

public class JSlotWinGenerator : MonoBehaviour
{
    public void AddWins(int symbol, int count, int line)
    {

    }
}
