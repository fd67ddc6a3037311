/*
 * Holds inspector references to every activity, popup and the shared game UI, reachable through
 * the static ins_ assigned at construction. On Awake it leaves only the intro activity active and
 * hides all other activities, all popups and gameUI, so the scene begins showing just the intro.
 * Other managers switch screens by toggling these objects.
 */
using UnityEngine;

public class DmRefs : MonoBehaviour {

    public DmUserInfo userInfo;

    public DmActivityIntro introActivity;
    public DmActivityLogin loginActivity;
    public DmActivitySelectChars selectCharsActivity;
    public DmActivitySelectSpot selectSpotActivity;
    public DmActivityLobby lobbyActivity;
    public DmActivityInGame inGameActivity;
    public DmActivityDevTest devTestActivity;
    public DmActivityStore storeActivity;
    public DmActProfile profileActivity;

    public DmPopupIAPAll iapAllPopup;
    public DmPopupIAP iapPopup;
    public DmPopupExchange exchangePopup;
    public DmPopupTopUsers topUsersPopup;
    public DmPopupBetSettings betPopup;
    public DmPopupGift giftPopup;
    public DmPopupSettings settingsPopup;
    public DmPopupMessages messagePopup;

    public GameObject gameUI;


    /// <summary>
    /// Assigned in the constructor, so DmGameMgr and DmGameModule can reach it as soon as this
    /// component is created.
    /// </summary>
    public static DmRefs ins_;
    public DmRefs(){ ins_ = this; }

    /// <summary>
    /// Every field must be set in the inspector; a missing reference stops Awake partway with an
    /// exception.
    /// </summary>
    void Awake() {
        introActivity.gameObject.SetActive(true);
        loginActivity.gameObject.SetActive(false);
        selectCharsActivity.gameObject.SetActive(false);
        selectSpotActivity.gameObject.SetActive(false);
        lobbyActivity.gameObject.SetActive(false);
        inGameActivity.gameObject.SetActive(false);
        devTestActivity.gameObject.SetActive(false);
        storeActivity.gameObject.SetActive(false);
        profileActivity.gameObject.SetActive(false);

        iapAllPopup.gameObject.SetActive(false);
        iapPopup.gameObject.SetActive(false);
        exchangePopup.gameObject.SetActive(false);
        topUsersPopup.gameObject.SetActive(false);
        betPopup.gameObject.SetActive(false);
        giftPopup.gameObject.SetActive(false);
        settingsPopup.gameObject.SetActive(false);
        messagePopup.gameObject.SetActive(false);

        gameUI.SetActive(false);
    }
}
