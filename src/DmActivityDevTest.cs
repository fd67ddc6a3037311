/*
 * Developer test menu for the game screen. Most handlers first pop this menu off the activity
 * stack and then start one slot-game event or symptom on the current game module with fixed
 * arguments. Two handlers act on the slot first and pop afterwards: one sets symbols and one
 * calculates wins. A few handlers only close the menu or refresh the event win table.
 */
using UnityEngine;

public class DmActivityDevTest : JActivity 
{

	public void OnClick_CloseWindow()
	{
		JActivityMgr.ins_.PopActivity();
	}

	public void OnClick_Lightning()
	{
		GD.DLog("번개 \n");
		
		JActivityMgr.ins_.PopActivity();

		int reelIndex = 0;
		// Reel index 0 is passed with a second fixed argument of 2.
		DmGameMgr.ins_.GetCurrentGameModule().slotGame.eventLighting.ExecuteEvent(reelIndex, 2);
	}

	public void OnClick_CatfishHammer()
	{
		GD.DLog("메기망치 \n");

		JActivityMgr.ins_.PopActivity();

		DmGameMgr.ins_.GetCurrentGameModule().slotGame.eventCatfish.ExecuteEvent(0, 1, 1, 2);
	}

	public void OnClick_GoldFish()
	{
		GD.DLog("붕어가 슬롯쪽으로 부딪친다 \n");

		JActivityMgr.ins_.PopActivity();

		DmGameMgr.ins_.GetCurrentGameModule().slotGame.eventGoldfishes.ExecuteEvent(1, 1);
	}

	public void OnClick_Copter1()
	{
		GD.DLog("헬기 1탄 \n");
		
		JActivityMgr.ins_.PopActivity();

		// Both copter handlers pass the same fixed four-value array, one to ExecuteEventA and one
		// to ExecuteEventB.
		DmGameMgr.ins_.GetCurrentGameModule().slotGame.eventCopter.ExecuteEventA(new int[] { 1, 2, 3, 4 });
	}

	public void OnClick_Copter2()
	{
		GD.DLog("헬기 2탄 \n");
		
		JActivityMgr.ins_.PopActivity();

		DmGameMgr.ins_.GetCurrentGameModule().slotGame.eventCopter.ExecuteEventB(new int[] { 1, 2, 3, 4 });
	}

	public void OnClick_Symptom_Bubbles()
	{
		GD.DLog("비누방울 \n");

		JActivityMgr.ins_.PopActivity();

		// The symptom handlers differ only in the DmSymptomType passed to EnableSymptom.
		DmGameMgr.ins_.GetCurrentGameModule().slotGame.EnableSymptom(DmSymptomType.kBubble);
	}

	public void OnClick_Symptom_GoldFishArc()
	{
		GD.DLog("구슬이 미끼 위에서 떨어짐, 금붕어가 포물선을 그림 \n");

		JActivityMgr.ins_.PopActivity();

		DmGameMgr.ins_.GetCurrentGameModule().slotGame.EnableSymptom(DmSymptomType.kGoldfishes);
	}

	public void OnClick_Symptom_Crabs()
	{
		GD.DLog("꽃게  \n");

		JActivityMgr.ins_.PopActivity();
		
		DmGameMgr.ins_.GetCurrentGameModule().slotGame.EnableSymptom(DmSymptomType.kCrabs);
	}
	
	public void OnClick_Symptom_Minnows()
	{
		GD.DLog("피라미떼 \n");
		
		JActivityMgr.ins_.PopActivity();
		
		DmGameMgr.ins_.GetCurrentGameModule().slotGame.EnableSymptom(DmSymptomType.kMinnows);
	}
	
	public void OnClick_Symptom_GoldCarp()
	{
		GD.DLog("황금잉어 \n");
		
		JActivityMgr.ins_.PopActivity();
		
		DmGameMgr.ins_.GetCurrentGameModule().slotGame.EnableSymptom(DmSymptomType.kGoldCarps);
	}

	public void OnClick_ChangeSymbolsByCopter()
	{
		GD.DLog("OnClick_ChangeSymbolsByCopter \n");

		// Writes four copies of symbol 5 through SetSymbols with first argument 2, and only then
		// closes the menu.
		JSlot jSlot = DmGameMgr.ins_.GetCurrentGameModule().slot;

		int[] symbols = new int[] { 5,5,5,5 };
		
		jSlot.SetSymbols (2, symbols);

		JActivityMgr.ins_.PopActivity();
	}

	public void OnClick_CalculateWins()
	{
		JSlot jSlot = DmGameMgr.ins_.GetCurrentGameModule().slot;

		// Runs the win calculation on whatever symbols the slot currently holds.
		jSlot.CalculateWins();
		
		JActivityMgr.ins_.PopActivity();
	}

	public void OnClick_FX()
	{
		// Only closes the menu.
		JActivityMgr.ins_.PopActivity();
	}

	public void OnClick_EventWinTable()
	{
		JActivityMgr.ins_.PopActivity();
		
		DmGameMgr.ins_.GetCurrentGameModuleUI().TestUpdateEventWins();
	}
}
