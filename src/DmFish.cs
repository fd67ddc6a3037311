/*
 * Handles a fish that grabs the first bait it touches. Flap pauses the fish's path tween and
 * reparents the fish under the bait. A normal fish first swims into the bait and then calls PullUp
 * after a delay, while a lost fish calls PullUp at once. PullUp sets the fish's pose on the bait,
 * raises the bait to local y 5 and notifies the module's fishing game and the bait. When that
 * tween ends, Restore calls Destruct on the bait, returns the fish to its old parent and hides it.
 * A non-null eatenBait marks a fish that is busy.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class DmFish : MonoBehaviour
{
	private const string BAIT = "Bait";

	private const string IDLE = "idle";
	private const string CAUGHT = "caught";
	private readonly Vector3 FlapedFishOffset = new Vector3(-0.149f, -0.32f, 0f);
	private readonly Vector3 FlapedTrashOffset = new Vector3(-0.149f, -0.22f, 0f);

	public DmFishType fishType = DmFishType.kNormal;

	public Animation anim = null;
	public int fishIndex = 0;

	private Transform container = null;
	private int moduleIndex;

	private Transform eatenBait = null;
	private GameObject spinText = null;

	void Start()
	{
		// Cached so PullUp can find this fish's game module through DmGameMgr.
		this.moduleIndex = DmGameModule.FindModuleIndex(this.transform);

		if (this.anim == null)
		{
			this.anim = this.GetComponent<Animation>();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (GD.Instance.m_LogDmFish)
			Debug.Log("DmFish.OnTriggerEnter other: " + other.gameObject.name);

		// The eatenBait check makes a fish that already holds a bait ignore any others.
		if (other.gameObject.name.Contains(BAIT) && this.eatenBait == null)
		{
			if (GD.Instance.m_LogDmFish)
				Debug.Log("DmFish.OnTriggerEnter (valid) other: " + other.gameObject.name);

			Flap(other.transform);
		}
	}

	public void OnPathStepComplete()
	{
		this.gameObject.SetActive(false);
	}

	public bool IsEating()
	{
		return this.eatenBait != null;
	}

	void Flap(Transform bait)
	{
		if (GD.Instance.m_LogDmFish)
			Debug.Log("Flap");

		// make rigidbody of bait to move with fish
		bait.GetComponent<Rigidbody>().useGravity = false;
		bait.GetComponent<Rigidbody>().velocity = Vector3.zero;
		bait.GetComponent<Collider>().enabled = false;

		var path = GetComponent<DOTweenPath>();
		path.DOPause();
		path.enabled = false;

		this.eatenBait = bait;
		this.container = this.transform.parent;
		// As a child of the bait, the fish follows the bait's later tweens.
		this.transform.parent = bait;

		if (this.fishType == DmFishType.kLost)
		{
			this.transform.Translate(0.2f, 0.2f, 0);
			PullUp();
		}
		else
		{
			// move to bait
			var distance = Vector3.Distance(bait.position, this.transform.position);
			var fishLength = 0.3f;

			// Example: bait 1.0 away gives 0.7, so the fish moves 0.7 toward it over 0.2 s and
			// stops about one fish length short.
			distance = distance - fishLength;
			var direction = bait.position - this.transform.position;
			direction.Normalize();
			direction = direction * distance;
			this.transform.DOLocalMove(direction, 0.2f).SetRelative();

			anim[CAUGHT].speed = 3.0f;
			anim.Play(CAUGHT);

			// offset
			Vector3 localPos = this.eatenBait.localPosition;
			localPos.x -= 0.05f;
			localPos.y -= 0.1f;
			this.eatenBait.DOLocalMove(localPos, 0.3f);

			// pull up
			this.Invoke("PullUp", 0.32f);
		}
	}

	void PullUp()
	{
		// attach to eaten bait
		this.transform.localPosition = (this.fishType == DmFishType.kLost) ? this.FlapedTrashOffset : this.FlapedFishOffset;
		this.transform.localRotation = Quaternion.Euler(-70, 90, 0);

		// pull up
		Vector3 pos = this.eatenBait.localPosition;
		pos.y = 5.0f;
		this.eatenBait.DOLocalMove(pos, 1.6f).OnComplete(this.Restore);

		DmGameMgr.ins_.GetGameModule(this.moduleIndex).fishingGame.NotifyOnFishCaught(this);
		this.eatenBait.GetComponent<DmBait>().OnFishCaught();
	}

	void Restore()
	{
		// detach this fish from eaten bait
		this.transform.parent.GetComponent<DmBait>().Destruct();
		this.transform.parent = this.container;
		this.eatenBait = null;

		this.anim[IDLE].speed = 1.0f;
		this.gameObject.SetActive(false);
	}
}
