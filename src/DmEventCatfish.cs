/*
 * Plays a catfish event on a slot machine. ExecuteEvent freezes the slot, shows the catfish and
 * starts DoHammering. DoHammering waits for the current spin to finish, plays the hammer
 * animation, respins reels 0 and 3 and unfreezes the slot. The executed flag gates OnSpinDone so
 * that only that respin's result picks the laughing (win) or angry (no win) reaction. The object
 * deactivates itself at the end, which also unsubscribes the handler through OnDisable.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class DmEventCatfish : MonoBehaviour
{
    public AudioSource audioEntry;
    public AudioSource audioAngry;
    public AudioSource audioConfuse;
    public AudioSource audioHammering;
    public AudioSource audioLaugh;
    public AudioSource audioTear;
    public AudioSource audioExplostion2;

    public Animator catfishMoveController;
    public Animator catfishBodyController;

    public GameObject explostion4;

    public Transform catfishMove;
    public SpriteRenderer catfishBody;
    public JSlot slot;

    public Vector3 catfishStartPosition;

    private bool executed;

    void OnEnable()
    {
        // Subscribing on enable pairs with ExecuteEvent activating the object, so the handler
        // listens only while the event is visible.
        slot.OnSpinDone += OnSpinDone;
    }

    void OnDisable()
    {
        slot.OnSpinDone -= OnSpinDone;
    }

    /// <summary>
    /// Only the result of the event's own respin triggers a reaction; other spins are ignored
    /// until the next event.
    /// </summary>
    private void OnSpinDone(int totalWin, int bet)
    {
        if (executed == false)
        {
            if (totalWin > 0)
            {
                SetLaugh();
            }
            else
            {
                SetAngry();
            }
        }
        executed = true;
    }

    public void ExecuteEvent(int reel1, int symbol1, int reel2, int symbol2)
    {
        // Set to true first so that any spin finishing before the respin is ignored.
        executed = true;
        gameObject.SetActive(true);
        catfishBody.color = Color.white;
        catfishMove.localPosition = catfishStartPosition;

        slot.SetFreezed(true);

        audioEntry.PlayDelayed(0.5f);
        catfishMoveController.SetBool("DoEntry", true);
        StartCoroutine(DoHammering());
    }

    private IEnumerator DoHammering()
    {
        // With no spin to wait for, the whole sequence lasts 2 + 1 + 3.2 + 2 + 3.4 = 11.6 s.
        yield return new WaitForSeconds(2);
        // Waits up to 10 extra seconds for the current spin to stop spinning, then hammers anyway.
        for (int i = 0; i < 10; i++)
        {
            if (slot.State == JSlotState.kSpinning)
            {
                yield return new WaitForSeconds(1);
            }
            else
            {
                break;
            }
        }
        catfishBodyController.SetInteger("CatfishState", 1);
        audioHammering.PlayDelayed(0.8f);
        audioExplostion2.PlayDelayed(0.9f);
        // The body fades to 20% opacity over 0.8 s, starting 1.2 s after the hammer animation
        // begins.
        catfishBody.DOColor(new Color(1, 1, 1, 0.2f), 0.8f).SetDelay(1.2f);
        yield return new WaitForSeconds(1);
        catfishBodyController.SetInteger("CatfishState", 0);
        // Cleared just before the respin so that its result triggers exactly one reaction.
        executed = false;
        slot.SpinReel(0);
        slot.SpinReel(3);
        slot.SetFreezed(false);
        yield return new WaitForSeconds(3.2f);
        catfishBody.color = new Color(1, 1, 1, 1);
        yield return new WaitForSeconds(2);
        catfishBody.DOColor(new Color(1, 1, 1, 0), 0.6f);
        yield return new WaitForSeconds(3.4f);
        // The position is reset before hiding so that the next event enters from
        // catfishStartPosition.
        catfishMove.localPosition = catfishStartPosition;
        gameObject.SetActive(false);
    }

    private void SetAngry()
    {
        catfishBodyController.SetInteger("CatfishState", 2);
        audioAngry.Play();
        audioTear.PlayDelayed(1f);
    }

    private void SetLaugh()
    {
        catfishBodyController.SetInteger("CatfishState", 3);
        audioLaugh.Play();
    }
}
