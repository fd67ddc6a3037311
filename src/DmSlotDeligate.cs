/*
 * Listens to the JSlot on the same GameObject. It subscribes its handlers to the slot's events
 * while enabled and removes them when disabled, so a disabled object receives no callbacks. The
 * handlers mostly toggle barrel decorations: spinningBarrels are shown from spin start until the
 * spin is done, and two of the winBarrels appear when win playback begins. callbackLogEnabled
 * controls logging for each callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class DmSlotDeligate : MonoBehaviour, JSlotDeligate {

    private JSlot slot;
    public bool callbackLogEnabled;

    public List<GameObject> spinningBarrels;
    public List<GameObject> winBarrels;

    /// <summary>
    /// The slot is fetched on every enable, so the JSlot must sit on this same GameObject.
    /// </summary>
    void OnEnable() {
        slot = GetComponent<JSlot>();
        EnableCallbacks();
    }

    void OnDisable() {
        DisableCallbacks();
    }

    private void EnableCallbacks() {
        slot.OnInitSlotGame += OnInitSlotGame;
        slot.OnSlotStateChangeTo += OnSlotStateChangeTo;
        slot.OnSlotStateChangeFrom += OnSlotStateChangeFrom;
        slot.OnSpinBegin += OnSpinBegin;
        slot.OnSpinDone += OnSpinDone;

        slot.OnPlayingWinsBegin += OnPlayingWinsBegin;
        slot.OnUnskippablePlayingWinsDone += OnUnskippablePlayingWinsDone;
        slot.OnPlayingWinsDone += OnPlayingWinsDone;
    }

    /// <summary>
    /// Mirrors EnableCallbacks one for one, so re-enabling the component does not attach any
    /// handler twice.
    /// </summary>
    private void DisableCallbacks() {
        slot.OnInitSlotGame -= OnInitSlotGame;
        slot.OnSlotStateChangeTo -= OnSlotStateChangeTo;
        slot.OnSlotStateChangeFrom -= OnSlotStateChangeFrom;
        slot.OnSpinBegin -= OnSpinBegin;
        slot.OnSpinDone -= OnSpinDone;

        slot.OnPlayingWinsBegin -= OnPlayingWinsBegin;
        slot.OnUnskippablePlayingWinsDone -= OnUnskippablePlayingWinsDone;
        slot.OnPlayingWinsDone -= OnPlayingWinsDone;
    }

    // ----------------------------------------------------
    public void OnInitSlotGame() {
    }

    public void OnSlotStateChangeFrom(JSlotState state) {
    }

    public void OnSlotStateChangeTo(JSlotState state) {
        switch (state) {
            case JSlotState.kPlayingWinsUnskippable: {
                    break;
                }

            case JSlotState.kPlayingWinsDone: {
                    break;
                }
            default:
                break;
        }
    }


    public void OnSpinBegin(JSlotWinData win) {
        if (callbackLogEnabled) {
            Debug.Log(string.Format("<color=blue>Dm.OnSpinBegin \n{0}   </color>", JSlotL.Str(win)));
        }
        foreach (GameObject gameObj in spinningBarrels) {
            gameObj.SetActive(true);
        }
    }

    /// <summary>
    /// Not subscribed in EnableCallbacks; it only logs when called.
    /// </summary>
    public void OnSpinInsufficentCredits() {
        if (callbackLogEnabled) {
            Debug.Log("<color=blue>Jc.OnSpinInsufficentCredits   </color>");
        }
    }

    public void OnReelLand(int reel) {
        if (callbackLogEnabled) {
            Debug.Log(string.Format("<color=blue>Jc.OnReelLand  {0} </color>", reel));
        }
    }

    public void OnSpinSnap() {
        if (callbackLogEnabled) {
            Debug.Log("<color=blue>Jc.OnSpinSnap   </color>");
        }
    }

    public void OnSpinDone(int totalWin, int timesWin) {
        if (callbackLogEnabled) {
            Debug.Log(string.Format("<color=blue>Dm.OnSpinDone  totalWin({0}), timesWin({1}) </color>", totalWin, timesWin));
        }
        foreach (GameObject gameObj in spinningBarrels) {
            gameObj.SetActive(false);
        }
    }

    public void OnPlayingWinsBegin(int amount, List<JLinesWrapper> lines, List<JSlotWinData> lineResultData) {
        if (callbackLogEnabled) {
            Debug.Log(string.Format("<color=blue>Dm.OnPlayingWinsBegin   </color>", ""));
        }
        
        // Uses the fixed indices 1 and 4, so winBarrels needs at least five entries.
        this.winBarrels[1].SetActive(true);
        this.winBarrels[4].SetActive(true);

    }

    public void OnUnskippablePlayingWinsDone() {

    }

    public void OnPlayingWinsDone() {
        if (callbackLogEnabled) {
            Debug.Log(string.Format("<color=blue>Dm.OnPlayingWinsDone   </color>", ""));
        }
    }

    // --------------------------------------------
    // -------------------- Utils ----------------- 
    // --------------------------------------------

    public string GetSymbolName(int symbolIndex) {
        // symbolIndex must be 0 to 9, one of the Dm constants.
        return Dm.SYMBOL_NAMES[symbolIndex];
    }
}
