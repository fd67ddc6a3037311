/*
 * Destroys, through its DmBait component, any collider whose name contains "Bait" when it enters
 * this trigger.
 */
using UnityEngine;

public class DmSeaBottom : MonoBehaviour {

    void OnTriggerEnter(Collider other) {
        if (other.name.Contains("Bait")) {
            other.GetComponent<DmBait>().Destruct();
        }
    }
}
