/*
 * Animates a water drop that breaks when an object whose name contains "Bait" hits it, then
 * reforms. The collision switches to the destruction state, which disables the collider and starts
 * a timed respawn coroutine that restores the sprite, the idle animation and finally the collider.
 */
using UnityEngine;
using System.Collections;

public class DmWaterdrop : MonoBehaviour {

	const int STATE_IDLE 			= 0;
	const int STATE_DESTRUCTION		= 1;
	const int STATE_CONSTRUCTION	= 2;
	
	const string AP_Waterdrop_State	= "waterdrop_state";

	Animator animator;

	void Start () 
	{
		InitWaterdropAnimations();
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		if(collision.collider.gameObject.name.Contains("Bait"))
			SetState(STATE_DESTRUCTION);
	}

	void InitWaterdropAnimations()
	{
		animator = GetComponent<Animator>();
		// Random start point within the idle clip so neighbouring drops don't pulse in sync.
		float normalizedTime = UnityEngine.Random.Range(0.01f, 0.8f);
		animator.Play("waterdrop_idle", 0, normalizedTime);
	}

	void SetState(int state)
	{
		switch (state) 
		{
		case STATE_IDLE:
			break;
		case STATE_DESTRUCTION:
			// Collider goes off first so further bait hits during the 1.1 s respawn cannot restart
			// it.
			GetComponent<Collider>().enabled = false;
			animator.SetInteger(AP_Waterdrop_State, STATE_DESTRUCTION);
			StartCoroutine(Respawn());
			break;
		case STATE_CONSTRUCTION:
			gameObject.SetActive(true);
			GetComponent<Collider>().enabled = true;
			break;
		default:
			break;
		}
	}

	IEnumerator Respawn ()
	{
		yield return new WaitForSeconds(0.5f);
		GetComponent<SpriteRenderer>().enabled = false;
		yield return new WaitForSeconds(0.4f);
		GetComponent<SpriteRenderer>().enabled = true;
		animator.SetInteger(AP_Waterdrop_State, STATE_IDLE);
		yield return new WaitForSeconds(0.2f);
		GetComponent<Collider>().enabled = true;
	}
}
