/*
 * Scrolls a pay table through eleven fixed local Y positions. It waits five seconds, then makes a
 * one-second DOTween move, and repeats endlessly.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class DmPaytableRoller : MonoBehaviour {
	public Transform payTable;
	IEnumerator coroutine;
	int index;
	float[] ypos = new float[11] {145, 116, 88, 61, 30, 1, -28, -57, -88, -114, -145};

	void OnEnable() {
		if (coroutine == null) {
			coroutine = RunRollingPaytable();
		}
		// The same iterator is reused on every enable. Stopping it before starting keeps it from
		// being driven twice.
		StopCoroutine(coroutine);
		StartCoroutine(coroutine);
	}

	IEnumerator RunRollingPaytable() {
		yield return new WaitForSeconds(5f);
		while (true) {
			payTable.DOLocalMoveY(ypos[index], 1f);
			// The index wraps from 10 back to 0, so the table cycles.
			if(++index >= ypos.Length) {
				index = 0;
			}
			yield return new WaitForSeconds(5f);
		}
	}
}
