using UnityEngine;

/// <summary>
/// Base of the scene's single managers. Instance is the object placed in the scene, found on first use.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = FindObjectOfType<T>();
			return m_Instance;
		}
	}
}
