/*
 * Keeps the signed-in user's account details in a singleton and persists the ID and password as a
 * small JSON file. WriteInfo and ReadInfo save and load just those two fields. ClearInfo
 * overwrites the file with an empty object and resets the fields, and both file helpers build the
 * same path.
 */
using UnityEngine;
using SimpleJSON;

public class UserInfo : Singleton<UserInfo>
{
	[ReadOnly] public DmAccountType m_AccountType;
	[ReadOnly] public string 		m_UserID = string.Empty;
    [ShowOnly]  public string		m_UserPwd = string.Empty;	
	[ReadOnly] public string 		m_UserName = string.Empty;
	[ReadOnly] public long 			m_Point;
	[ReadOnly] public bool 			m_IsAdfreeUsed = false;
	[ReadOnly] public bool			m_Adult = false;
	[ReadOnly] public long 			m_AddPoint;
	[ReadOnly] public string		m_DeviceID = string.Empty;
	
	private string dirpath 	= "menuinfo";
	private string filename = "mp_vrplayer.info";
	
	/// <summary>
	/// Leaves m_AccountType and m_DeviceID untouched.
	/// </summary>
	public void Reset()
	{
		m_UserID 		= string.Empty;
		m_UserPwd	 	= string.Empty;
		m_UserName 		= string.Empty;
		m_Point  		= 0;
		m_IsAdfreeUsed	= false;
		m_Adult			= false;
		m_AddPoint		= 0;
	}

	public void ClearInfo()
	{	
		JSONClass json = new JSONClass();
		JsonDataFileSave(json);
		
		Reset();
	}
	
	public void WriteInfo()
	{
		JSONClass json = new JSONClass();
		
		// Only the ID and password are written; the other fields are not kept between sessions by
		// this class.
		json.Add("UserID" 		, new JSONData(m_UserID));
		json.Add("UserPW" 		, new JSONData(m_UserPwd));
	
		JsonDataFileSave(json);
		
	}
	
	public void ReadInfo()
	{
		string jsonStr = JsonDataFileLoad();
        JSONNode rootNode = JSON.Parse(jsonStr);

        // The keys must match the "UserID" and "UserPW" names that WriteInfo uses.
        m_UserID 		= rootNode["UserID" 	].Value;
        m_UserPwd		= rootNode["UserPW" 	].Value;
	}
	
	void JsonDataFileSave(JSONClass json)
	{
		if(json == null)
		{
			return;	
		}
		
		string pathname									= string.Empty;

				
        // Android passes the bare file name to FileManager, while other platforms use the menuinfo
        // folder under Application.dataPath. JsonDataFileLoad applies the same rule, so save and
        // load reach the same file.
        if (Application.platform == RuntimePlatform.Android)
        {
        	pathname = filename;
        }
        else
        {
        	pathname = Application.dataPath + "/" + dirpath + "/" + filename;	
        }
        
		FileManager.WriteStringToFile(json.ToString(), pathname, true);
	}
	
	string JsonDataFileLoad()
	{
		string pathname;
		
        if (Application.platform == RuntimePlatform.Android)
        {
        	pathname = filename;
        }
        else
        {
        	pathname = Application.dataPath + "/" + dirpath + "/" + filename;	
        }
        
		string lstr = FileManager.ReadStringFromFile (pathname, true);

		return lstr;
	}
	
	void Update()
	{
	}
}
