/*
 * Goldfish symptom that runs the base EnableEffect and then a water-spray sequence. After
 * waterSprayDelay the left spray appears. 2.8 s later the left spray objects are shown at random
 * offsets, and 1 s after that the right ones. 5 s later all the spray objects are hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DmSymptomGoldfish : DmSymptom
{
    public GameObject leftWaterSpray;
    public GameObject rightWaterSpray;
    
    public List<GameObject> leftSprays;
    public List<GameObject> rightSprays;

    public float waterSprayDelay = 5.0f;

    public override void EnableEffect()
    {
        // If the base method returns early because the object is already active, the coroutine
        // below still starts.
        base.EnableEffect();

        StartCoroutine(DisplayWaterSpray());
    }

    IEnumerator DisplayWaterSpray()
    {
        yield return new WaitForSeconds(waterSprayDelay);
        leftWaterSpray.SetActive(true);

        yield return new WaitForSeconds(2.8f);


        foreach (GameObject go in leftSprays)
        {
            // Each object appears after 0 to 3 s, within the wait before the hide.
            JEventMgr.ins_.AddActiveFlagEvent(go, true,  Random.Range(0.0f, 3.0f));
        }

        yield return new WaitForSeconds(1.0f);

        foreach (GameObject go in rightSprays)
        {
            // The right delays of 0 to 1.5 s all land before the hide at waterSprayDelay + 8.8 s,
            // which is 13.8 s by default.
            JEventMgr.ins_.AddActiveFlagEvent(go, true, Random.Range(0.0f, 1.5f));
        }

        yield return new WaitForSeconds(5.0f);

        foreach (GameObject go in leftSprays)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in rightSprays)
        {
            go.SetActive(false);
        }
    }
}
