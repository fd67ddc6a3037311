/*
 * Starts and stops the spin animation of every barrel by setting the doSpin animator bool on each
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

public class DmBarrels : MonoBehaviour
{
    private const string DO_SPIN = "doSpin";

    public List<Animator> barrels;

    public void StartSpin()
    {
        foreach (Animator barrel in barrels)
        {
            barrel.SetBool(DO_SPIN, true);
        }
    }

    public void StopSpin()
    {
        foreach (Animator barrel in barrels)
        {
            barrel.SetBool(DO_SPIN, false);
        }
    }

    public void FireWinLine()
    {
    }
}
