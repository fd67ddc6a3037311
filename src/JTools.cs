using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class JTools
{
	static Dictionary<string, JPool> pools = new Dictionary<string, JPool>();

	/// <summary>
	/// Depth-first search below the object, which itself is not matched; null when absent.
	/// </summary>
	public static GameObject FindChildByName(GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.name == name)
				return child.gameObject;
			GameObject found = FindChildByName(child.gameObject, name);
			if (found != null)
				return found;
		}
		return null;
	}

	public static void DestroyAllChildren(GameObject parent)
	{
		foreach (Transform child in parent.transform)
			Object.Destroy(child.gameObject);
	}

	public static JPool CreatePool(string pool)
	{
		JPool p = new GameObject(pool).AddComponent<JPool>();
		pools[pool] = p;
		return p;
	}

	/// <summary>
	/// Reuses an inactive instance of the prefab from the named pool, or makes one. An unknown pool
	/// throws KeyNotFoundException.
	/// </summary>
	public static Transform Spawn(string pool, Transform prefab)
	{
		JPool p = pools[pool];
		foreach (Transform t in p.instances)
		{
			if (t != null && !t.gameObject.activeSelf && t.name == prefab.name)
			{
				t.gameObject.SetActive(true);
				return t;
			}
		}
		Transform instance = Object.Instantiate(prefab, p.transform);
		instance.name = prefab.name;
		instance.gameObject.SetActive(true);
		p.instances.Add(instance);
		return instance;
	}

	public static void Despawn(string pool, Transform instance, float delay)
	{
		JPool p = pools[pool];
		if (delay > 0f)
			p.StartCoroutine(p.DespawnLater(instance, delay));
		else
			instance.gameObject.SetActive(false);
	}
}

/// <summary>
/// A named pool of JTools.Spawn; its instances stay its children.
/// </summary>
public class JPool : MonoBehaviour
{
	public List<Transform> instances = new List<Transform>();

	public IEnumerator DespawnLater(Transform instance, float delay)
	{
		yield return new WaitForSeconds(delay);
		instance.gameObject.SetActive(false);
	}
}
