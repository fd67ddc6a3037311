/*
 * Owns the pool of simulated users and the timing ranges they read. Pressing A creates nodes up to
 * m_AICount and puts them offline, and pressing S logs them out and removes them from the list.
 * Each frame it counts the nodes in each state into six UI labels and advances every node, unless
 * a connection is required and WebProc reports none. Node IDs are 1-based list positions, which
 * FindAlphaNode relies on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DmAlphaManager : MonoSingleton<DmAlphaManager>
{
    public bool m_AIActive;
    public bool m_AIOnly;

    public int m_AICount = 10;
    public string m_AIName = "dmalpha";
    public int m_AIAccountType = 10000;

    public int m_MachineCount = 150;

    // 대기상태 ==> 로그인
    // 로그인 ==> 로비
    // 로비 ==> 게임선택
    // 게임선택 ==> 플레이
    // 플레이 ==> 게임선택

    public float m_AILoninMin = 10.0f;
    /// <summary>
    /// Ranges in seconds for AlphaNode's random draws: login delay, session length, lobby wait and
    /// play length.
    /// </summary>
    public float m_AILoginMax = 100.0f;
    public float m_AILogoutMin = 500.0f;
    public float m_AILogoutMax = 1000.0f;

    public float m_AIMachineInMin = 10.0f;
    public float m_AIMachineInMax = 100.0f;

    public float m_AIGamePlayMin = 200.0f;
    public float m_AIGamePlayMax = 500.0f;

    public long m_AIChargeMoneyMin = 1000;
    public long m_AIChargeMoneyMax = 100000;



    /// <summary>
    /// Position i holds the node with ID i+1, because AlphaStart appends nodes in ID order and
    /// AlphaStop removes them from the end.
    /// </summary>
    List<AlphaNode> m_AlphaList = new List<AlphaNode>();

    /// <summary>
    /// Indexed by the E_AI_STATE value, so all six labels must be assigned.
    /// </summary>
    public Text[] m_TextInfo = new Text[6];
    public long[] m_InfoCount = new long[6];

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void AlphaStart()
    {
        // Only tops the list up. Example: with 4 nodes and m_AICount 10, IDs 5..10 are created,
        // and ID 7 is named m_AIName followed by "007".
        int id = m_AlphaList.Count + 1;
        while (m_AlphaList.Count < m_AICount)
        {
            GameObject go = new GameObject();
            AlphaNode node = go.AddComponent<AlphaNode>();
            node.AIStart();
            node.m_Manager = this;
            node.m_AccountType = m_AIAccountType;
            node.m_UserID = m_AIName + id.ToString().PadLeft(3, '0');
            node.m_UserName = node.m_UserID;

            m_AlphaList.Add(node);

            id++;
        }

        foreach(AlphaNode node in m_AlphaList)
        {
            // SetState returns early for nodes that are already offline, so this only restarts
            // nodes in other states.
            node.SetState(AlphaNode.E_AI_STATE.AI_OFFLINE);
        }
    }

    public void AlphaStop()
    {
        while (m_AlphaList.Count > 0)
        {
            AlphaNode node = m_AlphaList[m_AlphaList.Count - 1];
            node.AIEnd();
            m_AlphaList.Remove(node);
        }
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            AlphaStart();
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            AlphaStop();
        }

        // With m_AIOnly false, the nodes and the counters pause while WebProc reports no
        // connection.
        if (m_AIOnly == false)
        {
            if (WebProc.Instance.m_Connected == false)
            {
                return;
            }
        }

        for (int i = 0; i < m_InfoCount.Length; i++)
        {
            m_InfoCount[i] = 0;
            // The enum formats as its name, for example "AI_LOBBY : 0".
            m_TextInfo[i].text = (AlphaNode.E_AI_STATE)i + " : 0";
        }

        foreach (AlphaNode node in m_AlphaList)
        {

            // A node that throws is logged and skipped for this frame, and the other nodes still
            // run.
            try
            {
                switch(node.m_State)
                {
                    case AlphaNode.E_AI_STATE.AI_OFFLINE:   m_InfoCount[0]++; m_TextInfo[0].text = "AI_OFFLINE : " + m_InfoCount[0].ToString(); break;
                    case AlphaNode.E_AI_STATE.AI_LOGIN:     m_InfoCount[1]++; m_TextInfo[1].text = "AI_LOGIN : " + m_InfoCount[1].ToString(); break;
                    case AlphaNode.E_AI_STATE.AI_LOBBY:     m_InfoCount[2]++; m_TextInfo[2].text = "AI_LOBBY : " + m_InfoCount[2].ToString(); break;
                    case AlphaNode.E_AI_STATE.AI_MACHINE_IN:m_InfoCount[3]++; m_TextInfo[3].text = "AI_MACHINE_IN : " + m_InfoCount[3].ToString(); break;
                    case AlphaNode.E_AI_STATE.AI_PLAY:      m_InfoCount[4]++; m_TextInfo[4].text = "AI_PLAY : " + m_InfoCount[4].ToString(); break;
                    case AlphaNode.E_AI_STATE.AI_MACHINE_OUT: m_InfoCount[5]++; m_TextInfo[5].text = "AI_MACHINE_OUT : " + m_InfoCount[5].ToString(); break;
                }
                // Counting happens before processing, so the labels show each node's state at the
                // start of the frame.
                node.AIProcess();
            }
            catch(System.Exception e)
            {
                GD.DLog("error AI Update(): " + e.ToString());
            }
        }

    }

    /// <summary>
    /// IDs are 1-based: ID 1 is m_AlphaList[0], and 0, negative IDs or IDs past the count give
    /// null.
    /// </summary>
    public AlphaNode FindAlphaNode(int nID)
    {
        if ((nID <= 0) || (nID > m_AlphaList.Count))
        {
            return null;
        }

        return m_AlphaList[nID - 1];
    }

    /// <summary>
    /// Logs every node out on exit. Exceptions are swallowed, so one failing node doesn't stop the
    /// rest.
    /// </summary>
    void OnApplicationQuit()
    {
        foreach (AlphaNode node in m_AlphaList)
        {
            try
            {
                if (WebProc.Instance != null)
                {
                    node.AIEnd();
                }
            }
            catch(System.Exception)
            {
            }
        }
    }
}
