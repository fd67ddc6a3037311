/*
 * Drives a fresh game from its first frame to the lobby as a new guest. After each step it checks
 * the screen stack, the web connection, the name and the chosen avatar and channel. GameFixture
 * steps the engine and presses handlers by name, so each check relies on the step before it having
 * landed.
 */
using Xunit;

namespace Dm.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGuestGoesFromIntroThroughAvatarAndSpotToTheLobby()
        {
            using var game = new GameFixture();
            var refs = DmRefs.ins_;
            game.Step();
            Assert.Equal(new[] { "Intro" }, game.Stack);
            // On the first frame the connection is still down; it is up by the time avatar
            // creation is shown.
            Assert.False(WebProc.Instance.m_Connected);

            game.Until(() => game.Top == refs.loginActivity, "login screen");
            game.Until(() => game.Top == refs.selectCharsActivity, "avatar creation");
            Assert.True(WebProc.Instance.m_Connected);
            Assert.Equal(new[] { "Intro", "Login", "SelectChars" }, game.Stack);
            // Earlier screens stay listed on the stack but are deactivated when a new one is
            // pushed.
            Assert.False(refs.loginActivity.gameObject.activeSelf);

            game.Press("DmActivitySelectChars.OnClick_SelectChar2");
            // Picking the second character fills the first info label at once; the same choice
            // later reads back as AvatarType 2.
            Assert.Equal("22", refs.selectCharsActivity.charInfoLabels[0].text);
            game.Type("DmActivitySelectChars.userNameInput", "Mina");
            game.Press("DmActivitySelectChars.OnClick_CreateChar");
            Assert.Equal(refs.selectSpotActivity, game.Top);
            game.Until(() => refs.selectSpotActivity.spotStates[0].text == "0 / 3000", "channel counts");

            game.Press("DmActivitySelectSpot.OnClick_Spot1");
            game.Press("DmActivitySelectSpot.OnClick_ConfirmSpot");
            Assert.Equal(new[] { "Intro", "Login", "SelectChars", "SelectSpot", "Lobby" }, game.Stack);
            game.Until(() => refs.lobbyActivity.gameMoneyText.text == "100,000", "lobby money");
            // Pressing Spot1 leaves channel id 2 selected on the web side.
            Assert.Equal(2, WebProc.Instance.CHANNEL_SELECT_ID);
            Assert.Equal("Mina", refs.lobbyActivity.userNameLabel.text);
            Assert.Equal(2, DmAppMgr.ins_.userInfo.AvatarType);
            Assert.Contains("/UI Root/Lobby/userNameLabel: Mina", game.Screen());
            Assert.False(refs.selectSpotActivity.gameObject.activeSelf);
        }
    }
}
