using UnityEngine;

/// <summary>
/// Carries the server address when the scene has one; WebProc otherwise reads PlayerPrefs "bundleUrl".
/// </summary>
public class BundleManager : MonoBehaviour
{
	public static BundleManager instance;
	public string bundleUrl;

	void Awake()
	{
		instance = this;
	}
}
