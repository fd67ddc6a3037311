using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Posts the game's server requests. The handler added for an id goes with the next post of that id,
/// so two requests of one id under way at once each reach their own handler.
/// </summary>
public class WWWHelper : Singleton<WWWHelper>
{
	public delegate void HttpRequestDelegate(int id, WWW www);

	Dictionary<int, HttpRequestDelegate> m_Handlers = new Dictionary<int, HttpRequestDelegate>();

	public void AddRequest(int id, HttpRequestDelegate func)
	{
		m_Handlers[id] = func;
	}

	public void post(int id, string url, Dictionary<string, string> data)
	{
		HttpRequestDelegate func;
		m_Handlers.TryGetValue(id, out func);
		m_Handlers.Remove(id);
		StartCoroutine(Post(id, url, data, func));
	}

	IEnumerator Post(int id, string url, Dictionary<string, string> data, HttpRequestDelegate func)
	{
		WWW www;
		if (data == null)
			www = new WWW(url);
		else
		{
			WWWForm form = new WWWForm();
			foreach (KeyValuePair<string, string> field in data)
				form.AddField(field.Key, field.Value);
			www = new WWW(url, form);
		}
		yield return www;

		if (func != null)
			func(id, www);
	}

	/// <summary>
	/// Every reply handler calls this once; each request already carries its own handler, so
	/// nothing is held to release.
	/// </summary>
	public void SubRequest(int id)
	{
	}
}
