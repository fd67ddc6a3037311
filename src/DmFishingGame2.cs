/*
 * Runs the fishing scene's spawn loop. Every 0.4 s, SpawnFish advances a four-state background
 * ping-pong and alternates between path sets A and B. It then draws a fish type and reuses the
 * first inactive pooled fish of that type, replaying its path. In both sets, pools 0 to 2 hold
 * spin fish, pool 3 gift fish and pools 4 to 5 lost fish. Catches come in through
 * NotifyOnFishCaught, which raises OnFishCaught, credits gift fish via AdaptGiftFishCredit and
 * shows fish info. Fish are reused, never created here, so pool sizes cap how many are on screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using DG.Tweening;

public partial class DmFishingGame2 : MonoBehaviour
{
	public DmGameModule gameModule = null;
	public Transform fishContainer = null;
	public GameObject tempFish = null;

	public List<FishPool> pathAPool = null;    // path a pool
	public List<FishPool> pathBPool = null;    // path b pool

	public DmBaitLauncher baitLauncher = null;

	public List<GameObject> fishInfoPrefabs = null;	// fish information text prefabs
	public GameObject giftFishInfo = null;
	public Transform background = null;
	
	public float leftXBackground;
	public float rightXBackground;

	private bool yPositionIsUp = false;
	/// <summary>
	/// Counted in 0.4 s steps by SpawnFish, not in real time.
	/// </summary>
	[ReadOnly][SerializeField] public float backgroundWaitTime;
	[ReadOnly][SerializeField] public float backgroundWaitTimeMax;
	public float backgroundTweenTime = 20.0f;
	public float backgroundTweenWaitTime = 5.0f;

	// just for debug.
	[ReadOnly][SerializeField] public int backgroundMoveDirection = -1;	// -1: right -> left    1: left-> right ;   -2: WaitTween before move to Left.    2: WaitTween before move to Right

    public event Action OnBaitThrown;
	public event Action<DmFish> OnFishCaught;

    void Start()
    {
        this.SpawnRepeating();
    }

    public void NotifyOnBaitThrown()
    {
        this.OnBaitThrown();
    }

	public void NotifyOnFishCaught(DmFish fish)
	{
		this.OnFishCaught(fish);
		if (fish.fishType == DmFishType.kGift)
			this.AdaptGiftFishCredit();

		this.ShowFishInfo(fish.transform.position, fish.fishType, 300);
	}

	void SpawnRepeating()
	{
		this.backgroundMoveDirection = -1;
		this.backgroundWaitTime = 0f;
		this.backgroundWaitTimeMax = 0f;
		// This first tween goes toward rightXBackground, matching state -1, which waits to reach
		// that X.
		this.background.DOLocalMoveX(this.rightXBackground, this.backgroundTweenTime);

        this.InvokeRepeating("SpawnFish", 0, 0.4f);
	}

    void SpawnFish()
    {
		// background move & wait
		if (this.backgroundMoveDirection == -1) {
			// The 0.01 tolerance lets the float position count as arrived.
			if (this.background.localPosition.x <= this.rightXBackground + 0.01f) {
				this.backgroundMoveDirection = -2;
				this.backgroundWaitTime = 0f;
				// Example: backgroundTweenWaitTime 5 gives a limit of 7 to 11, so the wait lasts
				// about 18 to 28 ticks of 0.4 s.
				this.backgroundWaitTimeMax = this.backgroundTweenWaitTime + 1.0f + Random.Range(1.0f, 5.0f);
			}
		}
		else if (this.backgroundMoveDirection == -2) {
			this.backgroundWaitTime += 0.4f;
			if (this.backgroundWaitTime > this.backgroundWaitTimeMax) {
				this.background.DOLocalMoveX(this.leftXBackground, this.backgroundTweenTime);
				this.backgroundMoveDirection = 1;
			}
		}
		else if (this.backgroundMoveDirection == 1) {
			if (this.background.localPosition.x >= this.leftXBackground - 0.01f) {
				this.backgroundMoveDirection = 2;
				this.backgroundWaitTime = 0f;
				this.backgroundWaitTimeMax = this.backgroundTweenWaitTime + 1.0f + Random.Range(1.0f, 5.0f);
			}
		}
		else if (this.backgroundMoveDirection == 2) {
			this.backgroundWaitTime += 0.4f;
			if (this.backgroundWaitTime > this.backgroundWaitTimeMax) {
				this.background.DOLocalMoveX(this.rightXBackground, this.backgroundTweenTime);
				this.backgroundMoveDirection = -1;
			}
		}

		// It flips before use, so the first spawn uses path set A, the next B, and so on.
		this.yPositionIsUp = !this.yPositionIsUp;

		GameObject pickFish = null;
		DmFishType fishType = this.GetFishTypeWithProbability();

		if (this.yPositionIsUp) {
			switch (fishType) {
				case DmFishType.kSpin:
				{
						// 生成 spin fish
						int category = Random.Range(0, 3);	//  0 ~ 2 pool index
						// Example: category 2 tries pools 2, 0, then 1, stopping at the first one
						// with a free fish.
						for (int tries = 0; tries < 3 && pickFish == null; tries++) {
							pickFish = this.FindUserableObject(this.pathAPool[(category + tries) % 3].fishInstances);
						}
					}
					break;
				case DmFishType.kGift:
					{
						pickFish = this.FindUserableObject(this.pathAPool[3].fishInstances);
					}
					break;
				case DmFishType.kLost:
					{
						// The integer Range returns 0 or 1, giving pool 4 or 5.
						int category = Random.Range(0, 2) + 4;	// 4 ~ 5 pool index
						pickFish = this.FindUserableObject(this.pathAPool[category].fishInstances);
					}
					break;
			}
		}
		else {
			switch (fishType) {
				case DmFishType.kSpin:
				{
						// 生成 spin fish
						int category = Random.Range(0, 3);	//  0 ~ 2 pool index
						for (int tries = 0; tries < 3 && pickFish == null; tries++) {
							pickFish = this.FindUserableObject(this.pathBPool[(category + tries) % 3].fishInstances);
						}
					}
					break;
				case DmFishType.kGift:
					{
						pickFish = this.FindUserableObject(this.pathBPool[3].fishInstances);
					}
					break;
				case DmFishType.kLost:
					{
						int category = Random.Range(0, 2) + 4;	// 4 ~ 5 pool index
						pickFish = this.FindUserableObject(this.pathBPool[category].fishInstances);
					}
					break;
			}
		}

		// If every instance is active, this tick spawns nothing.
		if (pickFish == null) {
			return;
		}

		pickFish.SetActive(true);
		DOTweenPath path = pickFish.GetComponent<DOTweenPath>();
		// Rewind restarts a reused fish from the start of its path.
		path.DORewind();
		path.DOPlay();
    }

    DmFishType GetFishTypeWithProbability()
    {
		// roll is 1 to 100: 21 to 100 gives a spin fish (80%), 1 to 9 a lost fish (9%), and 10 to
		// 20 a gift fish (11%).
		int roll = Random.Range(1, 101);
		if (roll >= 21)
			return DmFishType.kSpin;
		else if (roll <= 9)
			return DmFishType.kLost;
		return DmFishType.kGift;
    }

	GameObject FindUserableObject(List<GameObject> instances)
	{
		foreach (GameObject instance in instances) {
			// An object under an inactive parent is also inactive in the hierarchy, so it counts
			// as free too.
			if (instance.activeInHierarchy == false) {
				return instance;
			}
		}
		return null;
	}


	private void AdaptGiftFishCredit()
	{
		// Example: bet 10 and pay 5 add 50 to giftMoney and send 50. A zero product changes
		// nothing and sends no message.
		int increaseMoney = this.gameModule.GameStatus.machineBet * gameModule.GetGiftFishInfo().pay;
		if (increaseMoney == 0) return;

		this.gameModule.GameStatus.giftMoney += increaseMoney;
		WebProc.Instance.GetComponent<www_ModuleGiftMoneyChange>().SendMsg(WebProc.E_URL_TYPE.MODULE_GIFT_MONEY_CHANGE,
					WebProc.Instance.CHANNEL_SELECT_ID,
					UserInfo.Instance.m_UserID,
					UnitMoneyRootMgr.E_CHANGE_MONEY_DIRECTION.GIVE_MONEY,
					this.gameModule.GetModuleIndex(),
					this.gameModule.machineIndex,
					increaseMoney
		);

		this.gameModule.ui.UpdateCredits();
	}

	/// <summary>
	/// Loops forever. One random wait is used after both moves in a cycle, and each wait counts
	/// from when its tween starts, not when it ends.
	/// </summary>
	IEnumerator MoveBackground()
	{
		while (true)
		{
			this.background.DOLocalMoveX(rightXBackground, backgroundTweenTime);

			var tweenTime = backgroundTweenWaitTime + 1.0f + Random.Range(1.0f, 5.0f);
			Debug.Log("MoveBackground 1  time0 " + tweenTime + " leftX " + leftXBackground + " rightX " + rightXBackground + " TweenTime " + backgroundTweenTime);
			yield return new WaitForSeconds(tweenTime);

			this.background.DOLocalMoveX(leftXBackground, backgroundTweenTime);
			Debug.Log("MoveBackground 2  time0 " + tweenTime + " leftX " + leftXBackground + " rightX " + rightXBackground + " TweenTime " + backgroundTweenTime);

			yield return new WaitForSeconds(tweenTime);
		}
	}
}

/// <summary>
/// Serializable so Unity can show and save each pool's list inside the parent component.
/// </summary>
[Serializable]
public class FishPool
{
	public List<GameObject> fishInstances = null;
}
