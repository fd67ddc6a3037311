/*
 * Handles the slot's visual extras. EnableSymptom runs the entry of symptoms at the enum value's
 * position, and SetReelBackColor tweens every reel background to a color over one second.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DmSlotGame : MonoBehaviour {

    public JSlot slot;

    public DmEventLightning eventLighting;
    public DmEventCatfish eventCatfish;
    public DmEventGoldfishes eventGoldfishes;
    public DmEventCopter eventCopter;
    public DmBarrels barrels;

    public List<DmSymptom> symptoms;
    public List<SpriteRenderer> reelBacks;

    void OnEnable() {
        slot = GetComponent<JSlot>();
    }

    public void EnableSymptom(DmSymptomType symptom){
        // The symptoms list order must follow DmSymptomType's numeric values.
        int index = (int)symptom;
        symptoms [index].ExecuteSymptom();
    }

    public void SetReelBackColor (Color color) {
        foreach (SpriteRenderer reelBack in reelBacks) {
            reelBack.DOColor(color, 1.0f);
        }
    }
}
