/*
 * Base timed symptom for a DmGameModule. ExecuteSymptom switches the module to night and schedules
 * EnableEffect after effectDelay. EnableEffect plays the audio, shows this object, schedules its
 * hide and tints the reels. DisableSymptom runs after lifeTime and restores day and white reels.
 * Subclasses override EnableEffect.
 */
using UnityEngine;

public class DmSymptom : MonoBehaviour
{
    public DmGameModule gameModule;
    public AudioSource symptomAudio;
    public Color symptomColor;

    public float lifeTime = 60;
    public float effectDelay = 10;
    public float effectLifetime = 30;

    virtual public void ExecuteSymptom()
    {
        gameModule.SetSymptomState(DmSymptomState.kNight);

        Invoke("EnableEffect", effectDelay);

        // A lifeTime of 0 or less schedules no DisableSymptom, so night stays until it is called
        // elsewhere.
        if (lifeTime > 0)
        {
            Invoke("DisableSymptom", lifeTime);
        }
    }

    virtual public void DisableSymptom()
    {
        gameModule.SetSymptomState(DmSymptomState.kDay);

        gameModule.slotGame.SetReelBackColor(Color.white);
    }

    virtual public void EnableEffect()
    {
        // Returns early when the object is already shown, so the audio is not restarted and no
        // second hide is scheduled.
        if (gameObject.activeInHierarchy)
            return;

        // The hide delay is the clip length, or effectLifetime when there is no audio.
        float audioLength = symptomAudio != null ? symptomAudio.clip.length : effectLifetime;

        if (symptomAudio != null)
        {
            symptomAudio.Play();
        }

        gameObject.SetActive(true);
        // The effect object hides itself when its audio ends, or after effectLifetime without audio.
        JEventMgr.ins_.AddActiveFlagEvent(gameObject, false, audioLength);

        gameModule.slotGame.SetReelBackColor(symptomColor);
    }
}
