/*
 * Reads, writes and checks text files, either at the path given or, by default, under a
 * per-platform base folder chosen by pathForDocumentsFile. Both writers recreate the file from
 * scratch and report errors to the Unity console instead of throwing; the string overload also
 * returns whether it succeeded. The reader returns the file's lines joined with no separators, or
 * null when the file is absent or cannot be read.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class FileManager
{
	/// <summary>
	/// Works like the string overload but returns nothing, so a caller can learn of a failure only
	/// from the console.
	/// </summary>
	public static void WriteStringToFile(StringBuilder data, string strFullPath, bool documentPathUsed = true)
	{
		try
		{
			string path;
			if (documentPathUsed == true)
			{
				path = pathForDocumentsFile(strFullPath);
			}
			else
			{
				path = strFullPath;
			}

			// FileMode.Create truncates an existing file, so the previous contents are replaced,
			// not appended to.
			FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
			StreamWriter sw = new StreamWriter(fs);
			// WriteLine adds a line terminator, so a successfully written file ends with one extra
			// newline after the data.
			sw.WriteLine(data);
			sw.Flush();
			sw.Close();
			fs.Close();

			Debug.Log("WriteStringToFile: SUCCESS");
		}
		catch (DirectoryNotFoundException) { Debug.LogError("error: WriteStringToFile: not found folder");}
		catch (FileNotFoundException) { Debug.LogError("error: WriteStringToFile: not found file");}
		catch (System.Exception e) { Debug.LogError("error: WriteStringToFile: " + e.Message);}
	}
    
	public static bool WriteStringToFile(string data, string strFullPath, bool documentPathUsed = true)
	{
		try
		{
			string path;
			if (documentPathUsed == true)
			{
				path = pathForDocumentsFile(strFullPath);
			}
			else
			{
				path = strFullPath;
			}

			FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
			StreamWriter sw = new StreamWriter(fs);
			sw.WriteLine(data);
			sw.Flush();
			sw.Close();
			fs.Close();

			Debug.Log("WriteStringToFile: SUCCESS");
			return true;
		}

		catch (DirectoryNotFoundException) { Debug.LogError("error: WriteStringToFile: not found folder"); return false; }
		catch (FileNotFoundException) { Debug.LogError("error: WriteStringToFile: not found file"); return false; }
		catch (System.Exception e) {Debug.LogError("error: WriteStringToFile: " + e.Message); return false; }
	}

	public static string ReadStringFromFile(string strFullPath, bool documentPathUsed = true)
	{
		string path;
		if (documentPathUsed == true)
			path = pathForDocumentsFile(strFullPath);
		else
			path = strFullPath;


		StringBuilder sb = new StringBuilder();
		// A missing file returns null without logging; only failures while reading are reported.
		if (File.Exists(path))
		{
			try
			{
				FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
				StreamReader sr = new StreamReader(fs);
				// Lines are appended without their line breaks, so a file holding "a" and "b" on
				// two lines returns "ab".
				while (sr.Peek() >= 0)
				{
					sb.Append(sr.ReadLine());
				}

				sr.Close();
				fs.Close();
				return sb.ToString() ;

			}
			catch (DirectoryNotFoundException) { Debug.LogError("error: ReadStringFromFile: not found folder"); }
			catch (FileNotFoundException) { Debug.LogError("error: ReadStringFromFile: not found file"); }
			catch (System.Exception e) { Debug.LogError("error: ReadStringFromFile: " + e.Message); }

			return null;
		}
		else
		{
			return null;
		}

	}


	/// <summary>
	/// Resolves the path the same way as the reader and writers, so a name written with the default
	/// flag is found here with the same flag.
	/// </summary>
	public static bool IsFile(string strFullPath, bool documentPathUsed = true)
	{
		string path;
		if (documentPathUsed == true)
			path = pathForDocumentsFile(strFullPath);
		else
			path = strFullPath;

		if (File.Exists(path))
			return true;
		
		return false;
	}

	/// <summary>
	/// Maps a relative name to a folder per platform: the iOS Documents folder, Android's
	/// persistentDataPath, and dataPath everywhere else. Each call also logs the resulting path.
	/// </summary>
	static public string pathForDocumentsFile(string strPath)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS, drops "/Data" and the app bundle folder from dataPath and places the file in
			// the Documents folder beside the bundle.
			string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
			path = path.Substring(0, path.LastIndexOf('/')) + "/Documents";
			Debug.Log("PathI: " + path + "/" + strPath);
			return Path.Combine(path, strPath);
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			string path = Application.persistentDataPath;
			Debug.Log("PathA: " + path + "/" + strPath);
			return Path.Combine(path, strPath);
		}
	
		string dataPath = Application.dataPath ;
		Debug.Log("PathS: " + dataPath + "/" + strPath);
		// Path.Combine returns strPath unchanged when it is already rooted, so an absolute path
		// bypasses the base folder.
		return Path.Combine(dataPath, strPath);
	}
} 
