/*
 * End-to-end tests that play a machine through GameFixture: each test reaches the lobby, opens
 * machine 0, then presses UI handlers by name and advances game time until module state, UI labels
 * and test-server replies agree. Enter opens a machine through its lobby item and bet popup,
 * InMachine returns a fixture already inside machine 0, and PresetBoards queues fixed slot boards
 * so that a spin's payout is known in advance. The tests read the DmRefs, DmGameMgr and DmAppMgr
 * singletons that the fixture fills, so Refs and Module are only usable after InMachine. Module(i)
 * indexes game-module slots, while machineIndex records which machine a slot plays, and the tests
 * check the two separately.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Dm.Tests
{
    // Playing a machine.
    public class MachineJobsTests
    {
        static DmRefs Refs { get { return DmRefs.ins_; } }
        static DmGameModule Module(int i) { return DmGameMgr.ins_.GetGameModule(i); }
        /// <summary>
        /// Formats with thousands separators, as the money labels show them: 90000 gives "90,000".
        /// </summary>
        static string C(long n) { return JStringUtils.ConvertWithComma(n); }

        /// <summary>
        /// Opens a machine from the lobby and returns once the current module plays it, two steps
        /// later.
        /// </summary>
        static void Enter(GameFixture game, int machine)
        {
            game.Press("\"MachineItem " + machine + "\"");
            game.Run(0.5f);
            // A second press is made only if the first has not put the bet popup on top within
            // half a second.
            if (game.Top != Refs.betPopup) game.Press("\"MachineItem " + machine + "\"");
            game.Until(() => game.Top == Refs.betPopup, "bet popup");
            game.Press("DmPopupBetSettings.OnClick_Start");
            // GetCurrentModuleIndex is -1 with no machine open (asserted after leaving), so it is
            // checked before Module is called with it.
            game.Until(() => DmGameMgr.ins_.GetCurrentModuleIndex() >= 0 && Module(DmGameMgr.ins_.GetCurrentModuleIndex()).machineIndex == machine, "machine " + machine);
            game.Step(2);
        }

        /// <summary>
        /// Callers own the returned fixture and dispose it with using.
        /// </summary>
        internal static GameFixture InMachine()
        {
            var game = new GameFixture();
            game.ReachLobby();
            Enter(game, 0);
            return game;
        }

        // Spins land on these boards in turn (row * 4 + reel): line 1 starts with one cherry (pays 1), then nothing.
        static void PresetBoards(DmGameModule m)
        {
            var setup = m.slot.GetComponent<DmSlotSetup>();
            // Each board holds 12 symbols, 3 rows of 4 reels. The two boards differ only at index
            // 0 (row 0, reel 0).
            setup.result0 = new List<JSlotResult> {
                new JSlotResult { symbols = new[] { 0, 3, 4, 5, 4, 5, 6, 7, 3, 5, 7, 9 } },
                new JSlotResult { symbols = new[] { 1, 3, 4, 5, 4, 5, 6, 7, 3, 5, 7, 9 } } };
            // Index 0, so the next spin lands on the first board.
            setup.currentResult = 0;
        }

        [Fact]
        public void InsertChipsMovesTenThousandGameMoneyIntoPlayMoneyWhileThereIsEnough()
        {
            // Game money starts at 100000. Each insert moves 10000 into play money, so ten inserts
            // empty it and an eleventh changes nothing.
            using var game = InMachine();
            var m = Module(0);
            var ui = m.ui;
            // For i = 3: play money 30000, and the game-money label shows "70,000".
            for (int i = 1; i <= 10; i++)
            {
                game.Press("DmGameModuleUI.OnClick_InsertChips");
                Assert.Equal(10000 * i, m.GameStatus.playMoney);
                Assert.Equal(C(100000 - 10000 * i), ui.gameMoneyText.text);
                // The local deduction shows the new balance at once, so the server is asked for its own first;
                // pressing again before its reply arrived let a late reply overwrite the next deduction.
                game.Until(() => game.Post("GameMoneyChange", "p_szID", UserInfo.Instance.m_UserID, "p_nMoneyChange", "0").Contains("\"@Point\":\"" + (100000 - 10000 * i) + "\""), "server balance");
                // The local user info must also match the server before the next press.
                game.Until(() => DmAppMgr.ins_.userInfo.GameMoney == 100000 - 10000 * i, "balance reply");
            }
            // The play-money label lags behind playMoney, so the test waits for it to reach the
            // full amount.
            game.Until(() => ui.playMoneyText.text == "100,000", "counted chips");
            game.Press("DmGameModuleUI.OnClick_InsertChips");
            // With no game money left, one more second after the press must still show no change
            // anywhere.
            game.Run(1);
            Assert.Equal(100000, m.GameStatus.playMoney);
            Assert.Equal("100,000", ui.playMoneyText.text);
            Assert.Equal(0, DmAppMgr.ins_.userInfo.GameMoney);
        }

        [Fact]
        public void ThrownBaitChargesTheBetAndCatchesSpinGiftAndLostFishOrSinksBackToItsPool()
        {
            using var game = InMachine();
            var m = Module(0);
            var ui = m.ui;
            // Time is sped up five-fold so that throws and bait flights finish sooner.
            Time.timeScale = 5;
            game.Press("DmGameModuleUI.OnClick_InsertChips");
            game.Until(() => ui.playMoneyText.text == "10,000", "counted chips");
            var pool = GameObject.Find("/Fishing0").GetComponent<JPool>();
            DmFish caught = null;
            long giftBefore = 0;
            int spinsThen = 0, throws = 0, spun = 0;
            // Snapshots gift money and spin count at the moment of each catch, so later checks
            // compare against the state the catch itself produced.
            m.fishingGame.OnFishCaught += f => { caught = f; giftBefore = m.GameStatus.giftMoney; spinsThen = m.spinIndicator.spinCount; };
            m.slot.OnSpinBegin += _ => spun++;
            // Presses Spin every 0.2 s until play money drops (a press can leave it unchanged),
            // giving up after 30 tries. It then checks the 100 bet, that exactly one bait is
            // pooled and that it returns to the pool, and it requires that a missed bait sank
            // below y = -2. It returns whether a fish was caught.
            bool Throw()
            {
                caught = null;
                long play = m.GameStatus.playMoney;
                for (int i = 0; m.GameStatus.playMoney == play; i++, game.Run(0.2f))
                {
                    Assert.True(i < 30, "no throw");
                    game.Press("DmGameModuleUI.OnClick_Spin");
                }
                throws++;
                Assert.Equal(play - 100, m.GameStatus.playMoney);
                Assert.Equal(C(play - 100), ui.playMoneyText.text);
                var bait = Assert.Single(pool.instances);
                game.Until(() => !bait.gameObject.activeSelf, "bait back in the pool");
                if (caught == null) Assert.True(bait.position.y < -2f, "sunk to the sea bottom");
                return caught != null;
            }
            // Spin comes last, so spun stays 0 through the gift and lost rounds and counts exactly
            // the one spin that the spin fish starts.
            foreach (var type in new[] { DmFishType.kGift, DmFishType.kLost, DmFishType.kSpin })
            {
                // The true argument includes inactive fish, so fish spawned later also carry the
                // type. The throws limit of 20 is shared by all three rounds.
                foreach (var fish in m.fishingGame.fishContainer.GetComponentsInChildren<DmFish>(true)) fish.fishType = type;
                while (!Throw()) Assert.True(throws < 20);
                // A spin fish has already added its spin point when OnFishCaught fires; gift and
                // lost fish leave the count at 0.
                Assert.Equal(type == DmFishType.kSpin ? 1 : 0, spinsThen);
                if (type == DmFishType.kGift)
                {
                    string length = ui.giftFishInfo.GetComponent<UILabel>().text;
                    // The label's position in the list is the payout in bets: "16.0 CM" gives 2,
                    // so gift money rises by 2 × 100 = 200. A label that is not listed gives -1
                    // and fails the next check.
                    int pay = System.Array.IndexOf(new[] { "", "14.5 CM", "16.0 CM", "18.5 CM" }, length);
                    Assert.True(pay > 0, length);
                    Assert.Equal(giftBefore + 100 * pay, m.GameStatus.giftMoney);
                    Assert.Equal(C(giftBefore + 100 * pay), ui.giftMoneyText.text);
                }
                else Assert.Equal(giftBefore, m.GameStatus.giftMoney);
                Assert.Equal(spinsThen, spun);
            }
            // Lost fish from here on, so spin points (at most 6 allow a throw) do not pile up while waiting for a miss.
            foreach (var fish in m.fishingGame.fishContainer.GetComponentsInChildren<DmFish>(true)) fish.fishType = DmFishType.kLost;
            while (Throw()) Assert.True(throws < 40);

            // With every spin fish swimming, a spin fish pick sends none that tick and play goes on.
            foreach (var lane in new[] { m.fishingGame.pathAPool, m.fishingGame.pathBPool })
                foreach (var fish in lane.Take(3).SelectMany(p => p.fishInstances)) fish.SetActive(true);
            // Running on a task with a 30 s wall-clock limit makes a hang in spawning fail the
            // test instead of blocking it.
            Assert.True(System.Threading.Tasks.Task.Run(() => game.Run(2)).Wait(30000), "spawning hangs");
        }

        [Fact]
        public void EachSpinPointSpinsTheSlotItsWinIsCountedIntoGiftMoneyAndSpinSkipsThePlayingWins()
        {
            using var game = InMachine();
            var m = Module(0);
            var ui = m.ui;
            var score = ui.GetComponent<DmWinScoreDisplay>();
            var inGame = Refs.inGameActivity;
            // Two spin points and the preset boards: the first point starts a spin at once and
            // lands on the winning board, and the second waits.
            PresetBoards(m);
            m.spinIndicator.IncreaseSpinCount();
            m.spinIndicator.IncreaseSpinCount();
            game.Step();
            Assert.Equal(JSlotState.kSpinning, m.slot.State);
            Assert.Equal(1, m.spinIndicator.spinCount);
            game.Run(0.6f);
            // After 0.6 s the event tables show the sprites picked by randomEventSymbols and
            // randomEventWins.
            for (int i = 0; i < 4; i++) Assert.Same(inGame.symbolSprites[ui.randomEventSymbols[2, i]], ui.eventTable3[i].sprite2D);
            for (int i = 0; i < 3; i++) Assert.Same(inGame.eventWinsSprites[ui.randomEventWins[i]], ui.eventWinTable[i].sprite2D);

            game.Until(() => m.slot.State == JSlotState.kPlayingWinsUnskippable, "win");
            Assert.Equal("100", score.popupWinCredit.text);
            Assert.True(score.popupWinCredit.gameObject.activeInHierarchy);
            Assert.True(((DmSlotWins)m.slot.slotWins).dmWinLines[0].activeSelf);
            bool reported = false;
            // The |= latches a moment when synkGiftMoney was 100, so the check holds even if that
            // value changes before the slot becomes skippable.
            game.Until(() => (reported |= m.GameStatus.synkGiftMoney == 100) && m.slot.State == JSlotState.kPlayingWinsSkippable, "counted win");
            Assert.Equal(100, m.GameStatus.giftMoney);
            Assert.Equal("100", ui.giftMoneyText.text);
            // The remaining spin point is not spent while the wins play.
            Assert.Equal(1, m.spinIndicator.spinCount);

            // Clearing one sprite lets the later assertion prove that the next spin set it again.
            ui.eventTable3[0].sprite2D = null;
            // Pressing Spin while wins are skippable starts the next spin at once and spends the
            // last point.
            game.Press("DmGameModuleUI.OnClick_Spin");
            Assert.Equal(JSlotState.kSpinning, m.slot.State);
            Assert.Equal(0, m.spinIndicator.spinCount);
            game.Run(0.6f);
            Assert.Same(inGame.symbolSprites[ui.randomEventSymbols[2, 0]], ui.eventTable3[0].sprite2D);
            // The second board pays nothing, so gift money stays at 100.
            game.Until(() => m.slot.State == JSlotState.kIdle, "second spin landed");
            Assert.Equal(100, m.GameStatus.giftMoney);

            // Four BlueFish on line 2: the win ends with its 1 s clip, before its symbols would animate.
            var console = System.Console.Out;
            var log = new System.IO.StringWriter();
            // Captures console output so that any exception logged during the dev-test win is
            // detected after the try block.
            System.Console.SetOut(log);
            try
            {
                // Each dev-test button is reached by opening the dev-test panel again: first the
                // symbols are changed, then the wins are calculated.
                foreach (var button in new[] { "ChangeSymbolsByCopter", "CalculateWins" })
                {
                    game.Press("DmActivityInGame.OnClick_DevTest");
                    game.Press("DmActivityDevTest.OnClick_" + button);
                }
                game.Until(() => m.slot.State == JSlotState.kIdle && m.GameStatus.giftMoney > 100, "BlueFish win over");
                game.Run(1.5f);
            }
            finally { System.Console.SetOut(console); }
            Assert.DoesNotContain("Exception:", log.ToString());
            Assert.False(((DmSlotWins)m.slot.slotWins).translucentReelScreen.activeSelf);
            // 100 from the first win plus 20000 for the BlueFish line, the same amount that
            // SlotTests reports for four symbol-5s on a row at a bet of 100.
            game.Until(() => ui.giftMoneyText.text == C(m.GameStatus.giftMoney) && m.GameStatus.giftMoney == 100 + 20000, "counted BlueFish win");
        }

        [Fact]
        public void AutoThrowRepeatsEveryThreeSecondsUntilTurnedOffAndGiftModeBetsGiftMoney()
        {
            using var game = InMachine();
            var m = Module(0);
            var ui = m.ui;
            PresetBoards(m);
            m.spinIndicator.IncreaseSpinCount();
            // The preset board gives gift money of 100 to bet with later.
            game.Until(() => m.GameStatus.giftMoney == 100 && m.slot.State == JSlotState.kIdle, "a win of 100");
            // With no play money, pressing AutoOff leaves autoButtons[0] shown. The same press
            // with chips inserted hides it and starts automatic throws.
            game.Press("DmGameModuleUI.OnClick_AutoOff");
            Assert.True(ui.autoButtons[0].activeSelf);
            game.Press("DmGameModuleUI.OnClick_GiftOff");
            Assert.True(m.GameStatus.giftEnabled);
            // In gift mode a throw bets gift money: 100 drops to 0 and play money stays 0.
            game.Press("DmGameModuleUI.OnClick_Spin");
            Assert.Equal(0, m.GameStatus.giftMoney);
            Assert.Equal("0", ui.giftMoneyText.text);
            Assert.Equal(0, m.GameStatus.playMoney);
            game.Press("DmGameModuleUI.OnClick_GiftOn");
            Assert.False(m.GameStatus.giftEnabled);

            game.Press("DmGameModuleUI.OnClick_InsertChips");
            var throws = new List<float>();
            m.fishingGame.OnBaitThrown += () => throws.Add(Time.time);
            game.Press("DmGameModuleUI.OnClick_AutoOff");
            Assert.False(ui.autoButtons[0].activeSelf);
            // Throws at about 0, 3 and 6 s fall within 7.5 s, so there are exactly three.
            game.Run(7.5f);
            game.Press("DmGameModuleUI.OnClick_AutoOn");
            Assert.Equal(3, throws.Count);
            Assert.InRange(throws[2] - throws[1], 2.9f, 3.1f);
            Assert.InRange(throws[1] - throws[0], 2.9f, 3.1f);
            // 10000 inserted minus three bets of 100 is 9700.
            Assert.Equal(9700, m.GameStatus.playMoney);
            // Four more seconds after AutoOn bring no fourth throw.
            game.Run(4);
            Assert.Equal(3, throws.Count);
        }

        [Fact]
        public void DayAndNightToggleOnTheirTimersAndAnOmenPlaysAfterTheCountedSpinsAlsoFromTheLobby()
        {
            using var game = InMachine();
            var m = Module(0);
            var day = m.testBg.color;
            float start = Time.time;
            // Both game time and fixture speed are raised so that minutes of day and night pass
            // quickly.
            Time.timeScale = 15;
            game.Speed = 10;
            game.Until(() => m.testBg.color != day, "night", 90);
            float night = Time.time;
            // Night comes 60 to 481 game seconds after the start, and day comes 40 to 61 s after
            // night.
            Assert.InRange(night - start, 60, 481);
            game.Until(() => m.testBg.color == m.nightColor, "night colour");
            game.Until(() => m.testBg.color != m.nightColor, "day", 30);
            Assert.InRange(Time.time - night, 40, 61);
            game.Until(() => m.testBg.color == day, "day colour");

            Time.timeScale = 5;
            // One spin below the maximum: a single spin brings the counter up to the maximum.
            m.GameStatus.futureEventCount = m.GameStatus.futureEventCountMax - 1;
            m.spinIndicator.IncreaseSpinCount();
            game.Until(() => m.spinIndicator.spinCount == 0, "spin");
            Assert.Equal(m.GameStatus.futureEventCountMax, m.GameStatus.futureEventCount);
            game.Until(() => m.slot.State == JSlotState.kIdle, "idle");

            DmSymptom played = null;
            // Up to three tries, each filling the counter and spinning. The counter then drops to
            // 0, the maximum is redrawn in 15..29, and an omen symptom must turn active within 12
            // game seconds.
            for (int i = 0; played == null; i++)
            {
                Assert.True(i < 3, "no omen");
                m.GameStatus.futureEventCount = m.GameStatus.futureEventCountMax;
                m.spinIndicator.IncreaseSpinCount();
                // The first try leaves for the lobby before waiting, so the omen check also covers
                // a machine playing in the background.
                if (i == 0) game.Press("DmActivityInGame.OnClick_ToLobby");
                game.Until(() => m.GameStatus.futureEventCount == 0, "omen count");
                Assert.InRange(m.GameStatus.futureEventCountMax, 15, 29);
                float end = Time.time + 12;
                game.Until(() => (played = m.slotGame.symptoms.FirstOrDefault(s => s.gameObject.activeSelf)) != null || Time.time > end, "omen");
            }
            Assert.True(Refs.lobbyActivity.gameObject.activeSelf);
            Assert.Equal(m.nightColor, m.testBg.color);
        }

        [Fact]
        public void LeavingWithSpinPointsAsksFirstAndLeavingRefundsPlayAndGiftMoneyAndFreesTheMachine()
        {
            using var game = InMachine();
            var m = Module(0);
            var lobby = Refs.lobbyActivity;
            var popup = Refs.inGameActivity.quitMachinePopup;
            PresetBoards(m);
            game.Press("DmGameModuleUI.OnClick_InsertChips");
            // Play money and a pending spin point make Close ask before leaving.
            m.spinIndicator.IncreaseSpinCount();
            game.Press("DmActivityInGame.OnClick_Close");
            Assert.Equal(popup, game.Top);
            // The message counts machines from 1, so machine index 0 appears as "machine(1)".
            Assert.Contains("machine(1)", popup.message.text);
            // Cancel only closes the popup: the lobby stays hidden and the machine keeps index 0.
            game.Press("DmPopupQuitMachine.OnClick_Cancel");
            Assert.Equal(lobby, game.Top);
            Assert.False(lobby.gameObject.activeSelf);
            Assert.Equal(0, m.machineIndex);
            // The pending spin lands on the preset board and pays 100.
            game.Until(() => m.GameStatus.giftMoney == 100 && m.slot.State == JSlotState.kIdle, "a win of 100");

            m.spinIndicator.IncreaseSpinCount();
            game.Press("DmActivityInGame.OnClick_Close");
            Assert.Equal(popup, game.Top);
            // Ok frees the module (index -1, inactive) and zeroes play money, gift money and spin
            // points. The 10000 in chips returns to the 100000 game money, and the 100 of gift
            // money shows in the lobby.
            game.Press("DmPopupQuitMachine.OnClick_Ok");
            Assert.Equal(lobby, game.Top);
            Assert.True(lobby.gameObject.activeSelf);
            Assert.Equal(-1, DmGameMgr.ins_.GetCurrentModuleIndex());
            Assert.Equal(-1, m.machineIndex);
            Assert.False(m.gameObject.activeSelf);
            Assert.Equal(0, m.GameStatus.playMoney + m.GameStatus.giftMoney + m.spinIndicator.spinCount);
            Assert.Equal("100,000", lobby.gameMoneyText.text);
            Assert.Equal("100", lobby.giftMoneyText.text);
            Assert.False(DmAppMgr.ins_.machineStats[0].isRunning);
            // MACHINE_OUT's answer has the machine's statistics fetched again: the win is in them.
            game.Until(() => lobby.today[3].text == "100", "statistics after leaving");
            // The server balance reply also sets the user's game money back to 100000.
            Assert.Equal(100000, DmAppMgr.ins_.userInfo.GameMoney);
        }

        [Fact]
        public void ToLobbyKeepsAPlayingMachineRunningWhileASecondRuns()
        {
            using var game = InMachine();
            Time.timeScale = 3;
            var m0 = Module(0);
            var inGame = Refs.inGameActivity;
            game.Press("DmGameModuleUI.OnClick_InsertChips");
            // Auto throws keep machine 0 spending play money after it leaves the screen.
            game.Press("DmGameModuleUI.OnClick_AutoOff");
            game.Press("DmActivityInGame.OnClick_ToLobby");
            Assert.True(Refs.lobbyActivity.gameObject.activeSelf);
            // ToLobby clears the current module index but keeps module 0 active with its machine.
            Assert.Equal(-1, DmGameMgr.ins_.GetCurrentModuleIndex());
            Assert.True(m0.gameObject.activeSelf);
            Assert.Equal(0, m0.machineIndex);
            long play = m0.GameStatus.playMoney;
            game.Run(4);
            Assert.True(m0.GameStatus.playMoney < play, "machine 1 throws on in the lobby");

            Enter(game, 1);
            var m1 = Module(1);
            Assert.Equal(1, DmGameMgr.ins_.GetCurrentModuleIndex());
            Assert.Equal(0, m0.machineIndex);
            // The first two machine buttons show, one for each machine in play.
            Assert.Equal(new[] { true, true, false }, inGame.machineButtons.Select(b => b.activeSelf));
            // The background machine's UI is moved to x = 4000 while another machine is current.
            Assert.Equal(4000, m0.ui.transform.localPosition.x);
            game.Press("DmGameModuleUI.OnClick_InsertChips");
            game.Press("DmGameModuleUI.OnClick_AutoOff");
            // Switching back to machine 0 makes it current, and both machines keep throwing in the
            // next 4 s.
            game.Press("DmActivityInGame.OnClick_Machine0");
            Assert.Equal(0, DmGameMgr.ins_.GetCurrentModuleIndex());
            play = m1.GameStatus.playMoney;
            long play0 = m0.GameStatus.playMoney;
            game.Run(4);
            Assert.True(m1.GameStatus.playMoney < play && m0.GameStatus.playMoney < play0, "both machines throw");
        }

        [Fact]
        public void InGameJackpotShowsTheServersJackpotAndThePaytableRolls()
        {
            using var game = InMachine();
            game.Server.Jackpot = 1234567;
            var display = Refs.inGameActivity.jackpotDisplay;
            // Rebuilds the shown number: each active digit sprite's index in numberSources gives
            // its digit. Reversal puts the last sprite first, so sprites showing 7, 6, 5, 4, 3, 2,
            // 1 read "1234567".
            string Shown() => new string(display.numberSprites.Where(s => s.gameObject.activeSelf)
                .Select(s => (char)('0' + System.Array.IndexOf(display.numberSources, s.sprite2D))).Reverse().ToArray());
            game.Until(() => Shown() == "1234567", "jackpot shown");
            // Seven digits need two commas (1,234,567), so only the first two comma sprites are
            // active.
            Assert.Equal(new[] { true, true, false, false }, display.commaSprites.Select(c => c.gameObject.activeSelf));

            Time.timeScale = 5;
            var table = Refs.inGameActivity.paytable.GetComponent<DmPaytableRoller>().payTable;
            var arrivals = new List<float>();
            // The paytable steps through y = 145, 116 and 88. Each arrival is timed in game time,
            // so it is about 5 s apart whatever the time scale.
            foreach (float y in new[] { 145f, 116f, 88f })
            {
                game.Until(() => table.localPosition.y == y, "paytable at " + y);
                arrivals.Add(Time.time);
            }
            Assert.InRange(arrivals[1] - arrivals[0], 4.8f, 5.2f);
            Assert.InRange(arrivals[2] - arrivals[1], 4.8f, 5.2f);
        }
    }
}
