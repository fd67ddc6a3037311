/*
 * Lobby screen that shows the slot machines, the player's money and jackpot, and the stats of the
 * picked machine. At start, machine items from every page are moved under machineAll, renamed with
 * global numbers, and their positions are recorded as slots. UpdateMachinePage copies each
 * machine's running state from DmAppMgr.ins_.machineStats. After each enable it also reorders the
 * items once through MachinePositionSort2. Picking a machine is a two-tap flow: the first tap
 * shows its stats, and a second tap on the same machine enters it or opens the bet popup. Every
 * m_MachineRefreshTimeMax seconds a machine-connection request is sent again.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;

public class DmActivityLobby : JActivity 
{
	/// <summary>
	/// Slot positions indexed by global machine number, written by MachineNameInit. The sort
	/// methods move machines into these slots in order.
	/// </summary>
	[SerializeField]
	private Vector3[] machineOriginPositions;

	/// <summary>
	/// Numbering stride: the item at child j of page p gets global number p * 30 + j.
	/// </summary>
	private const int MachinesPerPage = 30;

	public DmAvatarPreview preview;
	public UIScrollView scrollView;
	public UILabel gameMoneyText;
	public UILabel giftMoneyText;
	public UILabel userNameLabel;

	/// <summary>
	/// One sprite per digit of the four-digit machine number. machineNumberSources is indexed by
	/// digit value, so it needs ten entries.
	/// </summary>
	public UI2DSprite[] machineNumberSprites;
	public Sprite[] machineNumberSources;

	public float scrollFactor = 5f;

	/// <summary>
	/// Zero-based page index, clamped by OnClick_Left/Right. It sets the scroll offset, and it sets
	/// the number offset only when m_MachineAllFlag is false.
	/// </summary>
	private int currentPage;

    public DmJackpotDisplay jackpotDisplay;

	public List<GameObject> machinePages;

	public GameObject machineAll;

	public List<UILabel> today;
	public List<UILabel> yesterday;
	public List<UILabel> myMachineLabels;

	public GameObject tempItem29;

	/// <summary>
	/// Index of the machine tapped last, or -1 for none. A second tap on this index acts on the
	/// machine in SetCurrentMachine.
	/// </summary>
	private int selected = -1;

	/// <summary>
	/// Machine index held by each of the three game modules, or -1 when that module isn't playing.
	/// UpdatePlayingModules fills it.
	/// </summary>
	private int[] myMachineIndices = new int[] { -1, -1, -1 };

	/// <summary>
	/// Seconds since the last machine request. Update and UpdateMachinePage both reset it.
	/// </summary>
	private float m_MachineRefreshTime = 0;
	public float m_MachineRefreshTimeMax = 7;
	[ReadOnly]
	public int m_MachineSortCount = 0;
	public bool m_MachineAllFlag = true;

	/// <summary>
	/// Scratch lists that each sort method clears and rebuilds.
	/// </summary>
	private List<Transform> machineRunningList = new List<Transform>();
	private List<Transform> machineNoRunningList = new List<Transform>();

	/// <summary>
	/// Walks each page's children named "MachineItem 0", "MachineItem 1" and so on until a name is
	/// missing, so numbering stops at the first gap. For example, page 1 child 3 becomes
	/// "MachineItem 33". Each item is reparented under machineAll and shifted, and its new local
	/// position is stored as slot 33.
	/// </summary>
	private void MachineNameInit()
	{
		// Sized pages × 30 because machineNumber indexes it directly, so no page may hold more
		// than 30 items.
		machineOriginPositions = new Vector3[machinePages.Count * MachinesPerPage];
		int machineNumber;
		for (int i = 0; i < machinePages.Count; i++)
		{
			GameObject machinePage = machinePages[i];
			int j = 0;
			GameObject machineItem = null;
			while ((machineItem = JTools.FindChildByName(machinePage, "MachineItem " + j)) != null)
			{
				machineNumber = i * MachinesPerPage + j;
				machineItem.name = "MachineItem " + machineNumber;

				// Reparenting takes the item out of the page, so the next search on this page
				// can't find it again.
				machineItem.transform.parent = null;
				machineItem.transform.parent = machineAll.transform;
				machineItem.transform.localPosition += new Vector3(-500, 0, 0);
				// Stored after the -500 x shift, so every slot already includes that offset.
				machineOriginPositions[machineNumber] = machineItem.transform.localPosition;
				j += 1;
			}
		}
	}

	/// <summary>
	/// Lays out a drawn count of idle machines first, then every running machine, then the
	/// remaining idle ones. Example: 20 idle, 5 running and a draw of 10 fill slots 0–9 with idle
	/// machines, 10–14 with running ones and 15–24 with the other idle ones.
	/// </summary>
	public void MachinePositionSort()
	{
		machineRunningList.Clear();
		machineNoRunningList.Clear();
		for (int i = 0; i < machineAll.transform.childCount; i++)
		{
			Transform machineItem = machineAll.transform.GetChild(i);
			if (machineItem.GetComponent<DmMachine>().isRunning)
			{
				machineRunningList.Add(machineItem);
			}
			else
			{
				machineNoRunningList.Add(machineItem);
			}
		}

		int randomCount = MyRandom.Range(7, 16);
		// The draw is capped at the number of idle machines, so the first loop can't step past the
		// idle list.
		if (randomCount > machineNoRunningList.Count)
		{
			randomCount = machineNoRunningList.Count;
		}
		int idleIndex = 0;
		int slotIndex = 0;
		for (int i = 0; i < randomCount; i++)
		{
			machineNoRunningList[idleIndex].localPosition = machineOriginPositions[slotIndex];
			idleIndex += 1;
			slotIndex += 1;
		}
		for (int i = 0; i < machineRunningList.Count; i++)
		{
			machineRunningList[i].localPosition = machineOriginPositions[slotIndex];
			slotIndex += 1;
		}
		for (int i = 0; i < machineNoRunningList.Count - randomCount; i++)
		{
			machineNoRunningList[idleIndex].localPosition = machineOriginPositions[slotIndex];
			idleIndex += 1;
			slotIndex += 1;
		}
	}
	/// <summary>
	/// Resets every machine to its plain look and takes the first drawn-count idle machines in
	/// child order. Those are placed first, and all other machines follow in child order. The
	/// player's own machines are then switched to their active form.
	/// </summary>
	public void MachinePositionSort2()
	{
		machineRunningList.Clear();
		machineNoRunningList.Clear();

		Transform machineItem;
		Transform activeForm = null;
		for (int i = 0; i < machineAll.transform.childCount; i++)
		{
			machineItem = machineAll.transform.GetChild(i);
			machineItem.GetComponent<UI2DSprite> ().enabled = true;
			activeForm = machineItem.GetComponent<DmMachine> ().activeForm;
			if (activeForm) {
				activeForm.gameObject.SetActive (false);
			}
			// For now every machine goes in this list. The idle ones picked below are removed,
			// leaving the running machines plus the idle ones that were not picked.
			machineRunningList.Add(machineItem);
		}

		int randomCount = MyRandom.Range (7, 16);
		int pickedCount = 0;
		for (int i = 0; i < machineAll.transform.childCount; i++)
		{
			machineItem = machineAll.transform.GetChild(i);
			if (!machineItem.GetComponent<DmMachine>().isRunning)
			{
				machineNoRunningList.Add(machineItem);
				pickedCount++;
				if (pickedCount == randomCount) {
					break;
				}
			}
		}
		// Fewer idle machines than drawn leaves pickedCount below randomCount.
		randomCount = pickedCount;
		// Breaking right after Remove matters: going on enumerating a List after removing from it
		// throws InvalidOperationException.
		foreach (Transform t in machineNoRunningList) {
			foreach (Transform tt in machineRunningList) {
				if (t == tt) {
					machineRunningList.Remove (tt);
					break;
				}
			}
		}

		int slotIndex = 0;
		for (int i = 0; i < machineNoRunningList.Count; i++)
		{
			machineNoRunningList[i].localPosition = machineOriginPositions[slotIndex];
			slotIndex += 1;
		}
		for (int i = 0; i < machineRunningList.Count; i++)
		{
			machineRunningList[i].localPosition = machineOriginPositions[slotIndex];
			slotIndex += 1;
		}

		int machineIndex = 0;
		// The child index is used as the machine index here. The player's machines hide their
		// plain sprite and show activeForm instead.
		for (int i = 0; i < myMachineIndices.Length; i++) {
			machineIndex = myMachineIndices [i];
			if (machineIndex >= 0) {
				machineItem = machineAll.transform.GetChild(machineIndex);
				machineItem.GetComponent<UI2DSprite> ().enabled = false;
				activeForm = machineItem.GetComponent<DmMachine> ().activeForm;
				if (activeForm) {
					activeForm.gameObject.SetActive (true);
				}			
			}
		}
	}

	void Awake()
	{
	}

	/// <summary>
	/// Each enable asks for machine data, marks a re-sort as pending, drops the old selection and
	/// redraws.
	/// </summary>
	void OnEnable()
	{
		WebProc.Instance.GetComponent<www_MachineAllConnect>().SendMsg(WebProc.E_URL_TYPE.MACHINE_ALL_CONNECT, WebProc.Instance.CHANNEL_SELECT_ID);
		m_MachineSortCount++;
		selected = -1;
		UpdateGUI ();
	}

	void OnDisable()
	{
	}

	IEnumerator Start () 
	{
		// Waiting one frame puts the calls below after the first frame.
		yield return null;

		DmGameMgr.ins_.DisableGameScene ();

		// The layout has to exist before UpdateGUI, because UpdateMachinePage sorts and looks
		// machines up by their new names.
		if (m_MachineAllFlag)
		{
			MachineNameInit();
		}
		UpdateGUI ();
		if (GD.Instance.m_OnlineGame)
		{
			// Online, machine 0's info is requested from the server. Offline, it is selected
			// straight away.
			WebProc.Instance.GetComponent<www_MachineInfo>().SendMsg(WebProc.E_URL_TYPE.MACHINE_INFO, WebProc.Instance.CHANNEL_SELECT_ID, 0);
		}
		else
		{
			SetCurrentMachine(0);
		}
	}
    public void UpdateGUI()
    {
		UpdateGameMoney();
		UpdateJackpotMoney();
		UpdateBonusMoney();
		// Runs before UpdateMachinePage so that MachinePositionSort2 sees the current
		// myMachineIndices.
		UpdatePlayingModules();
		UpdateMachinePage();
		UpdateUserInfo();
    }

	void Update()
	{
		//Escape Btn 
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			// Escape is ignored unless this activity is on top. Otherwise it sends a logout and
			// quits.
			if (!isCurrentActive)
			{
				return;
			}
			if (Application.platform == RuntimePlatform.Android)
			{
				WebProc.Instance.GetComponent<www_UserLogout>().SendMsg(WebProc.E_URL_TYPE.USER_LOGOUT, UserInfo.Instance.m_UserID);
				Application.Quit(); 
			}
			else
			{

				WebProc.Instance.GetComponent<www_UserLogout>().SendMsg(WebProc.E_URL_TYPE.USER_LOGOUT, UserInfo.Instance.m_UserID);
				Application.Quit(); 
			}
		}
		// With the default of 7, a new machine request goes out about every 7 seconds unless
		// UpdateMachinePage resets the timer first.
		m_MachineRefreshTime += Time.deltaTime;
		if (m_MachineRefreshTime > m_MachineRefreshTimeMax)
		{
			WebProc.Instance.GetComponent<www_MachineAllConnect>().SendMsg(WebProc.E_URL_TYPE.MACHINE_ALL_CONNECT, WebProc.Instance.CHANNEL_SELECT_ID);
			m_MachineRefreshTime = 0;
		}
	}
	
	public void UpdateUserInfo()
	{
		int type = DmAppMgr.ins_.userInfo.AvatarType;
		int costume = DmAppMgr.ins_.userInfo.CostumeType;
		preview.SetAvatarCostume (type, costume);
		if (DmAppMgr.ins_ != null && DmAppMgr.ins_.userInfo.UserName != null)
		{
			userNameLabel.text = DmAppMgr.ins_.userInfo.UserName;
		}
		
	}
	
	public void UpdateGameMoney()
	{
		gameMoneyText.text = JStringUtils.ConvertWithComma(DmAppMgr.ins_.userInfo.GameMoney);
		giftMoneyText.text = JStringUtils.ConvertWithComma(DmAppMgr.ins_.userInfo.GiftMoney);
	}
	
	public void UpdateJackpotMoney()
	{
		jackpotDisplay.SetNumber (DmAppMgr.ins_.jackpotMoney);
	}
    
	private void UpdateBonusMoney()
	{
	}

	private void UpdatePlayingModules()
	{
		DmGameModule[] gameModules = DmGameMgr.ins_.gameModules;
		
		// Fixed at three modules, so gameModules, myMachineLabels and myMachineIndices each need
		// at least three entries.
		for (int i = 0; i < 3; i++)
		{
			bool play = gameModules[i].IsPlaying();
			myMachineLabels[i].transform.parent.gameObject.SetActive(play);
			if (gameModules[i].IsPlaying())
			{
				// Shows the machine as a 1-based four-digit number: index 41 becomes "0042".
				myMachineLabels[i].text = String.Format("{0:0000}", gameModules[i].machineIndex + 1);
				myMachineIndices[i] = gameModules[i].machineIndex;
			}
			else
			{
				myMachineIndices[i] = -1;
			}
		}
	}
	
	public void OnClick_ExchangeGift()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		JActivityMgr.ins_.PushActivity (DmRefs.ins_.exchangePopup, JActivityDirection.kCenter);
	}
	
	public void OnClick_TopPlayers()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		JActivityMgr.ins_.PushActivity(DmRefs.ins_.topUsersPopup, JActivityDirection.kCenter);
	}

	public void OnClick_Left()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		// Decrements first, then clamps. On page 0 it returns without sending a request or
		// scrolling.
		currentPage -= 1;
		if (currentPage < 0)
		{
			currentPage = 0;
			return;
		}
		WebProc.Instance.GetComponent<www_MachineAllConnect>().SendMsg(WebProc.E_URL_TYPE.MACHINE_ALL_CONNECT, WebProc.Instance.CHANNEL_SELECT_ID);
		// Each page is 500 units wide, so page 2 scrolls the panel to x = -1000.
		SpringPanel.Begin(scrollView.gameObject, new Vector3((-500) * currentPage, 0, 0), 10f);
		UpdateMachinePage();
	}

	public void OnClick_Right()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		currentPage += 1;
		// Past the last page the index is clamped back, and nothing else happens.
		if (currentPage >= machinePages.Count )
		{
			currentPage = machinePages.Count - 1;
			return;
		}
		WebProc.Instance.GetComponent<www_MachineAllConnect>().SendMsg(WebProc.E_URL_TYPE.MACHINE_ALL_CONNECT, WebProc.Instance.CHANNEL_SELECT_ID);
		SpringPanel.Begin(scrollView.gameObject, new Vector3((-500) * currentPage, 0, 0), 10f);
		UpdateMachinePage();
	}

	public void OnClick_SelectMachine()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		GD.DLog(UIButton.current.gameObject.name + "\n");
		string itemName = UIButton.current.gameObject.name;
		// Takes the text after the last space of the button name. "MachineItem 33" gives 33, and
		// AllowParentheses parses "(33)" as -33, which the next lines turn positive.
		string number = itemName.Substring(itemName.LastIndexOf(' ') + 1);
		int machineNumber = Int32.Parse(number, NumberStyles.AllowParentheses);
		if (machineNumber < 0)
		{
			machineNumber *= -1;
		}
		int machineIndex;
		if (m_MachineAllFlag)
		{
			machineIndex = machineNumber;
		}
		else
		{
			// In page mode the name is local to the page: item 3 on page 1 becomes index 33.
			machineIndex = currentPage * MachinesPerPage + machineNumber;
		}
		
		if (GD.Instance.m_OnlineGame)
		{
			WebProc.Instance.GetComponent<www_MachineInfo>().SendMsg(WebProc.E_URL_TYPE.MACHINE_INFO, WebProc.Instance.CHANNEL_SELECT_ID, machineIndex);
		}
		else
		{
			SetCurrentMachine(machineIndex);
		}
	}
	
	public void OnClick_Store()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		GD.DLog("OnClick_Store \n");
		JActivityMgr.ins_.PushActivity (DmRefs.ins_.storeActivity, JActivityDirection.kCenter);
	}

	public void OnClick_Option()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		GD.DLog("OnClick_Option \n");
		JActivityMgr.ins_.PushActivity (DmRefs.ins_.settingsPopup, JActivityDirection.kCenter);
	}

	public void OnClick_MyMachine0()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		// The index is -1 when module 0 isn't playing. UpdatePlayingModules hides that slot's
		// parent in that case.
		DmGameMgr.ins_.EnterMachine(myMachineIndices[0], 0);
	}
	

	public void OnClick_MyMachine1()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		DmGameMgr.ins_.EnterMachine(myMachineIndices[1], 0);
	}


	public void OnClick_MyMachine2()
	{
		if (!isCurrentActive)
		{
			return;
		}
		if (!WebProc.Instance.m_Connected)
		{
			return;
		}
		DmGameMgr.ins_.EnterMachine(myMachineIndices[2], 0);
	}
	
	/// <summary>
	/// The digit display always updates. A first tap on a machine shows its stats and remembers it.
	/// A second tap enters the machine if this user is playing it. If fewer than three machines are
	/// active and nobody holds it, the tap opens the bet popup. Any other case does nothing.
	/// </summary>
	public void SetCurrentMachine(int machineIndex)
	{
		SelectCurrentMachine (machineIndex);
		if (machineIndex == selected)
		{
			if (DmGameMgr.ins_.GetGameModuleByMachine(machineIndex) != null 
			    && DmGameMgr.ins_.GetGameModuleByMachine(machineIndex).IsPlaying())
			{
				if (DmAppMgr.ins_.machineStats[machineIndex].UserID != UserInfo.Instance.m_UserID)
				{
					return;
				}
				DmGameMgr.ins_.EnterMachine(machineIndex, 0);
			}
			else if (DmGameMgr.ins_.GetActiveMachineCount() < 3)
			{
				if (DmAppMgr.ins_.machineStats[machineIndex].UserID != string.Empty)
				{
					return;
				}
				// Clearing the selection means the next tap on this machine after the popup shows
				// stats again.
				selected = -1;
				DmRefs.ins_.betPopup.selectedMachine = machineIndex;
				JActivityMgr.ins_.PushActivity(DmRefs.ins_.betPopup, JActivityDirection.kCenter);
			}
		}
		else
		{
			UpdateSelectedMachineInfo(machineIndex);
			selected = machineIndex;
		}
	}

	private void SelectCurrentMachine(int machineIndex)
	{
		// Index 41 gives "0042", and the digits 0, 0, 4, 2 pick sprites for the four slots.
		string indexNumber = string.Format("{0:0000}", machineIndex + 1);
		for (int i = 0; i < indexNumber.Length; i++)
		{
			int number = Int32.Parse(indexNumber[i].ToString());
			machineNumberSprites[i].sprite2D = machineNumberSources[number];
		}
	}

	private void UpdateSelectedMachineInfo(int machineIndex)
	{
		DmMachineStatus machineStatus = DmAppMgr.ins_.machineStats[machineIndex];
		// The return ratio is shown with one decimal and a percent sign: 87.46 becomes "87.5%".
		today[0].text = string.Format("{0:F1}%", machineStatus.todayReturnRatio);
		today[1].text = JStringUtils.ConvertWithComma(machineStatus.todaySpinCount);
		today[2].text = machineStatus.todayBet.ToString();
		today[3].text = JStringUtils.ConvertWithComma(machineStatus.todayWinPoint);
		today[4].text = (machineStatus.todayJackpotCount).ToString();
		
		yesterday[0].text = string.Format("{0:F1}%", machineStatus.yesterdayReturnRatio);
		yesterday[1].text = JStringUtils.ConvertWithComma(machineStatus.yesterdaySpinCount);
		yesterday[2].text = machineStatus.yesterdayBet.ToString();
		yesterday[3].text = JStringUtils.ConvertWithComma(machineStatus.yesterdayWinPoint);
		yesterday[4].text = (machineStatus.yesterdayJackpotCount).ToString();
	}

	/// <summary>
	/// Takes a 1-based machine number. A machine with no object is skipped; the lookup logs it.
	/// </summary>
	private void SetMachineActive(int machineNumber, bool active)
	{
		GameObject machineObject = FindMachineObject(machineNumber);
		if (machineObject == null)
		{
			return;
		}
		machineObject.GetComponent<DmMachine>().SetRunning(active);
	}

	/// <summary>
	/// Maps a 1-based number to an item name. In all-machines mode 42 becomes "MachineItem 41"
	/// under machineAll. In page mode 42 becomes page 1, item 11, searched on machinePages[1].
	/// </summary>
	private GameObject FindMachineObject(int machineNumber)
	{
		int pageIndex = (machineNumber - 1) / MachinesPerPage;
		int indexNumber;
		if (m_MachineAllFlag)
		{
			indexNumber = machineNumber - 1;
		}
		else
		{
			indexNumber = machineNumber - pageIndex * MachinesPerPage - 1;
		}

		GameObject machineObject;
		if (m_MachineAllFlag)
		{
			machineObject = JTools.FindChildByName(machineAll, "MachineItem " + indexNumber);
		}
		else
		{
			machineObject = JTools.FindChildByName(machinePages[pageIndex], "MachineItem " + indexNumber);
		}
		if (machineObject == null)
		{
			GD.DLog(String.Format("<color=orange>machineNumber({0}) couldn't be found! </color>\n", machineNumber));
		}
		return machineObject;
	}

	private void UpdateMachinePage()
	{
		m_MachineRefreshTime = 0;
		// Returns early until machine stats have arrived, before the timer reset above has any
		// other effect.
		if (DmAppMgr.ins_.machineStats == null)
		{
			return;
		}
		// Reads the flag and the sort count through DmRefs.ins_.lobbyActivity rather than this
		// instance.
		if (DmRefs.ins_.lobbyActivity.m_MachineAllFlag)
		{
			if (DmRefs.ins_.lobbyActivity.m_MachineSortCount > 0)
			{
				DmRefs.ins_.lobbyActivity.MachinePositionSort2();
				DmRefs.ins_.lobbyActivity.m_MachineSortCount = 0;
			}
		}
		
		if (m_MachineAllFlag)
		{
			for (int i = 0; i < machineAll.transform.childCount; i++)
			{
				int machineNumber = (i + 1);
				try
				{
					// Machine number n reads stats entry n - 1. If the stats array is shorter than
					// the machine count, the exception is logged and the loop goes on with the
					// next machine.
					SetMachineActive(machineNumber,DmAppMgr.ins_.machineStats[machineNumber - 1].isRunning);
				}
				catch (IndexOutOfRangeException e)
				{
					GD.DLogE("error UpdateMachinePage " + e);
				}
				
			}
		}
		else
		{
			int baseNumber = currentPage * MachinesPerPage + 1;
			// Page mode touches only the 30 machines of the current page.
			for (int i = 0; i < MachinesPerPage; i++)
			{
				int machineNumber = baseNumber + i;
				try
				{
					SetMachineActive(machineNumber,DmAppMgr.ins_.machineStats[machineNumber - 1].isRunning);
				}
				catch (IndexOutOfRangeException e)
				{
					GD.DLogE("error UpdateMachinePage " + e);
				}
				
			}
		}
	}
}
