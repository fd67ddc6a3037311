using UnityEngine;
using System.Text;

/// <summary>
/// The on-screen log that GD.SLog writes to.
/// </summary>
public static class TextPrint
{
	static StringBuilder m_Text = new StringBuilder();

	public static void Log(string str)
	{
		m_Text.AppendLine(str);
		Debug.Log(str);
	}

	public static void LogClear()
	{
		m_Text.Length = 0;
	}
}
