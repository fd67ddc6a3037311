/*
 * Checks the developer tools from inside a machine. These are the dev screen, opened by its
 * in-game button or the M key, whose buttons fire lightning, catfish, goldfish, copter, omen and
 * win-table events on the first game module; the fixed dev spin and the test fish; and the
 * load-test bots, started with A and stopped with S. The helpers snapshot reel symbols before an
 * event and, once a respin has landed, check which reels got new ones. Most tests start from
 * MachineJobsTests.InMachine(), while the bot test reaches the lobby itself.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using State = AlphaNode.E_AI_STATE;

namespace Dm.Tests
{
    // The developer screen, the dev spins and the load-test bots.
    public class DevJobsTests
    {
        static DmRefs Refs { get { return DmRefs.ins_; } }
        /// <summary>
        /// Always module 0 and its slot.
        /// </summary>
        static DmGameModule M { get { return DmGameMgr.ins_.GetGameModule(0); } }
        static JSlot Slot { get { return M.slot; } }

        // Opens the dev screen with its in-game button and presses one of its buttons, which closes it.
        static void Dev(GameFixture game, string button)
        {
            game.Press("DmActivityInGame.OnClick_DevTest");
            Assert.Same(Refs.devTestActivity, game.Top);
            game.Press("DmActivityDevTest.OnClick_" + button);
            // The lobby, not the in-game activity, is expected on top once the dev screen closes.
            Assert.Same(Refs.lobbyActivity, game.Top);
        }

        /// <summary>
        /// ToArray copies each reel's symbol list, so the snapshot stays as it was while the reels
        /// change.
        /// </summary>
        static GameObject[][] Reels() { return Slot.reels.Select(r => r.symbols.ToArray()).ToArray(); }
        /// <summary>
        /// Gives one row's symbol indices, one per reel, so Row(2) on four reels gives four values.
        /// </summary>
        static int[] Row(int row) { return Slot.reels.Select(r => r.symbols[row].GetComponent<JSlotSymbol>().symbolIndex).ToArray(); }
        static DmWinScoreDisplay Score { get { return M.ui.GetComponent<DmWinScoreDisplay>(); } }

        // Waits for the respin to land, then checks that exactly these reels got new symbols.
        static void Respun(GameFixture game, GameObject[][] before, params int[] reels)
        {
            // Waiting for kSpinning first keeps the next wait from passing before the respin has
            // started. A listed reel must share no object with its snapshot, and every other reel
            // must share at least one.
            game.Until(() => Slot.State == JSlotState.kSpinning, "respin");
            game.Until(() => Slot.State != JSlotState.kSpinning, "reels landed");
            for (int r = 0; r < 4; r++)
                Assert.Equal(reels.Contains(r), !before[r].Intersect(Slot.reels[r].symbols).Any());
        }

        [Fact]
        public void DevScreenOpensOnMAndEachButtonClosesItAndActsOnTheMachine()
        {
            using var game = MachineJobsTests.InMachine();
            var lightning = M.slotGame.eventLighting;
            game.Do("key M");
            Assert.Same(Refs.devTestActivity, game.Top);
            // Lightning lights the bolt on reel 0 and respins that reel only, then the bolt goes
            // out.
            game.Press("DmActivityDevTest.OnClick_Lightning");
            Assert.Same(Refs.lobbyActivity, game.Top);
            Assert.True(lightning.lightingsByReel[0].activeSelf);
            Respun(game, Reels(), 0);
            game.Until(() => !lightning.lightingsByReel[0].activeSelf, "bolt off");

            Dev(game, "ChangeSymbolsByCopter");
            Assert.Equal(new[] { 5, 5, 5, 5 }, Row(2));
            // Reels 1 and 3 get 9, 8, 9, 8 around the copter's row of 5s, and the win count must
            // show 20000.
            Slot.SetSymbols(1, new[] { 9, 8, 9, 8 });
            Slot.SetSymbols(3, new[] { 9, 8, 9, 8 });
            Dev(game, "CalculateWins");
            Assert.Equal("20000", Score.popupWinCredit.text);
            Dev(game, "EventWinTable");
            Assert.Equal(new[] { 0, 6, 2 }, M.ui.randomEventWins);
            Assert.All(M.ui.eventTable3, s => Assert.Same(Refs.inGameActivity.symbolSprites[7], s.sprite2D));
            Dev(game, "FX");
            Dev(game, "CloseWindow");
        }

        [Fact]
        public void DevEventsRespinTheirReelsOrReplaceRowTwoAndTheCatfishReactsToTheResult()
        {
            using var game = MachineJobsTests.InMachine();
            // Runs at ten times speed. won keeps the last spin's win, and paid keeps the amount of
            // the last win display.
            Time.timeScale = 10;
            var events = M.slotGame;
            int won = -1, paid = -1;
            Slot.OnSpinDone += (w, lines) => won = w;
            Slot.OnPlayingWinsBegin += (a, l, d) => paid = a;

            Dev(game, "CatfishHammer");
            Assert.True(Slot.Freezed());
            Respun(game, Reels(), 0, 3);
            // The catfish ends in state 3 after a winning respin and in state 2 after a losing
            // one.
            Assert.Equal(won > 0 ? 3 : 2, events.eventCatfish.catfishBodyController.GetInteger("CatfishState"));
            Assert.False(Slot.Freezed());
            game.Until(() => !events.eventCatfish.gameObject.activeSelf, "catfish gone");

            // The snapshot is taken before the button because the goldfish waves run before the
            // slot freezes for the respin of reel 1.
            var before = Reels();
            Dev(game, "GoldFish");
            game.Until(() => Slot.Freezed(), "three waves");
            Respun(game, before, 1);
            Assert.False(Slot.Freezed());
            game.Until(() => !events.eventGoldfishes.gameObject.activeSelf, "goldfish gone");

            foreach (var copter in new[] { "Copter1", "Copter2" })
            {
                Dev(game, "ChangeSymbolsByCopter");
                Slot.SetSymbols(1, new[] { 0, 0, 0, 0 });
                Slot.SetSymbols(3, new[] { 9, 8, 9, 8 });
                // paid is reset so the check below reads this copter's payout; each copter must
                // end with row 2 as 1, 2, 3, 4 and pay 5000.
                paid = -1;
                Dev(game, copter);
                game.Until(() => Slot.Freezed(), copter + " second volley");
                game.Until(() => !events.eventCopter.gameObject.activeSelf, copter + " gone");
                Assert.Equal(new[] { 1, 2, 3, 4 }, Row(2));
                Assert.Equal(5000, paid);
                Assert.False(Slot.Freezed());
            }
        }

        [Fact]
        public void SymptomButtonsBringNightTintTheReelsAndShowAndHideTheirOmens()
        {
            using var game = MachineJobsTests.InMachine();
            // Stops the scheduled HandleDayNight calls, so the background colour checked below
            // comes only from the omen buttons.
            M.CancelInvoke("HandleDayNight");
            foreach (var s in new[] { "Bubbles", "GoldFishArc", "Crabs", "Minnows", "GoldCarp" }) Dev(game, "Symptom_" + s);
            Time.timeScale = 20;
            var omens = M.slotGame.symptoms;
            var back = M.slotGame.reelBacks[0];
            game.Run(0.3f);
            Assert.Equal(M.nightColor, M.testBg.color);
            bool[] shown = new bool[5];
            bool tinted = false;
            game.Until(() =>
            {
                // The omens may show at different frames, so shown and tinted only ever turn true.
                // The wait ends once all five have been seen and all are hidden again, after which
                // both colours must be back to white.
                for (int i = 0; i < 5; i++) shown[i] |= omens[i].gameObject.activeSelf;
                tinted |= back.color == omens[0].symptomColor;
                return shown.All(s => s) && omens.All(o => !o.gameObject.activeSelf);
            }, "omens shown and hidden");
            Assert.True(tinted);
            Assert.Equal(Color.white, M.testBg.color);
            Assert.Equal(Color.white, back.color);
        }

        [Fact]
        public void DevSpinLandsOnTheFixedGridAndPays52TimesTheBetAndTestFishSpinsOnce()
        {
            using var game = MachineJobsTests.InMachine();
            int paid = -1, spins = 0;
            Slot.OnPlayingWinsBegin += (a, l, d) => paid = a;
            Slot.OnSpinDone += (w, lines) => spins++;
            game.Press("DmActivityInGame.OnClick_SpinSlot");
            game.Until(() => paid >= 0, "dev spin");
            Assert.Equal(new[] { 1, 3, 1, 3, 0, 0, 6, 6, 0, 0, 0, 0 }, Row(1).Concat(Row(2)).Concat(Row(3)));
            // The fixed grid pays 52 times a bet of 100, which is 5200 in the popup and 5,200 in
            // the gift text.
            Assert.Equal(52 * 100, paid);
            Assert.Equal("5200", Score.popupWinCredit.text);
            game.Until(() => Score.giftText.text == "5,200" && Slot.State == JSlotState.kIdle, "win counted");

            game.Press("DmActivityInGame.OnClick_TestFishCaught");
            // Test fish starts its spin at once, and the two OnSpinDone calls are the dev spin and
            // this one.
            Assert.Equal(JSlotState.kSpinning, Slot.State);
            game.Until(() => Slot.State != JSlotState.kSpinning, "test spin");
            game.Run(4);
            Assert.Equal(2, spins);
        }

        [Fact]
        public void BotsLogInPlayCatchGiftFishLeaveAndLogOutThroughTheServerUntilStopped()
        {
            using var game = new GameFixture();
            game.ReachLobby();
            var alpha = DmAlphaManager.Instance;
            alpha.m_AICount = 3;
            // Sets up three bots with short login and machine-in waits and play spans between 31
            // and 33, at eight times speed.
            alpha.m_AILoninMin = alpha.m_AIMachineInMin = 0.2f;
            alpha.m_AILoginMax = alpha.m_AIMachineInMax = 0.5f;
            alpha.m_AIGamePlayMin = 31;
            alpha.m_AIGamePlayMax = 33;
            Time.timeScale = 8;

            game.Do("key A");
            var bots = Enumerable.Range(1, 3).Select(alpha.FindAlphaNode).ToArray();
            Assert.Equal("dmalpha003", bots[2].m_UserID);
            game.Until(() => bots.All(b => b.m_State == State.AI_PLAY), "bots at machines");
            game.Step();
            Assert.Equal(new[] { "AI_OFFLINE : 0", "AI_LOGIN : 0", "AI_LOBBY : 0", "AI_MACHINE_IN : 0", "AI_PLAY : 3", "AI_MACHINE_OUT : 0" },
                alpha.m_TextInfo.Select(t => t.text));
            var bot = bots[0];
            bool played = false;
            // played latches once the bot has been seen playing with a spin and a gift point. The
            // wait then ends when the bot has left its machine and is no longer in MACHINE_OUT.
            game.Until(() => (played |= bot.m_State == State.AI_PLAY && bot.m_SpinCount > 0 && bot.m_GiftPoint > 0)
                && bot.m_MachineIndex == -1 && bot.m_State != State.AI_MACHINE_OUT, "bets, a gift fish and leaving");
            Assert.True(bot.m_GiftMoney > 0);
            Assert.True(bot.m_GameMoney < 100000 && bot.m_GameMoney > 90000);

            game.Do("key S");
            // S removes the bots, so node 1 is gone, and the node that A makes next is a new
            // object.
            Assert.Null(alpha.FindAlphaNode(1));
            game.Run(0.5f);
            // The span ends at the machine, after its MACHINE_IN reply: a reply still under way would seat the bot again.
            alpha.m_AILogoutMin = 3;
            alpha.m_AILogoutMax = 4;
            game.Do("key A");
            bot = alpha.FindAlphaNode(1);
            Assert.NotSame(bots[0], bot);
            game.Until(() => bot.m_State >= State.AI_LOBBY, "online");
            // The frame its online span ends, the bot has sent its one logout and is offline.
            game.Until(() => bot.m_OnlineTime > bot.m_OnlineInterval, "online span over");
            Assert.Equal(State.AI_OFFLINE, bot.m_State);
            game.Until(() => bot.m_State == State.AI_LOBBY, "online again");
            game.Do("key S");
        }
    }
}
