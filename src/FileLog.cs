/*
 * Appends timestamped lines to a per-day text log and formats the timestamps used in them. Log
 * builds the log folder from the app's data path, creates the folder and the file on first use,
 * and writes a header line when it starts a new file. Any I/O error is dropped without being
 * reported.
 */
using UnityEngine;
using System.IO;
using System;
using UnityEngine.SceneManagement;

public class FileLog : MonoBehaviour
{
    public static String GetDateTime()
    {
        DateTime now = DateTime.Now;
        // Milliseconds are padded to three digits after a colon, so 7 ms ends the string as
        // ":007".
        return now.ToString("yyyy-MM-dd HH:mm:ss") + ":" + now.Millisecond.ToString("000");
    }
        
    public static void Log(String str)
    {
		string savePath = Application.dataPath;

		// The OSX player logs two folders above dataPath, and the Windows player or editor one
		// folder above; every other platform logs inside dataPath itself.
		if(Application.platform == RuntimePlatform.OSXPlayer)
			savePath +=  "/../../";
		else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			savePath +=  "/../";
		
		
		// There is one file per calendar day, and its name embeds today's date as yyyyMMdd.
		string filepath = savePath + "/Logs/Log" + DateTime.Today.ToString("yyyyMMdd") + ".log";
		string folderpath = savePath + "/Logs";
		string message;
		
		
		DirectoryInfo dir = new DirectoryInfo(folderpath);
		FileInfo info = new FileInfo(filepath);
        
		// Every exception is swallowed, so a failed write loses the message silently.
		try
		{
			if (dir.Exists == false)
            {
				Directory.CreateDirectory(folderpath);
            }		
			
			if (info.Exists == false)
			{
				using (StreamWriter sw = new StreamWriter(filepath))
				{
					// A new file starts with a header line naming the product and the active
					// scene, before the first message.
					message = System.String.Format("[{0}] : {1}  {2}, {3}", GetDateTime(), "Create Log File", Application.productName, SceneManager.GetActiveScene().name);
					sw.WriteLine(message);
					message = System.String.Format("[{0}] : {1}", GetDateTime(), str);
					sw.WriteLine(message);
					sw.Close();
				}
			}
			else 
			{
				using (StreamWriter sw = File.AppendText(filepath))
				{
					message = System.String.Format("[{0}] : {1}", GetDateTime(), str);
					sw.WriteLine(message);
					sw.Close();
				}
			}
        } catch(Exception) {}
    }
}
