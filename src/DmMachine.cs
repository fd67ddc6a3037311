/*
 * Tracks one machine's icon index and running state. The index is the number after the last space
 * in the GameObject name, so "Machine 3" gives 3. The running flag is mirrored to the Animator's
 * Run bool.
 */
using UnityEngine;

public class DmMachine : MonoBehaviour {
	const string AP_RUN = "Run";
	public int iconIndex;
	[SerializeField] int machineNumber;
	public bool isRunning;
	public Transform activeForm;

	void Start() {
		string iconNo = name.Substring(name.LastIndexOf(' ')+1);

		iconIndex = int.Parse(iconNo);

		// The optional Active child always starts hidden.
		activeForm = transform.FindChild("Active");
		if(activeForm) { 
			activeForm.gameObject.SetActive(false);
		}
	}

	public void SetMachineNumber(int machineNumber) {
	}

	public  void SetRunning(bool running) {
		isRunning = running;

		GetComponent<Animator>().SetBool(AP_RUN,running);
	}

	/// <summary>
	/// Re-reads the index from the name and stops the run animation.
	/// </summary>
	public void Reset() {
		string iconNo = name.Substring(name.LastIndexOf(' ')+1);
		
		iconIndex = int.Parse(iconNo);

		SetRunning(false);
	}
}
