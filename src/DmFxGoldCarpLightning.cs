/*
 * Shows the effect at the given local x and plays its AudioSource, which is fetched once and
 * cached. It then passes the object, false and 1.1 s to JEventMgr.AddActiveFlagEvent.
 */
using UnityEngine;
using DG.Tweening;

public class DmFxGoldCarpLightning : MonoBehaviour
{
	private AudioSource lightningAudio = null;

	public void Explode(float xPos)
	{
		this.gameObject.SetActive(true);

		var lightningPos = this.transform.localPosition;
		lightningPos.x = xPos;
		this.transform.localPosition = lightningPos;

		if (this.lightningAudio == null)
			this.lightningAudio = this.GetComponent<AudioSource>();

		this.lightningAudio.Play();

		JEventMgr.ins_.AddActiveFlagEvent(this.gameObject, false, 1.1f);
	}
}
