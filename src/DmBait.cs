/*
 * Pooled bait object: Prepare reactivates it and drops it under gravity at a launcher's position,
 * OnFishCaught swaps the trail for an upward line when lines are in use, and Destruct returns it
 * to its module's pool.
 */
using UnityEngine;

public class DmBait : MonoBehaviour
{
    public GameObject trail;
    public GameObject upwardLine;

    int gameModuleIndex;
    bool useLine = false;

    public void Prepare(int moduleIndex, Transform parent, Vector3 pos)
    {
        gameModuleIndex = moduleIndex;

        gameObject.SetActive(true);
        transform.parent = parent;
        transform.position = pos;
        GetComponent<Collider>().enabled = true;
        GetComponent<Rigidbody>().useGravity = true;

        if (useLine)
        {
            trail.SetActive(true);
            upwardLine.SetActive(false);
            trail.GetComponent<TrailRenderer>().enabled = true;
        }
    }

    public void OnFishCaught()
    {
        if (useLine)
        {
            trail.GetComponent<TrailRenderer>().enabled = false;
            upwardLine.SetActive(true);
        }
    }

    public void Destruct()
    {
        // The pool name must match the one DmBaitLauncher.ThrowBait spawns from.
        JTools.Despawn("Fishing" + gameModuleIndex, transform, 0f);
    }
}
