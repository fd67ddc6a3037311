/*
 * Runs a timed goldfish event over a slot. ExecuteEvent records the reel, shows this object, plays
 * the entry sound and starts RunFishActions. That coroutine releases three groups of path-animated
 * fish and calls slot.SetFreezed(true), then plays the hit fish for that reel. Three seconds after
 * the hit fish starts, SpinDelayed hides it, shows that reel's explosion, calls SpinReel and
 * unfreezes the slot. The coroutine then deactivates everything. Both methods read hitReel, so it
 * is set before the coroutine starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class DmEventGoldfishes : MonoBehaviour
{
	public JSlot slot = null;
	public List<DOTweenPath> hitFishes = null;
	public List<GameObject> explosions = null;
	public List<DOTweenPath> group1 = null;
	public List<DOTweenPath> group2 = null;
	public List<DOTweenPath> group3 = null;
	/// <summary>
	/// Indexes both hitFishes and explosions, so each list needs an entry for every reel number
	/// passed in.
	/// </summary>
	private int hitReel;

	public AudioSource audioEntry = null;
	public AudioSource audioHit = null;
	public AudioSource audioExplosion = null;

    public void ExecuteEvent(int reel, int symbol)
    {

		hitReel = reel;

		this.gameObject.SetActive(true);
		this.audioEntry.Play();

		StartCoroutine(RunFishActions());
	}

	IEnumerator RunFishActions()
	{
		// show 1st fishes
		foreach (DOTweenPath path in this.group1)
		{
			path.gameObject.SetActive(true);
			path.DORewind();
			path.DOPlay();
		}
		// Timeline from the start: group2 at 8 s, freeze at 16 s, group3 at 18 s, hit fish at 19
		// s, SpinDelayed at 22 s, teardown at 29 s.
		yield return new WaitForSeconds(8.0f);

		// show 2nd fishes
		foreach (DOTweenPath path in this.group2)
		{
			path.gameObject.SetActive(true);
			path.DORewind();
			path.DOPlay();
		}
		yield return new WaitForSeconds(8.0f);

		// show 3rd fishes
		this.slot.SetFreezed(true);
		yield return new WaitForSeconds(2.0f);
		foreach (DOTweenPath path in this.group3)
		{
			path.gameObject.SetActive(true);
			path.DORewind();
			path.DOPlay();
		}

		// show hit fish
		yield return new WaitForSeconds(1.0f);
		this.hitFishes[hitReel].gameObject.SetActive(true);
		this.hitFishes[hitReel].DORewind();
		this.hitFishes[hitReel].DOPlay();

		// The 1.4 s delay lands the hit sound inside the 3 s before SpinDelayed explodes the fish.
		this.audioHit.PlayDelayed(1.4f);

		Invoke("SpinDelayed", 3.0f);

		yield return new WaitForSeconds(10);
		// Runs 7 s after SpinDelayed, so the explosion has had time to play before it is hidden.
		this.gameObject.SetActive(false);
		this.hitFishes[hitReel].gameObject.SetActive(false);
		this.explosions[hitReel].SetActive(false);

		foreach (DOTweenPath path in this.group1)
		{
			path.gameObject.SetActive(false);
		}
		foreach (DOTweenPath path in this.group2)
		{
			path.gameObject.SetActive(false);
		}
		foreach (DOTweenPath path in this.group3)
		{
			path.gameObject.SetActive(false);
		}
	}

	void SpinDelayed()
	{
		this.hitFishes[hitReel].gameObject.SetActive(false);

		this.audioExplosion.Play();
		this.explosions[hitReel].SetActive(true);

		this.slot.SpinReel(hitReel);
		this.slot.SetFreezed(false);
	}
}
