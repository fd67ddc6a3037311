/*
 * Crab symptom whose EnableEffect shows the object and tints the reels, then hands control to the
 * ShakeCrabs coroutine. The coroutine reveals five crabs in turn, fires lightning at x positions
 * taken from randomXPos, and finally hides the crabs and itself. Indices 0 to 3 of randomXPos are
 * read, so the array needs at least four entries.
 */
using UnityEngine;
using System.Collections;

public class DmSymptomCrab : DmSymptom
{
    public GameObject crab1;
    public GameObject smallCrab1;
    public GameObject smallCrab2;
    public GameObject smallCrab3;
    public GameObject lastCrab;
    public float[] randomXPos;
    public DmFxGoldCarpLightning lightning;


    /// <summary>
    /// Does not call the base method, so there is no audio, no already-active check and no
    /// scheduled hide. A second call starts a second ShakeCrabs alongside the first.
    /// </summary>
    public override void EnableEffect()
    {
        gameObject.SetActive(true);
        gameModule.slotGame.SetReelBackColor(symptomColor);

        StartCoroutine(ShakeCrabs());
    }

    IEnumerator ShakeCrabs()
    {
        crab1.SetActive(true);
        // Crabs appear at 0, 12, 20, 28 and 40 s, and the first lightning strikes at 42 s.
        yield return new WaitForSeconds(12.0f);
        
        smallCrab1.SetActive(true);
        yield return new WaitForSeconds(8.0f);
        
        smallCrab2.SetActive(true);
        yield return new WaitForSeconds(8.0f);
        
        smallCrab3.SetActive(true);
        yield return new WaitForSeconds(12.0f);
        
        lastCrab.SetActive(true);
        yield return new WaitForSeconds(2.0f);

        lightning.Explode(randomXPos[0]);
        yield return new WaitForSeconds(1.4f);
        
        lightning.Explode(randomXPos[1]);
        yield return new WaitForSeconds(1.4f);
        
        lightning.Explode(randomXPos[2]);
        yield return new WaitForSeconds(1.4f);

        lightning.Explode(randomXPos[1]);


        yield return new WaitForSeconds(5.0f);
        lightning.Explode(randomXPos[2]);
        yield return new WaitForSeconds(1.4f);

        lightning.Explode(randomXPos[1]);
        yield return new WaitForSeconds(1.4f);

        lightning.Explode(randomXPos[3]);



        yield return new WaitForSeconds(16.0f);
        lightning.Explode(randomXPos[0]);
        yield return new WaitForSeconds(1.4f);

        lightning.Explode(randomXPos[1]);
        yield return new WaitForSeconds(1.4f);

        lightning.Explode(randomXPos[2]);


        // This wait ends about 82.8 s after EnableEffect. The reel tint stays until DisableSymptom
        // resets it.
        yield return new WaitForSeconds(10.0f);
        crab1.SetActive(false);
        smallCrab1.SetActive(false);
        smallCrab2.SetActive(false);
        smallCrab3.SetActive(false);
        lastCrab.SetActive(false);

        gameObject.SetActive(false);
    }
}
