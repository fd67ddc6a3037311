/*
 * Lobby tests that drive the whole game through GameFixture. Each test builds the scene against
 * the in-process server, boots a guest to the lobby, presses controls by name, and waits for
 * changes on the activity stack or the display. A second account's actions are posted straight to
 * the server, so the lobby learns of them only through its own requests or polling. Pacing starts
 * at real time until the connection is made, then runs three times faster. Each fixture is
 * disposed with using, which resets the engine, stops the server and deletes the prefs file.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

namespace Dm.Tests
{
    public class LobbyJobsTests
    {
        static DmRefs Refs { get { return DmRefs.ins_; } }
        static DmActivityLobby Lobby { get { return DmRefs.ins_.lobbyActivity; } }

        // Another account takes a machine of channel 1 (spot 0).
        static void RivalTakes(GameFixture game, int machine)
        {
            // The rival must be logged in before MachineIn is accepted.
            game.Post("UserAutoLogin", "p_szID", "rival", "p_szPW", "", "p_nAccountType", "0");
            // A reply without nResult 0 means the rival did not get the machine.
            Assert.Contains("\"nResult\":\"0\"", game.Post("MachineIn", "p_nChannelID", "1", "p_szID", "rival", "p_nMachineIndex", machine.ToString(), "p_nBetMoney", "10"));
        }

        // Real-time pace until connected: the ping watch counts game time from the start, a late connect trips it.
        static void Connect(GameFixture game)
        {
            game.Until(() => WebProc.Instance.m_Connected, "connected");
            game.Speed = 3;
        }

        // The lobby, once its Start has listed the machines and preselected machine 1.
        static GameFixture InLobby()
        {
            var game = new GameFixture { Speed = 1 };
            Connect(game);
            game.ReachLobby();
            // Sprite 3 holds the last digit of the shown machine number, and source 1 means
            // machine 1, which is item 0.
            game.Until(() => Lobby.machineNumberSprites[3].sprite2D == Lobby.machineNumberSources[1], "machine 1 preselected");
            return game;
        }

        /// <summary>
        /// Items are named with zero-based indices, while the lobby shows n + 1.
        /// </summary>
        static DmMachine Item(int n) { return JTools.FindChildByName(Lobby.machineAll, "MachineItem " + n).GetComponent<DmMachine>(); }

        // Presses machine n until its statistics show (unless it was selected), then again: its bet popup opens, or not.
        static void OpenBet(GameFixture game, int n, bool opens = true)
        {
            // The quotes keep the space in the item name inside one command argument.
            game.Press("\"MachineItem " + n + "\"");
            // Only the last digit is compared. For n = 7 it is 8, and for n = 9 it is (10) % 10 =
            // 0.
            game.Until(() => Lobby.machineNumberSprites[3].sprite2D == Lobby.machineNumberSources[(n + 1) % 10], "machine " + (n + 1) + " shown");
            // If the first press already opened the popup, the lobby is no longer on top and the
            // second press is skipped.
            if (game.Top == Lobby) game.Press("\"MachineItem " + n + "\"");
            if (opens) game.Until(() => game.Top == Refs.betPopup, "bet popup");
            else { game.Run(2); Assert.Equal(Lobby, game.Top); }
        }

        /// <summary>
        /// Passing true to GetComponentsInChildren includes inactive objects, so muting is checked
        /// on every source.
        /// </summary>
        static IEnumerable<AudioSource> Sources() { return GameObjectManager.GetRoots().SelectMany(r => r.GetComponentsInChildren<AudioSource>(true)); }

        [Fact]
        public void MachineListMarksRunningMachinesAndPagesStopAtTheEnds()
        {
            using var game = InLobby();
            RivalTakes(game, 7);
            // Item 7 is machine 8. The lobby sees the rival only after its next poll.
            game.Until(() => Item(7).isRunning, "machine 8 running (7 s poll)");
            Assert.True(Item(7).GetComponent<Animator>().GetBool("Run"));
            Assert.False(Item(8).isRunning);
            Assert.False(Item(8).GetComponent<Animator>().GetBool("Run"));

            var scroll = Lobby.scrollView.transform;
            // Left on the first page stays at 0.
            game.Press("DmActivityLobby.OnClick_Left");
            game.Run(1);
            Assert.Equal(0f, scroll.localPosition.x);
            for (int i = 0; i < 6; i++) game.Press("DmActivityLobby.OnClick_Right");
            game.Run(2);
            // Six presses stop at -2000, and one press back gives -1500, so a page is 500 units
            // wide and there are five pages (0 down to -2000).
            Assert.Equal(-2000f, scroll.localPosition.x);
            game.Press("DmActivityLobby.OnClick_Left");
            game.Run(2);
            Assert.Equal(-1500f, scroll.localPosition.x);
        }

        [Fact]
        public void FirstPressShowsTheMachineStatisticsAndAHeldMachineDoesNotOpen()
        {
            using var game = InLobby();
            RivalTakes(game, 7);
            // The rival plays 2,000 and wins 5,000 in gifts on machine index 7.
            game.Post("ModulePlayMoneyChange", "p_nChannelID", "1", "p_szID", "rival", "p_nType", "0", "p_nModuleIndex", "0", "p_nMachineIndex", "7", "p_nMoneyChange", "-2000");
            game.Post("ModuleGiftMoneyChange", "p_nChannelID", "1", "p_szID", "rival", "p_nType", "1", "p_nModuleIndex", "0", "p_nMachineIndex", "7", "p_nMoneyChange", "5000");

            game.Press("\"MachineItem 7\"");
            game.Until(() => Lobby.today[1].text == "1", "statistics of machine 8");
            // 5,000 / 2,000 gives 250.0%, and 10 is the rival's bet from MachineIn.
            Assert.Equal(new[] { "250.0%", "1", "10", "5,000", "0" }, Lobby.today.Select(l => l.text));
            Assert.Equal(new[] { "0.0%", "0", "0", "0", "0" }, Lobby.yesterday.Select(l => l.text));
            // The four digits read 0008 for machine index 7.
            Assert.Equal(new[] { 0, 0, 0, 8 }.Select(d => Lobby.machineNumberSources[d]), Lobby.machineNumberSprites.Select(s => s.sprite2D));
            Assert.Equal("rival", DmAppMgr.ins_.machineStats[7].UserID);
            Assert.Equal(Lobby, game.Top);

            // A machine held by another account shows its statistics but never opens the bet
            // popup.
            OpenBet(game, 7, false);
            Assert.False(Refs.inGameActivity.gameObject.activeSelf);

            // The last machine of the statistics table (number 3000).
            RivalTakes(game, 2999);
            // The request asks the server directly about index 2999, the table's last entry.
            WebProc.Instance.GetComponent<www_MachineInfo>().SendMsg(WebProc.E_URL_TYPE.MACHINE_INFO, 1, 2999);
            game.Until(() => DmAppMgr.ins_.machineStats[2999].UserID == "rival", "statistics of machine 3000", 5);
            // The first digit of 3000 is 3.
            Assert.Equal(Lobby.machineNumberSources[3], Lobby.machineNumberSprites[0].sprite2D);
        }

        [Fact]
        public void BetPopupStartEntersTheMachineWithTheChosenBet()
        {
            using var game = InLobby();
            var module = DmGameMgr.ins_.GetGameModule(0);

            // Taken by another account while the popup is open: the server refuses, the popup closes.
            OpenBet(game, 4);
            RivalTakes(game, 4);
            game.Press("DmPopupBetSettings.OnClick_Start");
            game.Until(() => game.Top == Lobby, "refused machine in");
            game.Run(1);
            // -1 means module 0 holds no machine.
            Assert.Equal(-1, module.machineIndex);
            Assert.True(Lobby.gameObject.activeSelf);

            OpenBet(game, 3);
            game.Press("DmPopupBetSettings.OnClick_Bet0");
            Assert.Equal("Coin Unit : 1$", Refs.betPopup.currentBetText.text);
            game.Press("DmPopupBetSettings.OnClick_Bet1");
            // Bet0 selects 1 and Bet1 selects 10, and the label follows each press.
            Assert.Equal("Coin Unit : 10$", Refs.betPopup.currentBetText.text);
            game.Press("DmPopupBetSettings.OnClick_Start");
            game.Until(() => module.machineIndex == 3, "in game");
            Assert.Equal(0, DmGameMgr.ins_.GetCurrentModuleIndex());
            Assert.Equal(10, module.GameStatus.machineBet);
            Assert.Equal(10, module.slot.slotCredits.machineBet);
            Assert.True(Refs.inGameActivity.gameObject.activeSelf);
            Assert.False(Lobby.gameObject.activeSelf);
            // Index 3 is labelled 0004.
            Assert.Equal("0004", Refs.inGameActivity.machineButtonLabels1[0].text);
            // The in-game screen is shown and the lobby hidden, yet the lobby remains the top
            // activity.
            Assert.Equal(Lobby, game.Top);
        }

        [Fact]
        public void MyMachineReturnsToARunningMachineAndAFourthDoesNotOpen()
        {
            using var game = InLobby();
            var mgr = DmGameMgr.ins_;
            for (int n = 0; n < 3; n++)
            {
                OpenBet(game, n);
                game.Press("DmPopupBetSettings.OnClick_Start");
                // Machine n opens in module n.
                game.Until(() => mgr.GetGameModule(n).machineIndex == n, "machine " + (n + 1));
                game.Press("DmGameModuleUI.OnClick_InsertChips");
                game.Press("DmActivityInGame.OnClick_ToLobby");
                Assert.True(Lobby.gameObject.activeSelf);
            }
            Assert.Equal(new[] { "0001", "0002", "0003" }, Lobby.myMachineLabels.Select(l => l.text));
            // Each of the three machines took 10,000 in chips, so 100,000 − 3 × 10,000 = 70,000.
            Assert.Equal("70,000", Lobby.gameMoneyText.text);
            // Sorted on return: 7 to 15 idle machines take the first slots, the player's own come after, marked.
            Assert.Equal(new Vector3(-500, 0, 0), Item(3).transform.localPosition);
            // The player's machines have moved down to y ≤ -100 and have their sprite turned off,
            // while machine 4 keeps its sprite.
            Assert.All(new[] { 0, 1, 2 }, n => Assert.True(Item(n).transform.localPosition.y <= -100 && !Item(n).GetComponent<UI2DSprite>().enabled));
            Assert.True(Item(3).GetComponent<UI2DSprite>().enabled);
            // A fourth machine is refused.
            OpenBet(game, 9, false);

            // MyMachine1 switches straight to module 1 without a bet popup, and that module holds
            // the 10,000 inserted earlier.
            game.Press("DmActivityLobby.OnClick_MyMachine1");
            Assert.Equal(1, mgr.GetCurrentModuleIndex());
            Assert.Equal(1, mgr.GetCurrentGameModule().machineIndex);
            Assert.Equal(10000, mgr.GetCurrentGameModule().GameStatus.playMoney);
            Assert.False(Lobby.gameObject.activeSelf);
            // Machine2 switches from inside the game to module 2.
            game.Press("DmActivityInGame.OnClick_Machine2");
            Assert.Equal(2, mgr.GetCurrentModuleIndex());
            Assert.Equal(2, mgr.GetCurrentGameModule().machineIndex);
        }

        [Fact]
        public void ExchangeMovesGiftToGameMoneyOnBothSidesAndRefusesBadAmounts()
        {
            using var game = new GameFixture { Speed = 1 };
            // Using the device ID as the login lets the direct posts change the game's own account
            // before it connects.
            string id = MyUtil.GetAndroidDeviceID();
            game.Post("UserAutoLogin", "p_szID", id, "p_szPW", "", "p_nAccountType", "0");
            game.Post("GiftMoneyChange", "p_szID", id, "p_nMoneyChange", "5000");
            Connect(game);
            game.ReachLobby();
            Assert.Equal("5,000", Lobby.giftMoneyText.text);
            // Posting a change of zero reads both balances without altering them.
            string Server() { return game.Post("GameMoneyChange", "p_szID", id, "p_nMoneyChange", "0") + game.Post("GiftMoneyChange", "p_szID", id, "p_nMoneyChange", "0"); }

            var console = System.Console.Out;
            var log = new System.IO.StringWriter();
            // Only 1200 succeeds: 100,000 + 1,200 = 101,200 and 5,000 − 1,200 = 3,800. The amounts
            // 0, 3801 (more than the 3,800 left), abc and empty must leave both sides as they are.
            foreach (string amount in new[] { "1200", "0", "3801", "abc", "" })
            {
                game.Press("DmActivityLobby.OnClick_ExchangeGift");
                Assert.Equal(Refs.exchangePopup, game.Top);
                game.Type("DmPopupExchange.moneyInput", amount);
                // Console output is captured only around the OK press, and the writer is restored
                // even if the press throws.
                System.Console.SetOut(log);
                try { game.Press("DmPopupExchange.OnClick_Ok"); }
                finally { System.Console.SetOut(console); }
                Assert.DoesNotContain(" threw ", log.ToString());
                // The popup closes whether the amount was taken or refused.
                Assert.Equal(Lobby, game.Top);
                game.Run(1);
                Assert.Equal("101,200", Lobby.gameMoneyText.text);
                Assert.Equal("3,800", Lobby.giftMoneyText.text);
                Assert.Contains("\"@Point\":\"101200\"", Server());
                Assert.Contains("\"@Gift\":\"3800\"", Server());
            }
        }

        [Fact]
        public void SoundOffMutesEverySourceAndIsRestoredAtTheNextStart()
        {
            using var game = InLobby();
            var settings = Refs.settingsPopup;
            game.Press("DmActivityLobby.OnClick_Option");
            Assert.True(settings.soundOn.activeSelf);
            game.Press("DmPopupSettings.OnClick_SoundOnOff");
            Assert.True(settings.soundOff.activeSelf);
            // Every source is muted, including inactive ones.
            Assert.All(Sources(), a => Assert.True(a.mute, a.name));
            game.Press("DmPopupSettings.OnClick_SoundOnOff");
            Assert.True(settings.soundOn.activeSelf);
            // On: the lobby's sources sound again; the machines' stay muted while in the lobby.
            Assert.All(Sources(), a => Assert.Equal(a.gameObject.GetComponentsInParent<DmGameModule>(true).Length + a.gameObject.GetComponentsInParent<DmGameModuleUI>(true).Length == 0, !a.mute));
            game.Press("DmPopupSettings.OnClick_Close");
            Assert.Equal(Lobby, game.Top);

            game.Press("DmActivityLobby.OnClick_Option");
            game.Press("DmPopupSettings.OnClick_SoundOnOff");
            // Confirm follows a second switch to off, which is what the restart below must find in
            // the prefs file.
            game.Press("DmPopupSettings.OnClick_Confirm");
            Assert.Equal(Lobby, game.Top);

            // The next start: a new scene with the same prefs file.
            Engine.Reset();
            PlayerPrefs.path = game.PrefsPath;
            Play.Scene.Build("http://127.0.0.1:" + game.Server.Port);
            game.Until(() => game.Top == Refs.loginActivity, "login screen");
            Assert.Equal(0, DmAppMgr.ins_.userInfo.SoundEnabled);
            // Every source is already muted at the login screen.
            Assert.All(Sources(), a => Assert.True(a.mute, a.name));
        }

        [Fact]
        public void TopUsersPopupOpensAndCloses()
        {
            using var game = InLobby();
            game.Press("DmActivityLobby.OnClick_TopPlayers");
            Assert.Equal(Refs.topUsersPopup, game.Top);
            Assert.True(Refs.topUsersPopup.gameObject.activeSelf);
            // The popup on top leaves the lobby no longer current.
            Assert.False(Lobby.isCurrentActive);
            game.Press("DmPopupTopUsers.OnClick_Close");
            Assert.Equal(Lobby, game.Top);
            Assert.False(Refs.topUsersPopup.gameObject.activeSelf);
            // Closing the popup hides it and makes the lobby current again.
            Assert.True(Lobby.isCurrentActive);
        }
    }
}
