/*
 * Shows or hides a network-not-connected panel. When the panel first appears, Show also closes the
 * quit-machine popup if it is open and returns to the lobby if a module is active. Further Show
 * calls while the panel is visible do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorControl : MonoSingleton<ErrorControl>
{
    public Transform m_NetworkNotConnected;

    public void Show()
    {
        if (m_NetworkNotConnected == null)
        {
            return;
        }

        if (m_NetworkNotConnected.gameObject.activeSelf == false)
        {
            m_NetworkNotConnected.gameObject.SetActive(true);
            if (DmRefs.ins_.inGameActivity.quitMachinePopup.isCurrentActive)
            {
                JActivityMgr.ins_.PopActivity();
            }
            // -1 means no module is active.
            if (DmGameMgr.ins_.GetCurrentModuleIndex() != -1)
            {
                DmGameMgr.ins_.ReturnToLobby();
            }
        }
    }

    public void Hide()
    {
        if (m_NetworkNotConnected == null)
        {
            return;
        }

        if (m_NetworkNotConnected.gameObject.activeSelf)
        {
            m_NetworkNotConnected.gameObject.SetActive(false);
        }
    }

    public bool IsActive
    {
        get
        {
            return m_NetworkNotConnected.gameObject.activeSelf;
        }
    }
}
