/*
 * Sets up fish spawning, bait throwing and background scrolling. From Start, SpawnFish runs every
 * second but does nothing while spawnEnabled is false. When it runs, it spawns a fish through
 * JTools.Spawn at the left edge, alternating between two heights, and plays its path. Other
 * methods forward a bait throw to the launcher, scroll two background images in a loop and
 * instantiate a randomly placed fish flock.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DmFishingGame : MonoBehaviour
{
    private const string FUNC_CreateFishInvokeRepeating = "CreateFishInvokeRepeating";

    public bool spawnEnabled = false;
    public GameObject giftFishPrefab = null;
    public GameObject giftFishPrefabB = null;
    public List<GameObject> lostFishPrefabs = null;
    public List<GameObject> lostFishPrefabsB = null;
    public List<GameObject> spinFishPrefabs = null;
    public List<GameObject> spinFishPrefabsB = null;

    public Transform fishContainer = null;
    private int positionFlag = 0;
    public List<GameObject> fishGroups = null;

    public DmBaitLauncher baitLauncher = null;

    public List<Transform> bgImages = null;
    private Transform firstImage = null;
    private Transform secondImage = null;

    public List<Transform> waterdropGroups = null;

    public GameObject testWaterdrop = null;
    public Animator testWaterdropAnimator = null;

    public List<Vector3> offsetPositions = null;
    public List<Vector3> offsetRotations = null;

    public List<GameObject> fishPrefabs = null;
    public Transform spawnFishSpot = null;
    public Transform flockOfFish = null;
    public int maxFishCount;

    public List<Transform> spawnPositions = null;

    void Start()
    {
        this.positionFlag = 0;

        // The repeating call keeps running while spawning is disabled; SpawnFish just returns
        // early.
        this.InvokeRepeating("SpawnFish", 0, 1.0f);

    }

    public void ThrowBait()
    {
        this.baitLauncher.ThrowBait();
    }

    void MoveBackgrounds()
    {
        // Endless scroll: once the leading image passes x -24 it jumps ahead by twice the gap
        // between the images, and the roles swap. Example: images at -24.1 and -4.1 are 20 apart,
        // so the first moves to 15.9.
        if (this.firstImage.localPosition.x < -24)
        {
            float width = Vector3.Distance(this.firstImage.localPosition, this.secondImage.localPosition);

            var pos = this.firstImage.localPosition;
            pos.x += width * 2;
            this.firstImage.localPosition = pos;

            Transform temp = this.secondImage;
            this.secondImage = this.firstImage;
            this.firstImage = temp;
        }

        // Both images move left at 0.5 units per second, independent of frame rate.
        float dx = Time.deltaTime * -1.0f * 0.5f;
        this.bgImages[0].Translate(dx, 0, 0);
        this.bgImages[1].Translate(dx, 0, 0);
    }

    void InitWaterdropAnimations()
    {
        foreach (Transform group in this.waterdropGroups)
        {
            for(int i=0; i<group.childCount; ++i)
            {
            }
        }
    }

    void CreateFishFlock()
    {
        // The integer Range excludes its max, so this picks indices 2 to 6, and fishPrefabs needs
        // at least 7 entries.
        int index = UnityEngine.Random.Range(2, 7);

        Vector3 pos = this.spawnFishSpot.position;
        pos.x += UnityEngine.Random.Range(-2.0f, 2.0f);
        pos.y += UnityEngine.Random.Range(-0.4f, 0.4f);
        var group = Instantiate(this.fishPrefabs[index], pos, Quaternion.identity) as GameObject;
        group.transform.parent = this.flockOfFish;
    }

    void SpawnFish()
    {
        Debug.Log("SpawnFish \n");

        // Spawning stops while spawnEnabled is false.
        if (!this.spawnEnabled)
            return;

        var prefab = this.GetFishPrefabWithProbility();

        var fish = JTools.Spawn("fish", prefab.transform).gameObject;
        fish.transform.parent = this.fishContainer;

        // The counter is bumped before the test, so the first fish goes to y 0.5, the second to y
        // 0, and so on.
        if (++this.positionFlag % 2 == 0)
        {
            fish.transform.position = new Vector3(-7.6f, 0, 0);
        }
        else
        {
            fish.transform.position = new Vector3(-7.6f, 0.5f, 0);
        }

        DOTweenPath path = fish.GetComponent<DOTweenPath>();
        path.DOPlay();
    }

    void StopSpawningFish()
    {
        // This also cancels the repeating call, so setting spawnEnabled back to true alone does
        // not resume spawning.
        this.spawnEnabled = false;
        this.CancelInvoke("SpawnFish");
    }

    GameObject GetFishPrefabWithProbility()
    {
		return null;
    }
}
