/*
 * Runs a helicopter event on a slot machine in two variants. ExecuteEventA and ExecuteEventB store
 * the replacement symbols and start their own first-fire coroutine, which shows muzzle fire and
 * bullet holes, freezes the slot and then calls ExecuteSecondFire. The second fire is shared by
 * both variants. ShowBulletHolesLower shows the lower bullet holes after 7 s.
 * ShowSecondFireBulletExplosions, after 11 s, plays explosions, writes the symbols onto reel 2,
 * recalculates wins and unfreezes the slot before hiding the event. The coroutines chain by
 * starting one another after fixed delays, so timings in different methods depend on each other.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DmEventCopter : MonoBehaviour
{
    public Animator copterAController;
    public Animator copterBController;
    public Animator commonController;

    public AudioSource audioEntryA;
    public AudioSource audioEntryB;
    public AudioSource audioSecondFire;

    // 첫번재 발사
    public List<GameObject> copterAFires;
    public List<GameObject> copterABulletHoles;

    public GameObject copterB1;
    public GameObject copterB2;
    public List<GameObject> copterBFires;

    // 두번째 발사
    public List<GameObject> secondFires;
    public List<GameObject> seconFireBulletHoles;
    public List<GameObject> secondFireBulletExplosion;

    public ParticleSystem symbolFX;

    public JSlot slot;
    /// <summary>
    /// Symbols to place on reel 2; the caller's array is kept by reference, not copied.
    /// </summary>
    private int[] symbols;

    public void ExecuteEventA(int[] symbols)
    {
        this.symbols = symbols;
        gameObject.SetActive(true);
        ExecuteFirstFireA();
    }

    public void ExecuteEventB(int[] symbols)
    {
        this.symbols = symbols;
        gameObject.SetActive(true);
        ExecuteFirstFireB();
    }

    private void ExecuteFirstFireA()
    {
        audioEntryA.Play();
        copterAController.gameObject.SetActive(true);
        StartCoroutine(RunCopterA());
    }

    private void ExecuteFirstFireB()
    {
        audioEntryB.Play();
        copterBController.gameObject.SetActive(true);
        copterB1.SetActive(true);
        // The 11 s delays line up with the 7 + 4 s wait at the start of RunCopterB.
        JEventMgr.ins_.AddActiveFlagEvent(copterB1, false, 11.0f);
        JEventMgr.ins_.AddActiveFlagEvent(copterB2, true, 11.0f);
        StartCoroutine(RunCopterB());
    }

    private void ExecuteSecondFire()
    {
        audioSecondFire.Play();
        commonController.gameObject.SetActive(true);
        // Both coroutines start together, so holes appear 7 s and explosions 11 s after the second
        // fire begins.
        StartCoroutine(ShowBulletHolesLower(7.0f, true));
        StartCoroutine(ShowSecondFireBulletExplosions(11.0f));
    }

    private IEnumerator RunCopterA()
    {
        // Timeline for variant A: fire at 4.3 s, holes every 0.2 s, fire off 2 s after the last
        // hole, slot frozen, second fire 6 s after that.
        yield return new WaitForSeconds(4.3f);
        copterAFires[0].SetActive(true);
        yield return null;
        copterAFires[1].SetActive(true);
        for (int i = 0; i < copterABulletHoles.Count; i++)
        {
            yield return new WaitForSeconds(0.2f);
            copterABulletHoles[i].SetActive(true);
        }
        yield return null;
        yield return new WaitForSeconds(2);
        copterAFires[0].SetActive(false);
        copterAFires[1].SetActive(false);
        // Hides the holes in parallel while this coroutine keeps waiting.
        StartCoroutine(HideCopterABulletHoles(1.2f));
        // The slot stays frozen from here until the end of ShowSecondFireBulletExplosions.
        slot.SetFreezed(true);
        yield return new WaitForSeconds(6f);
        ExecuteSecondFire();
        yield break;
    }

    private IEnumerator ShowCopterABulletHoles(float delay)
    {
        yield return new WaitForSeconds(delay);
        copterAFires[0].SetActive(true);
        yield return null;
        copterAFires[1].SetActive(true);
        for (int i = 0; i < copterABulletHoles.Count; i++)
        {
            yield return new WaitForSeconds(0.2f);
            copterABulletHoles[i].SetActive(true);
        }
        yield return null;
        yield return new WaitForSeconds(2);
        copterAFires[0].SetActive(false);
        copterAFires[1].SetActive(false);
        StartCoroutine(HideCopterABulletHoles(1.2f));
        yield break;
    }

    private IEnumerator HideCopterABulletHoles(float delay)
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < copterABulletHoles.Count; i++)
        {
            yield return new WaitForSeconds(0.05f);
            copterABulletHoles[i].SetActive(false);
        }
        secondFires[0].SetActive(false);
        secondFires[1].SetActive(false);
        yield break;
    }

    private IEnumerator RunCopterB()
    {
        yield return new WaitForSeconds(7);
        yield return new WaitForSeconds(4);
        copterBFires[0].SetActive(true);
        yield return null;
        copterBFires[1].SetActive(true);
        for (int i = 0; i < copterABulletHoles.Count; i++)
        {
            yield return new WaitForSeconds(0.2f);
            copterABulletHoles[i].SetActive(true);
        }
        yield return null;
        yield return new WaitForSeconds(2);
        copterBFires[0].SetActive(false);
        copterBFires[1].SetActive(false);
        StartCoroutine(HideCopterABulletHoles(1.2f));
        yield return new WaitForSeconds(1);
        // Flies copterB2 up 6 units over 2 s, relative to where it is; it is then hidden and reset
        // to local zero for the next run.
        copterB2.transform.DOLocalMoveY(6, 2).SetRelative().SetEase(Ease.Linear);
        yield return new WaitForSeconds(5);
        copterB2.SetActive(false);
        copterB2.transform.localPosition = Vector3.zero;
        slot.SetFreezed(true);
        ExecuteSecondFire();
        yield break;
    }

    private IEnumerator ShowBulletHolesLower(float delay, bool showExplosion)
    {
        yield return new WaitForSeconds(delay);
        secondFires[0].SetActive(true);
        yield return null;
        secondFires[1].SetActive(true);

        // Lower holes appear 0.1 s apart, so with n holes the last one shows 0.1·n s after the
        // fire.
        for (int i = 0; i < seconFireBulletHoles.Count; i++)
        {
            yield return new WaitForSeconds(0.1f);
            seconFireBulletHoles[i].SetActive(true);
        }
        yield return null;
        // Hiding starts 1.2 s after the last hole and removes the holes 0.05 s apart.
        StartCoroutine(HideBulletHolesLower(1.2f));
        yield break;
    }

    private IEnumerator HideBulletHolesLower(float delay)
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < seconFireBulletHoles.Count; i++)
        {
            yield return new WaitForSeconds(0.05f);
            seconFireBulletHoles[i].SetActive(false);
        }
        secondFires[0].SetActive(false);
        secondFires[1].SetActive(false);
        yield break;
    }

    private IEnumerator ShowSecondFireBulletExplosions(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The symbols change only after the last explosion has appeared, 0.12 s per explosion.
        for (int i = 0; i < secondFireBulletExplosion.Count; i++)
        {
            yield return new WaitForSeconds(0.12f);
            secondFireBulletExplosion[i].SetActive(true);  // 총알 쏘면서 파괴
        }

        // Reel index 2 receives the stored symbols; wins are recalculated only after the 6 s
        // display, once the explosions are hidden again.
        slot.SetSymbols(2, symbols);
        symbolFX.gameObject.SetActive(true);

        yield return new WaitForSeconds(6);

        for (int i = 0; i < secondFireBulletExplosion.Count; i++)
        {
            secondFireBulletExplosion[i].SetActive(false);
        }

        symbolFX.gameObject.SetActive(false);
        slot.CalculateWins();

        yield return new WaitForSeconds(1);

        // Unfreezing 1 s after CalculateWins ends the freeze that the first-fire coroutine set.
        slot.SetFreezed(false);

        copterAController.gameObject.SetActive(false);
        commonController.gameObject.SetActive(false);
        gameObject.SetActive(false);
        yield break;
    }
}
