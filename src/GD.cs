/*
 * Singleton of global helpers. It holds static base-resolution values with conversions between
 * centre-origin layout coordinates and screen pixels, and logging wrappers that write to the Unity
 * console, a file, an on-screen text printer or an in-game scroll window. The scroll window keeps
 * its text, scroll position and line count in static fields, so SVLog can collect lines from
 * anywhere and SVLogGUI draws them during GUI rendering.
 */
using UnityEngine;
using UnityEngine.UI;


public class GD : MonoSingleton<GD>
{
	public static bool 	g_CanvasSizeFlag 	= true;

	// Base Resolution Size
	public static float DF_WINDOW_WIDTH 	= 1920;	
	public static float DF_WINDOW_HEIGHT 	= 1080;
	
	// Current Resolution Size 
	public static float DF_SCREEN_WIDTH 	= GD.DF_WINDOW_WIDTH;	
	public static float DF_SCREEN_HEIGHT 	= GD.DF_WINDOW_HEIGHT;

	// DF_CANVAS_PATH
	public static string DF_CANVAS_PATH = "/Update/Canvas";


	// Log
	const int	m_SVMargin 				= 0;
	[Header ("Editor")]
	public bool	m_BackgroundRun			= false;
	public bool	m_OnlineGame			= false;

	[Header ("Log")]
	public bool m_LogDmFish = false;

    [Header("Resolution")]
    public bool 	m_CanvasSizeFlag		= true;
	[SerializeField] private float 	m_DF_WINDOW_WIDTH		= 1920;
	[SerializeField] private float 	m_DF_WINDOW_HEIGHT		= 1080;

	[SerializeField] private string	m_DF_CANVAS_PATH 		= "/Update/Canvas";

	/// <summary>
	/// Sized from the screen when the class is first initialized; later resolution changes do not
	/// resize it.
	/// </summary>
	static Rect 	m_SVWindowRect 			= new Rect(0, 0, Screen.width, Screen.height);
	static Rect 	m_SVClearRect			= new Rect(0, 0, 50, 30);
	static GUIContent	m_SVClearLabel		= new GUIContent("Clear");
	static Color	m_SVBackgroundColor		= Color.clear;
	static Color	m_SVTextColor			= Color.blue;

	static string	m_SVLog					= string.Empty;
	static Vector2	m_SVPosition			= Vector2.zero;
	static long 	m_SVCount				= 0;


	public int 		m_AIReturn				= 10000;

	////////////////////////////////////////////////////////
	public static float  DF_SCREEN_RATIO_W
	{
		// Screen pixels per base-layout unit, e.g. 1280 / 1920 ≈ 0.667 on a 1280-wide screen.
		get	{ return (Screen.width  / GD.DF_WINDOW_WIDTH); }
    }		
	public static float  DF_SCREEN_RATIO_H
	{
		get	{ return (Screen.height  / GD.DF_WINDOW_HEIGHT); }
    }

	/////////////////////////////////////////////////////////
	void OnDestroy()
	{
	}

	void Awake()
	{
		DLog("GD Awake");
	}

	void Start()
	{

	}

	////////////////////////////////////////////
	public Canvas[] GetAllCanvas(Transform child)
	{
		return child.GetComponentsInParent<Canvas>();
	}

	//////////////////////////////////////////
	public static float GetRealPosX(float x)
	{
		// Shifts a centre-origin x to a left-edge origin, then scales; on a 1280-wide screen x = 0
		// gives (960 + 0) * 0.667 = 640, the screen centre.
		return ((DF_WINDOW_WIDTH / 2) + x) * DF_SCREEN_RATIO_W;
	}

	public static float GetRealPosY(float y)
    {
		return ((DF_WINDOW_HEIGHT / 2) + y) * DF_SCREEN_RATIO_H;
    }
	
	public static float GetSpacePosX(float x)
	{
        // Inverse of GetRealPosX: 640 / 0.667 - 960 = 0.
        return x / DF_SCREEN_RATIO_W - DF_WINDOW_WIDTH / 2;
	}

	public static float GetSpacePosY(float y)
    {
        return y / DF_SCREEN_RATIO_H - DF_WINDOW_HEIGHT / 2;
    }

	//////////////////////////////////////////
	public static void DLog(string str)
	{
		Debug.Log(str);
	}

	public static void DLogW(string str)
	{
		// Warnings and errors are dropped outside debug builds, while DLog always logs.
		if (Debug.isDebugBuild)
		{
			Debug.LogWarning(str);
		}
	}

	public static void DLogE(string str)
	{
		if (Debug.isDebugBuild)
		{
			Debug.LogError(str);
		}
	}


	public static void DLogF(string str)
	{
		FileLog.Log(str);
	}

	public static void SLog(string str)
	{
		TextPrint.Log(str);
	}

	public static void SLogClear()
	{
		TextPrint.LogClear();
	}

	public static void SVLog(string str, bool dlog = false)
	{
		// Each entry is numbered with the running count; the Clear button empties the text but
		// does not reset the count.
		m_SVLog = m_SVLog + m_SVCount.ToString() + " " + str + "\n";
		m_SVCount ++;
		// An infinite y makes the scroll view clamp to the bottom, so the newest line is shown.
		m_SVPosition.y = Mathf.Infinity;

		if(dlog == true)
		{
			DLog(str);
		}
	}

	public static void SVLogGUI()
	{
		GUI.backgroundColor		= m_SVBackgroundColor;
		GUI.color				= m_SVTextColor;

		// Must run from OnGUI, since GUILayout calls only work there; 123456 is the window ID.
		m_SVWindowRect = GUILayout.Window(123456, m_SVWindowRect, ConsoleWindow, "SVLog");
	}

	public static void ConsoleWindow(int windowID = 0)
	{
		GUI.color				= m_SVTextColor;
		
		m_SVPosition = GUILayout.BeginScrollView(m_SVPosition);
		GUILayout.Label(m_SVLog);
		GUILayout.EndScrollView();

		GUILayout.BeginHorizontal();
		GUILayout.BeginArea(m_SVClearRect);
		GUI.backgroundColor = m_SVBackgroundColor;
		GUI.color			= m_SVTextColor;

		if(GUILayout.Button(m_SVClearLabel)) 
		{
			m_SVLog = string.Empty;
		}

		GUILayout.EndArea();
		GUILayout.EndHorizontal();
	}
}
