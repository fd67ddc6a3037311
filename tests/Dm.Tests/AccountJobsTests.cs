/*
 * Runs the game in a GameFixture against its local server and checks the account path: boot and
 * connection, guest and Facebook logins, avatar creation, the spot choice, Escape handling, lobby
 * polling, and the network popup when the server stops or goes silent. Each test owns its fixture
 * through a using declaration, so the fixture is disposed when the test ends. The static helpers
 * post requests to the server to set up accounts and channels before the game asks for them, and
 * they read game state through singletons. Waits go through game.Until with a label that names
 * what is awaited.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace Dm.Tests
{
    // Boot, connect, logins, avatar, spot, connection watch, polling, log out.
    public class AccountJobsTests
    {
        /// <summary>
        /// These are getters, not fields, so each read takes the singleton that exists at that
        /// moment.
        /// </summary>
        static DmRefs Refs { get { return DmRefs.ins_; } }
        static DmUserInfo User { get { return DmAppMgr.ins_.userInfo; } }
        static bool NetworkPopup { get { return ErrorControl.Instance.IsActive; } }

        /// <summary>
        /// Posts UserAutoLogin straight to the server, with the id as both user and device id and
        /// account type 0, so the account exists before the game logs in.
        /// </summary>
        static void Login(GameFixture game, string id, string pw = "")
        {
            game.Post("UserAutoLogin", "p_szID", id, "p_szPW", pw, "p_szDeviceID", id, "p_nAccountType", "0");
        }

        static string Users(GameFixture game, int channel)
        {
            return System.Text.RegularExpressions.Regex.Match(game.Post("ChannelInfo"), "@nChannel" + channel + "\":\"(\\d+)").Groups[1].Value;
        }

        /// <summary>
        /// Posts DM2016, then waits until the login activity is on top and WebProc reports a
        /// connection.
        /// </summary>
        static void Connected(GameFixture game)
        {
            game.Post("DM2016");
            game.Until(() => game.Top == Refs.loginActivity && WebProc.Instance.m_Connected, "connected login screen");
        }

        [Fact]
        public void BootShowsTheIntroThenConnectsAndTheGuestButtonLogsIn()
        {
            using var game = new GameFixture(autoLogin: false);
            game.Run(1.5f);
            Assert.Equal(new[] { "Intro" }, game.Stack);
            Assert.False(WebProc.Instance.m_Connected);
            Connected(game);
            Assert.Equal("http://127.0.0.1:" + game.Server.Port + "/dm2016/php/mp_Ping.php", WebProc.Instance.GetUrl(WebProc.E_URL_TYPE.PING));
            game.Run(1f);
            Assert.Equal(DmLoginState.kConnect, Refs.loginActivity.m_LoginState);
            Assert.Equal(new[] { "Intro", "Login" }, game.Stack);

            // The press sets kNextActivity at once, before any frame runs. The game then reaches
            // avatar creation as a guest whose user id is the device id.
            game.Press("DmActivityLogin.OnClick_LoginGuest");
            Assert.Equal(DmLoginState.kNextActivity, Refs.loginActivity.m_LoginState);
            game.Until(() => game.Top == Refs.selectCharsActivity, "avatar creation");
            Assert.Equal(DmAccountType.kGuest, User.AccountType);
            Assert.Equal(MyUtil.GetAndroidDeviceID(), UserInfo.Instance.m_UserID);
        }

        [Fact]
        public void RefusedGuestLoginReturnsTheLoginScreenToConnect()
        {
            using var game = new GameFixture();
            // The device id is registered first with a password, so the game's own login is
            // expected to be refused. The state passes kNextActivity, falls back to kConnect, and
            // no user name is set.
            Login(game, MyUtil.GetAndroidDeviceID(), "secret");
            game.Until(() => Refs.loginActivity.m_LoginState == DmLoginState.kNextActivity, "login sent");
            game.Until(() => Refs.loginActivity.m_LoginState == DmLoginState.kConnect, "refused login back to connect");
            game.Run(1f);
            Assert.Equal(new[] { "Intro", "Login" }, game.Stack);
            Assert.True(string.IsNullOrEmpty(User.UserName));
        }

        [Fact]
        public void FacebookButtonLogsInWithAccountTypeOne()
        {
            using var game = new GameFixture(autoLogin: false);
            game.Run(0.5f);
            game.Press("DmActivityIntro.InitFacebook");
            Connected(game);
            game.Press("DmActivityLogin.OnClick_LoginFacebook");
            game.Until(() => game.Top == Refs.selectCharsActivity, "avatar creation");
            Assert.Equal(DmAccountType.kFacebook, User.AccountType);
            Assert.False(string.IsNullOrEmpty(DmAppMgr.ins_.resultDictionaryUserId));
            Assert.Equal(DmAppMgr.ins_.resultDictionaryUserId, UserInfo.Instance.m_UserID);
        }

        [Fact]
        public void AvatarCreationShowsEachCharacterAndAnEmptyNameCreatesNothing()
        {
            using var game = new GameFixture();
            var chars = Refs.selectCharsActivity;
            game.Until(() => game.Top == chars, "avatar creation");
            // Each character fills the labels from its index: character 3 shows 23 and Job 3, and
            // the preview shows that female avatar's first underwear sheet.
            for (int i = 0; i < 8; i++)
            {
                game.Press("DmActivitySelectChars.OnClick_SelectChar" + i);
                Assert.Equal((20 + i).ToString(), chars.charInfoLabels[0].text);
                Assert.Equal("Job " + i, chars.charInfoLabels[1].text);
                Assert.Same(DmAppMgr.ins_.femaleAvatars[i].underwearSheets[0], chars.preview.container.sprite2D);
            }
            float y = chars.scrollView.transform.localPosition.y;
            game.Press("DmActivitySelectChars.OnClick_DownArrow");
            Assert.NotEqual(y, chars.scrollView.transform.localPosition.y);

            game.Type("DmActivitySelectChars.userNameInput", " {}; ");
            game.Press("DmActivitySelectChars.OnClick_CreateChar");
            Assert.Equal(chars, game.Top);
            Assert.Empty(User.Avatars);

            // The expected name shows the cleaning: spaces and braces are dropped, which leaves
            // the thirteen letters AnnabelLeePoe, and only the first ten are kept. Type 7 is the
            // last character the loop pressed.
            game.Type("DmActivitySelectChars.userNameInput", "  Annabel{Lee}Poe ");
            game.Press("DmActivitySelectChars.OnClick_CreateChar");
            Assert.Equal(Refs.selectSpotActivity, game.Top);
            Assert.Equal("AnnabelLee", User.UserName);
            Assert.Equal(7, User.AvatarType);
        }

        [Fact]
        public void KnownAccountSkipsCreationChoosesASpotAndEscapeInTheLobbyLogsOut()
        {
            using var game = new GameFixture();
            string id = MyUtil.GetAndroidDeviceID();
            Login(game, id);
            // The device's account gets the avatar Kim of type 3 on the server, and a second
            // account takes channel 3, so that channel counts one user before the game arrives.
            game.Post("AvatarCreate", "p_szID", id, "p_nAvatarType", "3", "p_nCostumeType", "0", "p_szUserName", "Kim");
            Login(game, "other");
            game.Post("ChannelSelect", "p_szID", "other", "p_nChannelID", "3");

            var spot = Refs.selectSpotActivity;
            game.Until(() => game.Top == spot, "spot choice");
            Assert.Equal(new[] { "Intro", "Login", "SelectSpot" }, game.Stack);
            Assert.Equal("Kim", User.UserName);
            Assert.Equal(3, User.AvatarType);
            game.Until(() => spot.spotStates[2].text == "1 / 3000", "channel counts");
            Assert.Equal("0 / 3000", spot.spotStates[0].text);

            game.Press("DmActivitySelectSpot.OnClick_Spot2");
            game.Press("DmActivitySelectSpot.OnClick_ConfirmSpot");
            Assert.Equal(Refs.lobbyActivity, game.Top);
            // Spot index 2 stands for channel 3, so confirming it raises that channel's server
            // count to 2. Escape in the lobby later quits and drops the count back to 1.
            Assert.Equal(3, WebProc.Instance.CHANNEL_SELECT_ID);
            game.Until(() => Users(game, 3) == "2", "channel selected on the server");
            game.Run(1f);

            game.Do("key Escape");
            Assert.True(Application.isQuitting);
            game.Until(() => Users(game, 3) == "1", "logged out on the server");
        }

        [Fact]
        public void EscapeThatClosesAPopupOrLeavesAMachineKeepsTheLobby()
        {
            using var game = new GameFixture();
            game.ReachLobby();
            var lobby = Refs.lobbyActivity;
            // Each phase presses Escape a different number of frames after the popup opens, then
            // steps the rest of 18; phase 3 steps 3 frames, presses Escape, then steps 15. At each
            // of these points Escape must close the popup without quitting.
            for (int phase = 0; phase < 5; phase++)
            {
                game.Press("DmActivityLobby.OnClick_Option");
                Assert.Equal(Refs.settingsPopup, game.Top);
                game.Step(phase);
                game.Do("key Escape");
                game.Step(18 - phase);
                Assert.Equal(lobby, game.Top);
                Assert.False(Application.isQuitting, "phase " + phase);
            }
            game.Press("\"MachineItem 0\"");
            game.Run(0.5f);
            // If the bet popup is not up half a second after the first press, the item is pressed
            // again.
            if (game.Top != Refs.betPopup) game.Press("\"MachineItem 0\"");
            game.Until(() => game.Top == Refs.betPopup, "bet popup");
            game.Press("DmPopupBetSettings.OnClick_Start");
            game.Until(() => Refs.inGameActivity.gameObject.activeInHierarchy, "machine");
            game.Run(0.5f);
            // Escape in a machine leaves it for the lobby with no current module; only a second
            // Escape quits.
            game.Do("key Escape");
            game.Run(0.5f);
            Assert.Equal(-1, DmGameMgr.ins_.GetCurrentModuleIndex());
            Assert.Equal(lobby, game.Top);
            Assert.True(lobby.isCurrentActive && lobby.gameObject.activeInHierarchy);
            Assert.False(Application.isQuitting);

            game.Do("key Escape");
            Assert.True(Application.isQuitting);
        }

        [Fact]
        public void EscapeOnTheLastActivityQuits()
        {
            using var game = new GameFixture(autoLogin: false);
            Connected(game);
            // The first Escape pops the login screen back to the intro, and the second quits.
            game.Do("key Escape");
            game.Run(0.3f);
            Assert.Equal(new[] { "Intro" }, game.Stack);
            Assert.False(Application.isQuitting);
            game.Do("key Escape");
            game.Run(0.3f);
            Assert.True(Application.isQuitting);
        }

        [Fact]
        public void LobbyPollsTheJackpotAndTheShaftRatio()
        {
            using var game = new GameFixture();
            game.ReachLobby();
            game.Until(() => DmAppMgr.ins_.jackpotMoney == 1000000 && DmAppMgr.ins_.shaftRatio == 95f, "values sent at login");
            WebProc.Instance.GetComponent<www_ShaftRatio>().m_NextTime = 2f;
            game.Server.Jackpot = 1234567;
            game.Server.ShaftRatio = 80f;
            var display = Refs.lobbyActivity.jackpotDisplay;
            // The digits are stored last digit first: the active sprites, reversed and each turned
            // into its index in numberSources, must spell 1234567.
            game.Until(() => DmAppMgr.ins_.jackpotMoney == 1234567 && DmAppMgr.ins_.shaftRatio == 80f && string.Concat(display.numberSprites
                .Where(s => s.gameObject.activeSelf).Reverse().Select(s => System.Array.IndexOf(display.numberSources, s.sprite2D))) == "1234567", "polled values shown");
        }

        [Fact]
        public void StoppedServerShowsTheNetworkPopupAndItStays()
        {
            using var game = new GameFixture(autoLogin: false);
            Connected(game);
            game.Run(6f);
            Assert.False(NetworkPopup);
            game.Server.Stop();
            game.Speed = 10;
            game.Run(10.5f);
            // Once shown, the popup must stay up for each of the next 700 frames.
            for (int i = 0; i < 700; i++, game.Step()) Assert.True(NetworkPopup);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ServerStoppedInAMachineShowsTheNetworkPopupAndReturnsToTheLobby(bool quitPopupOpen)
        {
            using var game = MachineJobsTests.InMachine();
            Assert.False(Refs.lobbyActivity.gameObject.activeSelf);
            var quitPopup = Refs.inGameActivity.quitMachinePopup;
            if (quitPopupOpen)
            {
                // With a spin counted, Close is expected to put the quit popup on top.
                DmGameMgr.ins_.GetGameModule(0).spinIndicator.IncreaseSpinCount();
                game.Press("DmActivityInGame.OnClick_Close");
                Assert.Equal(quitPopup, game.Top);
            }
            game.Server.Stop();
            game.Speed = 10;
            game.Until(() => NetworkPopup, "network popup");
            Assert.Equal(-1, DmGameMgr.ins_.GetCurrentModuleIndex());
            Assert.Equal(Refs.lobbyActivity, game.Top);
            Assert.True(Refs.lobbyActivity.gameObject.activeSelf);
            Assert.False(quitPopup.gameObject.activeSelf);
        }

        [Fact]
        public void SilentServerShowsTheNetworkPopupAfterTenSecondsAndDisconnects()
        {
            using var game = new GameFixture(autoLogin: false);
            Connected(game);
            game.Run(6f);
            game.Server.Stop();
            // Listens on the stopped server's port but never accepts, so requests reach the port
            // and no answer comes back.
            var silent = new TcpListener(IPAddress.Loopback, game.Server.Port);
            silent.Start();
            game.Speed = 10;
            try
            {
                // At 4.5 seconds the popup must not be up yet. It comes later, with the connection
                // flag cleared.
                game.Run(4.5f);
                Assert.False(NetworkPopup);
                game.Until(() => NetworkPopup, "network popup");
                Assert.False(WebProc.Instance.m_Connected);
            }
            finally { silent.Stop(); }
        }
    }
}
