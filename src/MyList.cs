/*
 * Generic MonoBehaviour wrapper around a List of components that creates the list on Start or on
 * the first Add. Count and lookup methods return -1 or null instead of throwing while the list has
 * not been created.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MyList<T> : MonoBehaviour where T:MonoBehaviour {

    public List<T> objectList;	

	void Start () {
		Create();
	}

    public void Create()
    {
        if( objectList == null)
        {
            objectList = new List<T>();
        }
    }

    public void Destroy()
    {
        // Empties the list but keeps the instance, so TotalCount then returns 0, not -1.
        objectList.Clear();
    }

    public int TotalCount()
    {
        if (objectList == null)
        {
            // -1 tells an uncreated list apart from an empty one.
            return -1;
        }

        return objectList.Count;
    }

    public void Add(T o)
    {
        if (objectList == null)
        {
            objectList = new List<T>();
        }
     
        objectList.Add(o);
    }

    /// <summary>
    /// Unlike GetAt, a bad index throws here.
    /// </summary>
    public void Delete(int index)
    {
        objectList.RemoveAt(index);
    }

    public T GetAt(int index)
    {
        if (objectList == null)
        {
            return null;
        }

        T o = null;

        // An index outside 0 to Count-1 is logged and returns null.
        try
        {
            o = objectList[index];
        }
        catch (System.ArgumentOutOfRangeException e)
        {
            Debug.Log("Delete index " + index);
            Debug.Log("ArgumentOutOfRangeException:" + e.ToString() + " : " + index);
            return null;
        }

        return o;
    }


    public void PrintValues(IEnumerable myCollection)
    {
        // Each element is cast to T, so a collection holding other types throws.
        foreach (T obj in myCollection)
        {
            Console.Write("    {0}", obj);
        }

        Console.WriteLine();
    }
}
