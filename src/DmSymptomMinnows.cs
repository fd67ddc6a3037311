/*
 * Minnows symptom whose EnableEffect mirrors the base effect without the already-active check and
 * then starts DoPhases. DoPhases runs two waves. Each wave has a small school, rewinds and plays a
 * list of big-minnow paths, then shows three effect groups one object every three frames, with 1 s
 * between groups. The coroutine ends by hiding its own object. The hide scheduled from audioLength
 * can stop it earlier, since deactivating the object ends its coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

public class DmSymptomMinnows : DmSymptom
{
    public List<GameObject> particleGroups;
    public List<GameObject> smallGroup;

    public GameObject smallGroup1;
    public GameObject smallGroup2;

    public List<DOTweenPath> bigMinnows1;
    public List<DOTweenPath> bigMinnows2;

    // big minnows group in the first phase
    public List<GameObject> bigMinnowsFX1;
    public List<GameObject> bigMinnowsFX1_1;
    public List<GameObject> bigMinnowsFX1_2;
    public List<GameObject> bigMinnowsFX1_3;

    public List<GameObject> bigMinnowsFX2_1;
    public List<GameObject> bigMinnowsFX2_2;
    public List<GameObject> bigMinnowsFX2_3;

    /// <summary>
    /// With no already-active check, a repeated call restarts the audio, adds another hide event
    /// and starts another DoPhases.
    /// </summary>
    public override void EnableEffect()
    {
        float audioLength = symptomAudio != null ? symptomAudio.clip.length : effectLifetime;

        if (symptomAudio != null)
        {
            symptomAudio.Play();
        }

        gameObject.SetActive(true);

        JEventMgr.ins_.AddActiveFlagEvent(gameObject, false, audioLength);

        gameModule.slotGame.SetReelBackColor(symptomColor);

        StartCoroutine(DoPhases());
    }

    IEnumerator DoPhases()
    {
        // smallGroup1 plays from the start, and smallGroup2 joins in the second phase.
        smallGroup2.SetActive(false);
        smallGroup1.SetActive(true);

        yield return new WaitForSeconds(6.0f);

        foreach (DOTweenPath t in bigMinnows1)
        {
            // Rewinding before DOPlay restarts each path from its start instead of resuming where
            // the last run stopped.
            t.DORewind();
            t.DOPlay();
        }

        foreach (GameObject go in bigMinnowsFX1_1)
        {
            // Three null yields put three frames between objects, so this stagger depends on frame
            // rate.
            yield return null;
            yield return null;
            yield return null;


            go.SetActive(true);
        }

        yield return new WaitForSeconds(1.0f);

        foreach (GameObject go in bigMinnowsFX1_2)
        {
            yield return null;
            yield return null;
            yield return null;


            go.SetActive(true);
        }

        yield return new WaitForSeconds(1.0f);

        foreach (GameObject go in bigMinnowsFX1_3)
        {
            yield return null;
            yield return null;
            yield return null;


            go.SetActive(true);
        }

        // Ignoring the frame delays, the first wave's groups start at 6, 7 and 8 s. smallGroup2
        // appears at 14 s, the second wave at 20 s, and the self-hide at about 32 s.
        yield return new WaitForSeconds(6.0f);
        smallGroup2.SetActive(true);

        yield return new WaitForSeconds(6.0f);

        foreach (DOTweenPath t in bigMinnows2)
        {
            t.DORewind();
            t.DOPlay();
        }

        foreach (GameObject go in bigMinnowsFX2_1)
        {
            yield return null;
            yield return null;
            yield return null;


            go.SetActive(true);
        }

        yield return new WaitForSeconds(1.0f);

        foreach (GameObject go in bigMinnowsFX2_2)
        {
            yield return null;
            yield return null;
            yield return null;


            go.SetActive(true);
        }

        yield return new WaitForSeconds(1.0f);

        foreach (GameObject go in bigMinnowsFX2_3)
        {
            yield return null;
            yield return null;
            yield return null;


            go.SetActive(true);
        }


        yield return new WaitForSeconds(10.0f);
        // Hiding its own GameObject ends this coroutine, so the effect lists below are never reset
        // inactive. smallGroup2 is reset when the next run starts.
        gameObject.SetActive(false);

        foreach (GameObject go in bigMinnowsFX1_1)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in bigMinnowsFX1_2)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in bigMinnowsFX1_3)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in bigMinnowsFX2_1)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in bigMinnowsFX2_2)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in bigMinnowsFX2_3)
        {
            go.SetActive(false);
        }
    }
}
