/*
 * Sits on copter A under an FX_Copter parent and forwards the copter animation's fire events to
 * that parent. Its other handlers react to the end of each animation step, and after the second
 * step the copter hides itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class FX_CopterA : MonoBehaviour 
{

	public List<GameObject> 	bulletHoles;
	public List<GameObject> 	bulletExplosionsA;
	public Transform 			bulletHolesContainer;
	public Transform 			bulletExplosionContainer;
	public AudioSource 			audioCopterAppearA;
	public Animator 			copterBody;
	public Vector3 				copterBInitialPosition;

	public void OnAnimEvent_FireUpper()
	{
		// Requires the direct parent to carry FX_Copter, otherwise GetComponent yields null and
		// the call throws.
		transform.parent.GetComponent<FX_Copter>().OnAnimEvent_FireUpper();
	}
	public void OnAnimEvent_FireLower()
	{
		transform.parent.GetComponent<FX_Copter>().OnAnimEvent_FireLower();
	}

	public void OnAnimEvent_CompleteStep1()
	{
		Invoke("ActCopterA_Step2", 1f);
	}

	public void OnAnimEvent_CompleteStep2()
	{
        // Deactivates only copter A itself; the parent FX_Copter stays active.
        gameObject.SetActive(false);
	}

	public void OnAnimE_CopterA_Fire1()
	{
		// 첫 총 쏘기.
	}

	public void OnAnimE_CopterA_Fire2()
	{
		// 두 번째 총 쏘기.
	}

	public void OnAnimE_CopterA_Fire3()
	{
		// 세 번째 총 쏘기.
		Invoke("OnAnimEvent_Fire3", 3.0f);
	}

	IEnumerator HideBulletHolesA(float delay)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < bulletHoles.Count; i++)
        {
            yield return new WaitForSeconds(0.05f);

            bulletHoles[i].SetActive(false);
        }
    }

    /// <summary>
    /// Turns the explosions on 0.1 s apart after the delay, then turns them all off together two
    /// seconds later.
    /// </summary>
    IEnumerator ShowBulletExplosionsA(float delay)
    {
		yield return new WaitForSeconds(delay);
		
		for (int i = 0; i < bulletExplosionsA.Count; i++)
        {
            yield return new WaitForSeconds(0.1f);

            bulletExplosionsA[i].SetActive(true);
        }

        yield return null;


		yield return new WaitForSeconds(2f);
		for (int i = 0; i < bulletExplosionsA.Count; i++)
			 bulletExplosionsA[i].SetActive(false);
    }
}
