/*
 * Holds one session cookie string under the "Cookie" key of a Hashtable on the singleton. Clearing
 * it stores null, so IsSessionCookieSet turns false. SessionCookie returns the table itself, not a
 * copy.
 */
using System.Collections;
using UnityEngine;

public class WWWSession : Singleton<WWWSession>
{
    Hashtable session_ident = new Hashtable();

    public void ClearSessionCookie()
    {
        session_ident["Cookie"] = null;
    }

    public void SetSessionCookie(string s)
    {
        session_ident["Cookie"] = s;
    }

    public Hashtable SessionCookie
    {
        get
        {
            return session_ident;
        }
    }

    public string GetSessionCookie()
    {
        return session_ident["Cookie"] as string;
    }

    public bool IsSessionCookieSet
    {
        get
        {
            return (null != session_ident["Cookie"]);
        }
    }
}
