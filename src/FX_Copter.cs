/*
 * Drives a helicopter attack effect made of two copters. ActCopterA and ActCopterB show each
 * copter and play its appear sound. Animation events relayed from FX_CopterA call the fire
 * handlers, which turn the body's doFire flag and the muzzle flashes on for one second and start
 * coroutines that reveal bullet holes one by one and later hide them. Timed steps go through
 * Invoke by method name, so renaming StopFire or ActCopterA_Step2 silently breaks them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FX_Copter : MonoBehaviour 
{
	public FX_CopterA 			copterA;
	public FX_CopterB 			copterB;
	public GameObject 			copterABody;
	public List<GameObject> 	bulletFires;
	public List<GameObject> 	bulletHolesUpper;
	public List<GameObject> 	bulletHolesLower;
	public List<GameObject> 	bulletExplosionsA;
	public Transform 			bulletHolesContainer;
	public Transform 			bulletExplosionContainer;
	public AudioSource 			audioCopterAppearA;
	public AudioSource 			audioCopterAppearB;
	public Vector3 				copterBInitialPosition;

	/// <summary>
	/// Needs at least two entries in bulletFires; both muzzle flashes share the one-second StopFire
	/// timer.
	/// </summary>
	public void OnAnimEvent_FireUpper()
	{
		StartCoroutine(ShowBulletHolesUpper(0f, false));
		copterABody.GetComponent<Animator>().SetBool("doFire", true);
		bulletFires[0].SetActive(true);
		bulletFires[1].SetActive(true);

		Invoke("StopFire", 1f);
	}

	public void OnAnimEvent_FireUpperDone()
	{
	}


	public void OnAnimEvent_FireLower()
	{
		StartCoroutine(ShowBulletHolesLower(0f, false));
		copterABody.GetComponent<Animator>().SetBool("doFire", true);
		bulletFires[0].SetActive(true);
		bulletFires[1].SetActive(true);
		Invoke("StopFire", 1f);
	}

	/// <summary>
	/// With 4 holes and delay 0, holes appear at 0.1, 0.2, 0.3 and 0.4 s. A frame later the hide
	/// coroutine waits 1.2 s and removes them 0.05 s apart, so the last one goes about 1.8 s after
	/// firing. Passing showExplosion true also starts the explosions 0.8 s after the holes are all
	/// shown.
	/// </summary>
	IEnumerator ShowBulletHolesUpper(float delay, bool showExplosion)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < bulletHolesUpper.Count; i++)
        {
            yield return new WaitForSeconds(0.1f);

            bulletHolesUpper[i].SetActive(true);
        }

        yield return null;

        StartCoroutine(HideBulletHolesA(1.2f));
		if(showExplosion)
			StartCoroutine(ShowBulletExplosionsA(0.8f));
    }

    IEnumerator HideBulletHolesA(float delay)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < bulletHolesUpper.Count; i++)
        {
            yield return new WaitForSeconds(0.05f);

            bulletHolesUpper[i].SetActive(false);
        }
    }

	/// <summary>
	/// Same stepping as the upper holes, without the explosion option.
	/// </summary>
	IEnumerator ShowBulletHolesLower(float delay, bool showExplosion)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < bulletHolesLower.Count; i++)
        {
            yield return new WaitForSeconds(0.1f);

            bulletHolesLower[i].SetActive(true);
        }

        yield return null;

        StartCoroutine(HideBulletHolesLower(1.2f));
    }

    IEnumerator HideBulletHolesLower(float delay)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < bulletHolesLower.Count; i++)
        {
            yield return new WaitForSeconds(0.05f);

            bulletHolesLower[i].SetActive(false);
        }
    }


	void StopFire()
	{
		copterABody.GetComponent<Animator>().SetBool("doFire", false);
		bulletFires[0].SetActive(false);
		bulletFires[1].SetActive(false);
	}

	void OnCompleteCopterBStep1()
	{
		// Waits one second before copter A's second pass.
		Invoke("ActCopterA_Step2", 1f);
	}

	public void ActCopterA()
	{
		gameObject.SetActive(true);
		copterA.gameObject.SetActive(true);
		audioCopterAppearA.Play();
		Animator animA = copterA.GetComponent<Animator>();
		// doStep1 true with doStep2 false selects the first pass; ActCopterA_Step2 flips both
		// flags to run the second.
		animA.SetBool("doStep1", true);
		animA.SetBool("doStep2", false);
	}

	public void ActCopterB()
	{
		gameObject.SetActive(true);
		copterB.gameObject.SetActive(true);
		audioCopterAppearB.Play();
		
		// Resets position and scale on each call so every appearance starts from the same place
		// and size.
		copterB.transform.localPosition = copterBInitialPosition;
		copterB.transform.localScale = new Vector3(8, 8, 1);
	}

	void ActCopterA_Step2()
	{
		copterA.gameObject.SetActive(true);
		audioCopterAppearA.Play();
		Animator animA = copterA.GetComponent<Animator>();
		animA.SetBool("doStep1", false);
		animA.SetBool("doStep2", true);
	}

	/// <summary>
	/// Same sequence as ShowBulletHolesUpper over bulletHolesUpper.
	/// </summary>
	IEnumerator ShowBulletHolesA(float delay, bool showExplosion)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < bulletHolesUpper.Count; i++)
        {
            yield return new WaitForSeconds(0.1f);

            bulletHolesUpper[i].SetActive(true);
        }

        yield return null;

        StartCoroutine(HideBulletHolesA(1.2f));
		if(showExplosion)
			StartCoroutine(ShowBulletExplosionsA(0.8f));
    }

	/// <summary>
	/// Lights the explosions 0.1 s apart after the delay, then two seconds later turns them all off
	/// at once.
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
