/*
 * Moves a launcher back and forth and drops bait from it. Start resolves the owning game module
 * and begins an endless yo-yo tween toward right. StartThrowRepeat calls ThrowBaitInGame every
 * throwRepeatTime seconds, and each call throws only while the module allows it. ThrowBait spawns
 * a pooled DmBait below the launcher and pushes it down.
 */
using DG.Tweening;
using UnityEngine;

public class DmBaitLauncher : MonoBehaviour
{
    private DmGameModule gameModule;

    private Transform launcher;
    public Vector3 left;
    public Vector3 right;

    public int baitCount;

    public Transform baitPrefab;
    public float throwRepeatTime = 3;

    private Tweener tweener;

    private int tweenerStepCount;

    private bool throwRepeating = false;

    void Start()
    {
        Move();
    }

    private void Move()
    {
        int moduleIndex = DmGameModule.FindModuleIndex(transform);
        gameModule = DmGameMgr.ins_.GetGameModule(moduleIndex);

        baitCount = 10;

        tweenerStepCount = 0;
        // Eight seconds per leg between the start position and right; the end of each leg
        // increments tweenerStepCount.
        tweener = transform.DOLocalMove(right, 8)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo)
            .OnStepComplete(OnStepCompleteLauncher);
    }

    private void OnStepCompleteLauncher()
    {
        tweenerStepCount++;
    }

    public void StartThrowRepeat()
    {
        // The flag keeps repeated calls from stacking several InvokeRepeating schedules.
        if (!throwRepeating)
        {
            InvokeRepeating("ThrowBaitInGame", 0, throwRepeatTime);
            throwRepeating = true;
        }
    }

    public void StopThrowRepeat()
    {
        // CancelInvoke with no arguments cancels every pending Invoke on this component.
        CancelInvoke();
        throwRepeating = false;
    }

    public void ThrowBaitInGame()
    {
        // A bait is thrown only before the sixth spin and while the module has spendable money;
        // for example, a spinCount of 6 skips the throw.
        bool isBaitGoingToEatable = gameModule.spinIndicator.spinCount < 6
            && gameModule.GameStatus.CanThrowBait();

        if (isBaitGoingToEatable == false)
        {
            return;
        }

        ThrowBait();
    }

    public void ThrowBait()
    {
        gameModule.fishingGame.NotifyOnBaitThrown();

        Vector3 pos = transform.position;
        // The spawn point sits 0.2 units below the launcher.
        pos.y -= 0.2f;

        if (gameModule == null)
        {
            int moduleIndex = DmGameModule.FindModuleIndex(transform);
            gameModule = DmGameMgr.ins_.GetGameModule(moduleIndex);
        }

        GameObject go = null;
        try
        {
            go = JTools.Spawn("Fishing" + gameModule.GetModuleIndex(), baitPrefab).gameObject;
        }
        catch (System.Collections.Generic.KeyNotFoundException e)
        {
            // A missing pool for this module is logged and the throw is abandoned.
            GD.DLogE("ThrowBait() " + e.ToString());
            return;
        }

        DmBait bait = go.GetComponent<DmBait>();
        bait.Prepare(gameModule.GetModuleIndex(), transform, pos);

        Vector3 dir = Vector3.zero;
        dir.y = -2.8f;
        // A pooled rigidbody may keep its old velocity, so it is cleared before the downward force
        // is added.
        go.GetComponent<Rigidbody>().velocity = Vector3.zero;
        go.GetComponent<Rigidbody>().AddForce(dir);
    }

    public void Stop()
    {
        tweener.Pause();
    }
}
