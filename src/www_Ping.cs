/*
 * Keeps a heartbeat going and shows or hides the connection error. Update sends PING once more
 * than m_NextTime seconds have passed since request_time. Each accepted reply zeroes m_AddTime and
 * counts up m_ConnectCount. While no error is shown, frame time adds up; after m_NoRequestTime
 * seconds the error is shown and m_Connected is cleared. While the error is shown, more than
 * m_ReConnectCount replies hide it again.
 */
using UnityEngine;

/// <summary>
/// Ping
/// </summary>
public class www_Ping : MonoBehaviour {
    public bool m_Log;

    private float request_time;
    private float m_AddTime;

    private int m_ConnectCount;

    public float m_NextTime = 5f;
    public float m_NoRequestTime = 10f;
    public int m_ReConnectCount = 2;

    void Start() {
        m_AddTime = 0;
    }

    public void SendMsg(WebProc.E_URL_TYPE msg) {
        WebProc.Instance.Send(msg, null, OnHttpRequest);
    }

    /// <summary>
    /// http request delegate.
    /// </summary>
    void OnHttpRequest(int id, WWW www) {
        // The elapsed time is worked out before the data check and is what TextObjectLog records,
        // not the body.
        string time = (Time.time - request_time).ToString();

	    if (!WebProc.Instance.CheckRecvData(id, www)) {
            WWWHelper.Instance.SubRequest(id);
            return;
        }

        // Only responses that pass CheckRecvData reset the silence timer and count toward
        // reconnection.
        m_AddTime = 0;
        m_ConnectCount ++;

        try {
            string text = www.text;

            if(WebProc.Instance.m_Log && m_Log) GD.DLog("Ping Len " + text.Length + ":" + text + ":");
            WebProc.Instance.TextObjectLog(time);
        }
        catch (System.NullReferenceException e) {
            GD.DLog("No null: " + e.ToString());
        }
        catch (System.ArgumentOutOfRangeException e) {
            GD.DLog("OutOfRange: " + e.ToString());
        }

        WWWHelper.Instance.SubRequest(id);
    }

    void Update() {
        if(Time.time - request_time > m_NextTime) {
            request_time = Time.time;
                SendMsg(WebProc.E_URL_TYPE.PING);
        }

        if (!ErrorControl.Instance.IsActive) {
            m_AddTime += Time.deltaTime;
            
            if(m_AddTime > m_NoRequestTime) {                
                ErrorControl.Instance.Show();
                WebProc.Instance.m_Connected = false;

                // Zeroing here means only replies that arrive after the error appears count toward
                // hiding it.
                m_ConnectCount = 0;
            }
        } else {
            // The test is strictly greater, so with the default of 2 the third accepted reply
            // hides the error.
            if(m_ConnectCount > m_ReConnectCount) {
                m_ConnectCount = 0;
                m_AddTime = 0;

                ErrorControl.Instance.Hide();
                WebProc.Instance.m_Connected = true;
            }
        }

    }
}
