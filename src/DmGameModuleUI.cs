/*
 * Binds a fishing-slot game module to its HUD. It shows play, gift and game money, charges the bet
 * each time bait is thrown, reacts to caught fish, and gates manual and automatic throwing.
 * OnEnable subscribes to slot and fishing events and OnDisable removes the same handlers.
 * Inserting chips adds credit through the module, then animates the play-money label upward by 100
 * per frame before snapping to the module's value. Half a second after each spin begins, the event
 * tables are refilled with random values.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(DmWinScoreDisplay))]
public class DmGameModuleUI : MonoBehaviour 
{
	public DmGameModule 			gameModule;
	public UILabel					playMoneyText;
	public UILabel					giftMoneyText;
	public UILabel					gameMoneyText;
	
	JSlot							slot;
	int								currentAmount;
	long							currentPlayMoneyPoint;
	bool							bigWinNow;
	public int						bigWinAmount;

	public UI2DSprite				spinButton;
	public UI2DSprite				autoButton;
	public List<Sprite>				spinSprites;
	public List<Sprite>				autoSprites;

	public List<GameObject>			spinButtons;
	public List<GameObject>			autoButtons;
	public List<GameObject>			giftButtons;
	public AudioSource				seCountOff;


	public List<UI2DSprite> 		eventTable1;
	public List<UI2DSprite> 		eventTable2;
	public List<UI2DSprite> 		eventTable3;
	public List<UI2DSprite> 		eventWinTable;
	[ReadOnly]
	public int[ , ] 				randomEventSymbols = new int[3,4];
	[ReadOnly]
	public int[] 					randomEventWins = new int[3];


	public GameObject				giftFishInfo;

	float							spinTimer;
	bool							countingOffInsertChips;
	int								currentInsertChipsAmount;
	void OnEnable()
	{
		gameModule.slot.OnSpinBegin += OnSpinBegin;
		gameModule.slot.OnPlayingWinsBegin += OnPlayingWinsBegin;
		gameModule.fishingGame.OnBaitThrown += OnBaitThrown;
		gameModule.fishingGame.OnFishCaught += OnFishCaught;
	}

	void OnDisable()
	{
		gameModule.slot.OnSpinBegin -= OnSpinBegin;
		gameModule.slot.OnPlayingWinsBegin -= OnPlayingWinsBegin;
		gameModule.fishingGame.OnBaitThrown -= OnBaitThrown;
		gameModule.fishingGame.OnFishCaught -= OnFishCaught;
	}

	void Update()
	{
		if(countingOffInsertChips)
		{
			// Counts up by 100 per frame from the last displayed value, so inserting 10000 takes
			// 100 frames. The label then takes the module's play money, which corrects any drift.
			currentPlayMoneyPoint += 100;
			currentInsertChipsAmount -=100;
			playMoneyText.text = JStringUtils.ConvertWithComma(currentPlayMoneyPoint);
			if(currentInsertChipsAmount <= 0)
			{
				countingOffInsertChips = false;
				currentPlayMoneyPoint = gameModule.GameStatus.playMoney;
				playMoneyText.text = JStringUtils.ConvertWithComma(currentPlayMoneyPoint);
			}
		}

		// spinTimer is the 4-second throw cooldown set by OnClick_Spin, and it counts down in
		// frame time.
		if(spinTimer > 0)
			spinTimer-=Time.deltaTime;
	}

	public void EnterMachine(int machineIndex, int bet)
	{
		currentPlayMoneyPoint = gameModule.GameStatus.playMoney;
		UpdateCredits();
	}

	public void ReturnToLobby(bool quitMachine)
	{
		if(quitMachine)
			QuitMachine();
	}

	public void QuitMachine()
	{
		// Leaving the machine shows the auto-on button state and stops repeated throwing.
		OnClick_AutoOn();
	}

	void OnSpinBegin(JSlotWinData winData)
	{
		// Invoke looks the method up by its name string, so renaming UpdateEventWinsRandomly stops
		// this call from running.
		Invoke("UpdateEventWinsRandomly", .5f);
	}

	void OnPlayingWinsBegin(int amount, List<JLinesWrapper> lines, List<JSlotWinData> lineResultData)
	{
		
	}

	void OnBaitThrown()
	{
		if(!WebProc.Instance.m_Connected)
			return;

		// Each throw is paid from gift money when gift mode is on, and from play money otherwise.
		// If that balance is below the bet, nothing is deducted or sent and spinCount is
		// unchanged. The server receives the negative bet as the change.
		if (gameModule.GameStatus.giftEnabled)
		{
			if (gameModule.GameStatus.giftMoney > 0 
			    && gameModule.GameStatus.giftMoney >= gameModule.GameStatus.machineBet)
			{
				gameModule.GameStatus.giftMoney -= gameModule.GameStatus.machineBet;
				
				WebProc.Instance.GetComponent<www_ModuleGiftMoneyChange>().SendMsg(WebProc.E_URL_TYPE.MODULE_GIFT_MONEY_CHANGE, WebProc.Instance.CHANNEL_SELECT_ID, UserInfo.Instance.m_UserID, 0, gameModule.GetModuleIndex(), gameModule.machineIndex, -gameModule.GameStatus.machineBet);
				
				gameModule.GameStatus.spinCount++;
				giftMoneyText.text = JStringUtils.ConvertWithComma(gameModule.GameStatus.giftMoney);
			}
		}
		else
		{
			if (gameModule.GameStatus.playMoney > 0 
			    && gameModule.GameStatus.playMoney >= gameModule.GameStatus.machineBet)
			{
				gameModule.GameStatus.playMoney -= gameModule.GameStatus.machineBet;
				
				WebProc.Instance.GetComponent<www_ModulePlayMoneyChange>().SendMsg(WebProc.E_URL_TYPE.MODULE_PLAY_MONEY_CHANGE, WebProc.Instance.CHANNEL_SELECT_ID, UserInfo.Instance.m_UserID, 0, gameModule.GetModuleIndex(), gameModule.machineIndex, -gameModule.GameStatus.machineBet);
				
				gameModule.GameStatus.spinCount++;
				playMoneyText.text = JStringUtils.ConvertWithComma(gameModule.GameStatus.playMoney);
			}
		}
	}

	void OnFishCaught(DmFish fish)
	{
		switch(fish.fishType)
		{
		case DmFishType.kSpin:
			// A spin fish adds to the indicator, which OnClick_Spin checks against 6. A gift fish
			// shows both gift-info objects, passes each to JEventMgr with false and 3 seconds, and
			// fills the label from the module's gift info.
			gameModule.spinIndicator.IncreaseSpinCount();
			break;
		case DmFishType.kGift:
			giftFishInfo.SetActive(true);
			JEventMgr.ins_.AddActiveFlagEvent(giftFishInfo, false, 3f);
			gameModule.fishingGame.giftFishInfo.SetActive(true);
			JEventMgr.ins_.AddActiveFlagEvent(gameModule.fishingGame.giftFishInfo, false, 3f);
			giftFishInfo.GetComponent<UILabel>().text = gameModule.GetGiftFishInfo().length;
			break;
		case DmFishType.kLost:
			break;
		}
	}



	public void OnClick_InsertChips()
	{
		// Always inserts 10000; InsertChips returns early when the user's game money is lower.
		InsertChips(10000);
	}

	public void OnClick_ToggleGift()
	{
	}

	public void OnClick_Spin()
	{
		// Any win display still playing is finished first, so the same tap can go on to throw.
		if(gameModule.slot.State ==JSlotState.kPlayingWinsSkippable || gameModule.slot.State == JSlotState.kPlayingWinsDone)
		{
			gameModule.slot.NotifyPlayingWinsDone();
		}

		// Throwing is refused once the indicator holds six or more spins.
		if(gameModule.spinIndicator.spinCount >= 6)
			return;

		if(gameModule.GameStatus.giftEnabled)
		{
			if(gameModule.GameStatus.giftMoney < gameModule.GameStatus.machineBet)
				return;
		}
		else
		{
			if(gameModule.GameStatus.playMoney < gameModule.GameStatus.machineBet)
				return;
		}

		// The 4-second cooldown blocks repeated taps even when CanThrowBait allows a throw.
		if(spinTimer<=0 && gameModule.GameStatus.CanThrowBait())
		{
			gameModule.fishingGame.baitLauncher.ThrowBait();
			spinTimer = 4;
		}
	}
	
	/// <summary>
	/// Turns gift mode off and shows giftButtons[0]; OnClick_GiftOff turns it on and shows
	/// giftButtons[1].
	/// </summary>
	public void OnClick_GiftOn()
	{
		giftButtons[0].SetActive(true);
		giftButtons[1].SetActive(false);
		gameModule.GameStatus.giftEnabled = false;
	}

	public void OnClick_GiftOff()
	{
		giftButtons[0].SetActive(false);
		giftButtons[1].SetActive(true);
		gameModule.GameStatus.giftEnabled = true;
	}
	
	public void OnClick_AutoOn()
	{
		autoButtons[1].SetActive(false);
		autoButtons[0].SetActive(true);
		spinButtons[0].SetActive(false);
		spinButtons[1].SetActive(true);
		gameModule.fishingGame.baitLauncher.StopThrowRepeat();
	}
	
	public void OnClick_AutoOff()
	{
		// Auto mode only starts when play money covers one bet, checked regardless of gift mode.
		if(gameModule.GameStatus.playMoney < gameModule.GameStatus.machineBet)
			return;
		
		autoButtons[0].SetActive(false);
		autoButtons[1].SetActive(true);
		spinButtons[1].SetActive(false);
		spinButtons[0].SetActive(true);
		gameModule.fishingGame.baitLauncher.StartThrowRepeat();
	}

	void InsertChips(int amount)
	{
		// GameMoney is only compared here and not subtracted in this method; the credit goes
		// through gameModule.AddPlayCredit.
		if( DmAppMgr.ins_.userInfo.GameMoney < amount )
			return;

		countingOffInsertChips = true;
		currentInsertChipsAmount = amount;

		gameModule.AddPlayCredit(amount);
		UpdateCredits();
	}

	void UpdateCredit(int newCredit)
	{
		playMoneyText.text = JStringUtils.ConvertWithComma(newCredit);
	}

	public void UpdateCredits()
	{
		playMoneyText.text = JStringUtils.ConvertWithComma(gameModule.GameStatus.playMoney);
		giftMoneyText.text = JStringUtils.ConvertWithComma(gameModule.GameStatus.giftMoney);
		gameMoneyText.text = JStringUtils.ConvertWithComma(DmAppMgr.ins_.userInfo.GameMoney);
	}

	/// <summary>
	/// Hides every cell, then shows only cells with a non-negative index. Sprites come from the
	/// in-game activity's symbol and event-win lists. Each symbol table needs four entries and the
	/// win table three.
	/// </summary>
	void UpdateEventTable(int[,] eventSymbols, int[] eventWins)
	{
		
		foreach (UI2DSprite table in eventTable1) 
		{
			table.gameObject.SetActive(false);
		}

		foreach (UI2DSprite table in eventTable2) 
		{
			table.gameObject.SetActive(false);
		}

		foreach (UI2DSprite table in eventTable3) 
		{
			table.gameObject.SetActive(false);
		}
		
		foreach (UI2DSprite table in eventWinTable) 
		{
			table.gameObject.SetActive(false);
		}

		for (int i = 0; i < 4; ++i) 
		{
			int index = eventSymbols[0, i];
			if(index >= 0)
			{
				eventTable1[i].gameObject.SetActive(true);
				eventTable1[i].sprite2D = DmRefs.ins_.inGameActivity.symbolSprites[index];
			}
		}
		
		for (int i = 0; i < 4; ++i) 
		{
			int index = eventSymbols[1, i];
			if(index >= 0)
			{
				eventTable2[i].gameObject.SetActive(true);
				eventTable2[i].sprite2D = DmRefs.ins_.inGameActivity.symbolSprites[index];
			}
		}
		
		for (int i = 0; i < 4; ++i) 
		{
			int index = eventSymbols[2, i];
			if(index >= 0)
			{
				eventTable3[i].gameObject.SetActive(true);
				eventTable3[i].sprite2D = DmRefs.ins_.inGameActivity.symbolSprites[index];
			}
		}

		for (int i = 0; i < 3; ++i) 
		{
			int index = eventWins[i];
			if(index >= 0)
			{
				eventWinTable[i].gameObject.SetActive(true);
				eventWinTable[i].sprite2D = DmRefs.ins_.inGameActivity.eventWinsSprites[index];
			}
		}
	}

	void UpdateEventWinsRandomly()
	{
		for (int row = 0; row < 3; ++row) 
		{
			for (int column = 0; column < 4; ++column) 
			{
				// Unity's integer Random.Range excludes the maximum, so values run from 0 to 8.
				// symbolSprites and eventWinsSprites therefore need at least nine entries.
				randomEventSymbols[row, column] = Random.Range(0, 9);
			}
		}

		for (int i = 0; i < 3; ++i) 
		{
			randomEventWins[i] = Random.Range(0, 9);
		}

		UpdateEventTable(randomEventSymbols, randomEventWins);
	}

	/// <summary>
	/// Shows a fixed sample instead of random values and copies it into the public arrays so they
	/// match what is displayed.
	/// </summary>
	public void TestUpdateEventWins()
	{
		int[,] symbols = new int[3 , 4] {{0,0,5,3}, {4,4,4,1}, {7,7,7,7}};
		int[] wins = new int[3] {0, 6, 2};

		for (int row = 0; row < 3; ++row) 
		{
			for (int column = 0; column < 4; ++column) 
			{
				randomEventSymbols[row, column] = symbols[row, column];
			}
		}
		
		for (int i = 0; i < 3; ++i) 
		{
			randomEventWins[i] = wins[i];
		}

		UpdateEventTable(symbols, wins);
	}
}
