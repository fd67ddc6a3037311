/*
 * Exercises the store screen reached from the lobby, in six tests: its tabs and price labels,
 * outfits tried on the turning preview, buying a costume through the purchase popup, the chips and
 * coupon popup, changing avatar from the store or the profile, the profile's avatar list, and the
 * gift popup. Every test starts from InStore, which builds a fresh fixture, reaches the lobby with
 * avatar type 2 and opens the store. That is why sprite checks compare against that avatar's
 * sheets. Results are read back from the DmRefs screens and the DmAppMgr user info, not from
 * return values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Dm.Tests
{
    public class StoreJobsTests
    {
        /// <summary>
        /// Shortcut to the shared screen references that every assertion reads.
        /// </summary>
        static DmRefs Refs { get { return DmRefs.ins_; } }
        /// <summary>
        /// Female avatar data by avatar type: type 2 is what InStore creates, and types 5 and 1 are
        /// picked in later tests.
        /// </summary>
        static DmAvatarInventoryData Avatar(int type) { return DmAppMgr.ins_.femaleAvatars[type]; }

        /// <summary>
        /// The fixture is returned undisposed, so the caller owns it and disposes it with using; it
        /// reaches the lobby as avatar type 2.
        /// </summary>
        static GameFixture InStore(string name = "Mina")
        {
            var game = new GameFixture();
            game.ReachLobby(name, 2);
            game.Press("DmActivityLobby.OnClick_Store");
            Assert.Equal(Refs.storeActivity, game.Top);
            return game;
        }

        /// <summary>
        /// Visibility of each tab's content, in order, so a tab switch is checked as an array with
        /// one true entry.
        /// </summary>
        static bool[] Tabs(GameObject[] tabs) { return tabs.Select(t => t.activeSelf).ToArray(); }

        [Fact]
        public void StoreShowsTabsClothesWithTheirPricesTriesOutfitsAndTurnsThePreview()
        {
            using var game = InStore();
            var store = Refs.storeActivity;
            // A local function, so each check reads the sprite the preview shows at that moment.
            Sprite Shown() => store.preview.container.sprite2D;
            Assert.Equal(new[] { true, false, false }, Tabs(store.tabContents));
            Assert.Equal("Mina", store.nickNameText.text);
            Assert.Equal("100,000", store.gameMoney.text);
            // Slot i shows clothes[i + 1], so slot 0 holds costume 1.
            for (int i = 0; i < 3; i++) Assert.Same(Avatar(2).clothes[i + 1], store.clothSprites[i].sprite2D);
            // costume n is clothes[n], priced priceClothes[n] as the purchase charges it
            Assert.Equal(new[] { "1,000 CHIPS", "2,000 CHIPS", "3,000 CHIPS" }, store.priceLabels.Select(l => l.text));

            game.Press("DmActivityStore.OnClick_Expendable");
            Assert.Equal(new[] { false, true, false }, Tabs(store.tabContents));
            // In the expendable tab, slot 1 previews the avatar's underwear sheet rather than a
            // costume.
            game.Press("DmActivityStore.OnClick_Slot1");
            Assert.Same(Avatar(2).underwearSheets[0], Shown());
            game.Press("DmActivityStore.OnClick_Jewelry");
            Assert.Equal(new[] { false, false, true }, Tabs(store.tabContents));

            game.Press("DmActivityStore.OnClick_Clothes");
            // Clothes slots use puton sheets one number higher (Slot1 uses sheet 2, Slot2 sheet 3,
            // Slot0 sheet 1), each starting at frame 0.
            game.Press("DmActivityStore.OnClick_Slot1");
            Assert.Same(Avatar(2).putonSheets2[0], Shown());
            game.Press("DmActivityStore.OnClick_Slot2");
            Assert.Same(Avatar(2).putonSheets3[0], Shown());
            game.Press("DmActivityStore.OnClick_Slot0");
            Assert.Same(Avatar(2).putonSheets1[0], Shown());

            // A drag of -50 followed by 10 frames leaves the preview on frame 10; a drag of 300
            // followed by 35 frames leaves it on frame 14.
            game.Do("drag -50");
            game.Step(10);
            Assert.Same(Avatar(2).putonSheets1[10], Shown());
            game.Do("drag 300");
            game.Step(35);
            Assert.Same(Avatar(2).putonSheets1[14], Shown());
            // A flick of 500 pixels in one frame turns 100 frames back: 14 - 100 wraps to 10.
            var preview = store.preview;
            // The x is the midpoint of minXWeight and maxXWeight times the resolution height:
            // weights 0.2 and 0.6 on a height of 1080 give 432. The y is mid screen.
            Engine.Drag(new Vector2(Screen.currentResolution.height * (preview.minXWeight + preview.maxXWeight) / 2f, Screen.height / 2f), 500, 1);
            game.Step(3);
            Assert.Same(Avatar(2).putonSheets1[10], Shown());
        }

        [Fact]
        public void BuyingACostumeChargesItsPriceInStoreLobbyAndServerWearsItAndRefreshesTheStore()
        {
            using var game = InStore();
            var store = Refs.storeActivity;
            // Buy opens the purchase popup with femaleCostumeItems[2] active and index 0 hidden
            // for this avatar.
            game.Press("DmActivityStore.OnClick_Buy");
            Assert.Equal(Refs.iapPopup, game.Top);
            Assert.True(Refs.iapPopup.femaleCostumeItems[2].activeSelf);
            Assert.False(Refs.iapPopup.femaleCostumeItems[0].activeSelf);

            // The button is pressed by its quoted label. Buying costume 3 sets CostumeType 3 and
            // charges 3,000, so 100,000 drops to 97,000; the preview switches to sheet 3.
            game.Press("\"Buy Costume 3\"");
            Assert.Equal(3, DmAppMgr.ins_.userInfo.CostumeType);
            Assert.Equal(Refs.messagePopup, game.Top);
            Assert.Equal("97,000", store.gameMoney.text);
            Assert.Same(Avatar(2).putonSheets3[0], store.preview.container.sprite2D);
            // Posts a money change of 0 so the reply reports the balance without changing it, and
            // retries until the server shows 97000.
            game.Until(() => game.Post("GameMoneyChange", "p_szID", UserInfo.Instance.m_UserID, "p_nMoneyChange", "0").Contains("\"@Point\":\"97000\""), "server balance");

            // Closing the message, the purchase popup and the store, in that order from the top,
            // returns to the lobby, whose money label then catches up with the charge.
            game.Press("DmPopupMessages.OnClick_Close");
            game.Press("DmPopupIAP.OnClick_Close");
            game.Press("DmActivityStore.OnClick_Close");
            Assert.Equal(Refs.lobbyActivity, game.Top);
            game.Until(() => Refs.lobbyActivity.gameMoneyText.text == "97,000", "lobby money");
        }

        [Fact]
        public void ChipsAndCouponButtonsOpenTheirTabsAndItsButtonsLogOrClose()
        {
            using var game = InStore();
            var popup = Refs.iapAllPopup;
            game.Press("DmActivityStore.OnClick_BuyChips");
            Assert.Equal(popup, game.Top);
            Assert.Equal(new[] { true, false }, Tabs(popup.tabContents));
            game.Press("DmPopupIAPAll.SetTabCoupon");
            Assert.Equal(new[] { false, true }, Tabs(popup.tabContents));
            game.Press("DmPopupIAPAll.SetTabIAP");
            Assert.Equal(new[] { true, false }, Tabs(popup.tabContents));
            // Purchase 3 changes nothing visible: the popup stays on top and the store's money is
            // unchanged.
            game.Press("DmPopupIAPAll.OnClick_Purchase 3");
            Assert.Equal(popup, game.Top);
            Assert.Equal("100,000", Refs.storeActivity.gameMoney.text);
            // Submitting a coupon closes the popup and brings the store back as the active screen.
            game.Press("DmPopupIAPAll.SubmitCouponCode");
            Assert.Equal(Refs.storeActivity, game.Top);
            Assert.True(Refs.storeActivity.isCurrentActive);

            game.Press("DmActivityStore.OnClick_Coupon");
            Assert.Equal(new[] { false, true }, Tabs(popup.tabContents));
            game.Press("DmPopupIAPAll.OnClick_Close");
            Assert.Equal(Refs.storeActivity, game.Top);
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void ChangingAvatarReturnsToTheStoreOrToTheProfileWhichPrefillsTheName()
        {
            using var game = InStore();
            var chars = Refs.selectCharsActivity;
            // Preset so the test can show that coming from the store keeps whatever the name input
            // already held.
            chars.userNameInput.text = "Old";
            game.Press("DmActivityStore.OnClick_ChangeAvatar");
            Assert.Equal(chars, game.Top);
            // Reached from the store, the avatar screen shows its back button.
            Assert.True(chars.m_BackButton.gameObject.activeSelf);
            Assert.Equal("Old", chars.userNameInput.text);
            game.Press("DmActivitySelectChars.OnClick_SelectChar5");
            game.Type("DmActivitySelectChars.userNameInput", "Lena");
            game.Press("DmActivitySelectChars.OnClick_CreateChar");
            // Creating the avatar returns to the screen that opened it, not to spot selection as
            // it does for a new guest, and renames both store and lobby.
            Assert.Equal(Refs.storeActivity, game.Top);
            Assert.Equal("Lena", Refs.storeActivity.nickNameText.text);
            Assert.Equal("Lena", Refs.lobbyActivity.userNameLabel.text);
            Assert.Equal(5, DmAppMgr.ins_.userInfo.AvatarType);

            game.Press("DmActivityStore.OnClick_Profile");
            game.Press("DmActProfile.OnClick_Avatar");
            Assert.Equal(chars, game.Top);
            // Opened from the profile, the name input is prefilled with the current name.
            Assert.Equal("Lena", chars.userNameInput.text);
            game.Press("DmActivitySelectChars.OnClick_SelectChar1");
            game.Type("DmActivitySelectChars.userNameInput", "Ona");
            game.Press("DmActivitySelectChars.OnClick_CreateChar");
            Assert.Equal(Refs.profileActivity, game.Top);
            Assert.Equal("Ona", Refs.profileActivity.userName.text);
            // The avatar screen is not pushed again: SelectChars is still listed once, in its
            // first place.
            Assert.Equal(new[] { "Intro", "Login", "SelectChars", "SelectSpot", "Lobby", "Store", "Profile" }, game.Stack);
        }

        [Fact]
        public void ProfileListsOwnedAvatarsAndPressingOneSelectsItUntilLeft()
        {
            using var game = InStore();
            game.Press("DmActivityStore.OnClick_ChangeAvatar");
            game.Press("DmActivitySelectChars.OnClick_SelectChar5");
            game.Type("DmActivitySelectChars.userNameInput", "Lena");
            game.Press("DmActivitySelectChars.OnClick_CreateChar");
            game.Press("DmActivityStore.OnClick_Profile");
            var list = Refs.profileActivity.avatarListContainer.transform;
            // Each child of the list container is one owned avatar slot, in the order the avatars
            // were made.
            var slots = list.Cast<Transform>().Select(t => t.GetComponent<DmAvatarInvenSlot>()).ToArray();
            Assert.Equal(new[] { "Mina", "Lena" }, slots.Select(s => s.avatarName));
            // A slot previews its avatar with frame 0 of its underwear sheet.
            Assert.Same(Avatar(5).underwearSheets[0], slots[1].transform.Find("PutOn").GetComponent<UI2DSprite>().sprite2D);

            // Presses the first clone by name and index. This switches back to avatar type 2 and
            // updates the profile name, the lobby name and the lobby preview.
            game.Press("\"AvatarListItem(Clone)\" 0");
            Assert.Equal(2, DmAppMgr.ins_.userInfo.AvatarType);
            Assert.Equal("Mina", Refs.profileActivity.userName.text);
            Assert.Equal("Mina", Refs.lobbyActivity.userNameLabel.text);
            Assert.Same(Avatar(2).underwearSheets[0], Refs.lobbyActivity.preview.container.sprite2D);

            game.Press("DmActProfile.OnClick_Close");
            // One more frame lets the cleared slots go, since Unity removes destroyed objects only
            // at the end of the frame.
            game.Step();
            Assert.Equal(0, list.childCount);
        }

        [Fact]
        public void GiftPopupOpensPrefilledOnlyWithAnIdAndOkOrCancelCloseIt()
        {
            using var game = InStore();
            var gift = Refs.giftPopup;
            // With the gift id empty, Gift does nothing and the store stays on top.
            game.Press("DmActivityStore.OnClick_Gift");
            Assert.Equal(Refs.storeActivity, game.Top);
            game.Type("DmActivityStore.idForGift", "pal");
            game.Press("DmActivityStore.OnClick_Gift");
            Assert.Equal(gift, game.Top);
            // The popup copies the typed id into its first input field.
            Assert.Equal("pal", gift.inputFields[0].value);
            game.Press("DmPopupGift.OnClick_Ok");
            Assert.Equal(Refs.storeActivity, game.Top);

            game.Press("DmActivityStore.OnClick_Profile");
            // The profile behaves the same way: with an empty id it stays on top.
            game.Press("DmActProfile.OnClick_Gift");
            Assert.Equal(Refs.profileActivity, game.Top);
            game.Type("DmActProfile.idForGift", "friend7");
            game.Press("DmActProfile.OnClick_Gift");
            Assert.Equal("friend7", gift.inputFields[0].value);
            // Cancel closes the popup just as Ok does, deactivating it.
            game.Press("DmPopupGift.OnClick_Cancel");
            Assert.Equal(Refs.profileActivity, game.Top);
            Assert.False(gift.gameObject.activeSelf);
        }
    }
}
