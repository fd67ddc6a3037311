/*
 * Shows the bolt for one reel and plays the lightning sound. Delayed Invoke calls then spin that
 * reel at 0.6 s and hide every bolt at 2 s.
 */
using UnityEngine;

public class DmEventLightning : MonoBehaviour
{
	public GameObject[] lightingsByReel = null;
	public JSlot slot = null;
	public AudioSource lightningAudio = null;

	private int reelIndex;

    public void ExecuteEvent(int reelIndex, int symbol)
    {

		this.gameObject.SetActive(true);
		this.lightingsByReel[reelIndex].SetActive(true);

		this.lightningAudio.Play();

		// Stored because methods called through Invoke take no arguments.
		this.reelIndex = reelIndex;
		Invoke("SpinDelayed", 0.6f);
		Invoke("DisableDelayed", 2.0f);
	}

	void SpinDelayed()
	{
		this.slot.SpinReel(this.reelIndex);
	}
	void DisableDelayed()
	{
		foreach (GameObject bolt in this.lightingsByReel)
		{
			bolt.SetActive(false);
		}
	}
}
