/*
 * Runs the in-game screen around the three game modules. Entering a machine records its index for
 * the current module, shows that module's UI at the origin and moves the other two away, refreshes
 * the module buttons, and starts the background music and jackpot display; returning to the lobby
 * hides the paytable and stops the music. Escape, the close button and the Menu/M keys share one
 * flag that blocks repeat presses for one second. Quitting asks for confirmation through a popup
 * when the current module's spin count is above zero, and otherwise quits and returns to the lobby
 * at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class DmActivityInGame : JActivity 
{
	public List<Sprite> symbolSprites;
	public List<Sprite> eventWinsSprites;
	public List<GameObject> machineButtons;
	public List<GameObject> machineIcons;
	public List<UILabel> machineButtonLabels0;
	public List<UILabel> machineButtonLabels1;
	public List<AudioSource> audioBg;
	public AudioSource audioBubbleBg;
	public GameObject paytable;

	public DmPopupQuitMachine quitMachinePopup;
	public DmJackpotDisplay jackpotDisplay;
	public Transform devUI;

	[SerializeField]
	private int[] machineIndices = new int[] { -1,-1,-1 } ;

	/// <summary>
	/// Set after a back or menu press and cleared by UnfreezeBackbutton one second later.
	/// </summary>
	private bool freezeBackbutton = false;

	void Awake()
	{
	} 


	void OnEnable () 
	{
	}

	void OnDisable()
	{
		// Cancels the pending reschedule so the music loop stops when the screen is disabled.
		CancelInvoke("RunBackgroundAudio");
	}
	
	void Update () 
	{
		// GetKey stays true on every frame the key is held, so without the freeze flag one press
		// would trigger many quits or pops.
		if (!freezeBackbutton && Input.GetKey (KeyCode.Escape)) 
		{
			// While the dev test menu is open, Escape closes that menu instead of the machine.
			if(!DmRefs.ins_.devTestActivity.gameObject.activeInHierarchy)
			{
				if(DmGameMgr.ins_.GetCurrentGameModule().spinIndicator.spinCount > 0)
				{
					quitMachinePopup.ShowPopup(DmGameMgr.ins_.GetCurrentGameModule().machineIndex);
				}
				else
				{
					DmGameMgr.ins_.QuitMachine();
					DmGameMgr.ins_.ReturnToLobby();
				}
			}
			else
			{
				JActivityMgr.ins_.PopActivity();
			}

			freezeBackbutton = true;
			Invoke("UnfreezeBackbutton", 1f);
		}


		if(!freezeBackbutton)
		{
			// Only reached while not frozen, and opens the dev test menu.
			if(Input.GetKey (KeyCode.Menu) || Input.GetKey (KeyCode.M))
			{
				JActivityMgr.ins_.PushActivity(DmRefs.ins_.devTestActivity, JActivityDirection.kCenter);
				
				freezeBackbutton = true;
				Invoke("UnfreezeBackbutton", 1f);
			}
		}
	}

	void UnfreezeBackbutton()
	{
		freezeBackbutton = false;
	}

	public void EnterMachine (int machineIndex, int bet)
	{
		DmGameModuleUI gameModuleUI = DmGameMgr.ins_.GetCurrentGameModuleUI ();

		int currentGMIndex = DmGameMgr.ins_.GetCurrentModuleIndex();

		// Stores the machine so the button for this module slot can re-enter it later through
		// OnClick_Machine0 to 2.
		machineIndices[currentGMIndex] = machineIndex;

		gameModuleUI.gameObject.SetActive (true);
		gameModuleUI.transform.localPosition = Vector3.zero;

		// off other modules
		float pos = 1;
		DmGameModuleUI[] moduleUIs = DmGameMgr.ins_.gameModuleUIs;
		// Moves each other module along x in steps of 4000: with current index 1, module 0 goes to
		// 4000 and module 2 to 8000.
		for (int i = 0; i < 3; i++) 
		{
			if (i != currentGMIndex)
			{
				moduleUIs[i].transform.localPosition = new Vector3(pos*4000, 0,0);

				pos += 1;
			}
		}

		UpdateMachineButtons (machineIndex, currentGMIndex);

		paytable.SetActive (true);
		RunBackgroundAudio ();
		MyAudio.SetMachineAudioSourceVolume (true);

		UpdateJackpotMoney ();
	}

	public void ReturnToLobby ()
	{
		paytable.SetActive (false);
		StopBackgroundAudio ();
		MyAudio.SetMachineAudioSourceVolume (false);
	}

	void UpdateMachineButtons(int currentMachineIndex, int currentModuleIndex)
	{
		for(int i=0; i<3; i++)
		{
			DmGameModule gameModule = DmGameMgr.ins_.GetGameModule(i);

			// A module's button is shown only if it exists and holds a machine, meaning its
			// machineIndex is 0 or more.
			bool enableButton = (gameModule != null) && (gameModule.machineIndex >= 0);

			machineButtons[i].SetActive(enableButton);
		}

		foreach (GameObject item in machineIcons) 
		{
			item.SetActive(false);
		}

		machineIcons [currentModuleIndex].SetActive (true);

		machineButtonLabels0[currentModuleIndex].gameObject.SetActive(false);
		machineButtonLabels1[currentModuleIndex].gameObject.SetActive(true);

		// Shows the machine number counted from one and padded to four digits: machine index 6
		// shows 0007.
		machineButtonLabels1 [currentModuleIndex].text = string.Format("{0:0000}", currentMachineIndex+1);
	}

	/// <summary>
	/// Does the same as the Escape branch of Update, including the one-second freeze.
	/// </summary>
	public void OnClick_Close()
	{
		if(!DmRefs.ins_.devTestActivity.gameObject.activeInHierarchy)
		{	
			if(DmGameMgr.ins_.GetCurrentGameModule().spinIndicator.spinCount > 0)
			{
				quitMachinePopup.ShowPopup(DmGameMgr.ins_.GetCurrentGameModule().machineIndex);
			}
			else
			{
				DmGameMgr.ins_.QuitMachine();
				DmGameMgr.ins_.ReturnToLobby();
			}
		}
		else
		{
			JActivityMgr.ins_.PopActivity();
		}

		freezeBackbutton = true;
		Invoke("UnfreezeBackbutton", 1f);
	}
	
	public void OnClick_ToLobby()
	{
		GD.DLog("OnClick_ToLobby");

		DmGameMgr.ins_.ReturnToLobby();
	}
	
	public void OnClick_Machine0()
	{
		GD.DLog("OnClick_Machine0");

		DmGameMgr.ins_.EnterMachine(machineIndices[0], 0);
	}
	
	public void OnClick_Machine1()
	{
		GD.DLog("OnClick_Machine1");
		DmGameMgr.ins_.EnterMachine(machineIndices[1], 0);
	}
	
	public void OnClick_Machine2()
	{
		GD.DLog("OnClick_Machine2");
		DmGameMgr.ins_.EnterMachine(machineIndices[2], 0);
	}

	public void OnClick_ThrowBait()
	{
	}

	public void OnClick_IncreaseSpinCount ()
	{
	}

	public void OnClick_TestFishCaught ()
	{
		DmGameMgr.ins_.GetCurrentGameModule().slot.Spin();
    }

	public void OnClick_SpinSlot()
	{
		bool useSpinGenerator = false;

		JSlot jSlot = DmGameMgr.ins_.GetCurrentGameModule().slot;

		if(useSpinGenerator)
		{
			jSlot.Spin();
		}
		else
		{
			// Three rows of four fixed symbols; the logged element [1,3] is 6.
			int[,] symbols = new int[,] {	{ 1, 3, 1, 3}, { 0, 0, 6, 6 }, { 0, 0, 0, 0 } };
		
			GD.DLog("[1,3] " + symbols[1,3]);

			jSlot.SpinWithResult(symbols, false);
		}
	}

	public void OnClick_DevTest()
	{
		JActivityMgr.ins_.PushActivity(DmRefs.ins_.devTestActivity, JActivityDirection.kCenter);
	}
	
	public void OnClick_DevUI()
	{
		if (devUI.gameObject.activeSelf) 
		{
			devUI.gameObject.SetActive(false);
		}
		else
		{
			devUI.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Exits without playing or rescheduling when sound is off, which ends the loop.
	/// </summary>
	void RunBackgroundAudio()
	{
		if (DmAppMgr.ins_.userInfo.SoundEnabled != 1) { return; }

		// The integer Random.Range excludes its upper bound, so one of the first three sources is
		// picked.
		int idx = Random.Range (0, 3);
		audioBg [idx].Play ();

		// Schedules the next track for ten seconds after this clip ends.
		Invoke ("RunBackgroundAudio", audioBg [idx].clip.length + 10f);
	}

	void StopBackgroundAudio()
	{ 
		CancelInvoke ("RunBackgroundAudio");

		foreach(AudioSource item in audioBg)
		{
			item.Stop();
		}
	}

	public void UpdateJackpotMoney()
	{
		jackpotDisplay.SetNumber (DmAppMgr.ins_.jackpotMoney);
	}
}
