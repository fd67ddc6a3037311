using UnityEngine;

/// <summary>
/// The log that GD.SLog writes to; here it goes to the console.
/// </summary>
public static class TextPrint
{
	public static void Log(string str)
	{
		Debug.Log(str);
	}

	/// <summary>
	/// Nothing is kept on screen to clear.
	/// </summary>
	public static void LogClear()
	{
	}
}
