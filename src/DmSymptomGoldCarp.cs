/*
 * Gold carp symptom whose EnableEffect mirrors the base effect without the already-active check:
 * it plays the audio, shows the object, schedules its hide and tints the reels. It then runs two
 * coroutines side by side on this object. MoveGoldCarp shows the carp and moves it left in steps,
 * while ExplodeLightning fires lightning with random gaps. Both stop if the scheduled hide
 * deactivates the object first.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

public class DmSymptomGoldCarp : DmSymptom
{
    public Transform goldCarp;
    public DmFxGoldCarpLightning lightning;
    public float[] randomXPos;

    /// <summary>
    /// Without the already-active check, a repeated call restarts the audio, adds another hide
    /// event and starts a second pair of coroutines.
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

        // reset gold carp position
        goldCarp.localPosition = new Vector3(0,0,0);

        StartCoroutine(MoveGoldCarp());
        StartCoroutine(ExplodeLightning());
    }

    IEnumerator MoveGoldCarp()
    {
        yield return new WaitForSeconds(2.0f);

        goldCarp.gameObject.SetActive(true);
        yield return new WaitForSeconds(3.0f);

        // The first move targets world X -6, while the later moves are relative to the parent. The
        // carp appears at 2 s, moves at 5, 19 and 33 s, and hides at 42 s.
        goldCarp.DOMoveX(-6.0f, 2.0f);

        yield return new WaitForSeconds(12.0f);

        goldCarp.DOLocalMoveX(-8.0f, 2.0f);

        yield return new WaitForSeconds(12.0f);

        goldCarp.DOLocalMoveX(-24.0f, 3.0f);

        yield return new WaitForSeconds(6.0f);

        goldCarp.gameObject.SetActive(false);
    }

    IEnumerator ExplodeLightning()
    {
        // There are 13 strikes. The first comes at 10 s, and each later gap is 1 s plus a random
        // 0.2 to 2.0 or 0.2 to 1.0 s. The last strike therefore lands between 26.4 and 42 s.
        yield return new WaitForSeconds(10.0f);

        lightning.Explode(randomXPos[0]);

        float rand = Random.Range(0.2f, 2.0f);
        yield return new WaitForSeconds(1.0f + rand);

        lightning.Explode(randomXPos[1]);

        rand = Random.Range(0.2f, 1.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[0]);

        rand = Random.Range(0.2f, 1.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[0]);

        rand = Random.Range(0.2f, 2.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[1]);

        rand = Random.Range(0.2f, 2.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[0]);

        rand = Random.Range(0.2f, 2.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[1]);


        // A fixed extra 2 s pause separates two bursts; the second burst uses positions 2 and 3.
        yield return new WaitForSeconds(2.0f);

        rand = Random.Range(0.2f, 2.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[3]);

        rand = Random.Range(0.2f, 2.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[2]);

        rand = Random.Range(0.2f, 1.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[2]);

        rand = Random.Range(0.2f, 1.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[3]);

        rand = Random.Range(0.2f, 1.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[2]);

        rand = Random.Range(0.2f, 1.0f);
        yield return new WaitForSeconds(1.0f + rand);
        lightning.Explode(randomXPos[3]);
    }
}
