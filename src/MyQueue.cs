/*
 * Generic MonoBehaviour wrapper around a Queue of components in first-in, first-out order, created
 * on Start or on the first push. Lookups return null while the queue has not been created; a pop
 * or peek on a created but empty queue throws InvalidOperationException from Queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MyQueue<T> : MonoBehaviour where T : MonoBehaviour
{

    public Queue<T> objectQueue;

    void Start()
    {
        Create();
    }

    public void Create()
    {
        if (objectQueue == null)
        {
            objectQueue = new Queue<T>();
        }
    }

    public void Destroy()
    {
        // Empties the queue but keeps the instance, so TotalCount then returns 0, not -1.
        objectQueue.Clear();
    }

    public void DeleteAll()
    {
    }

    public int TotalCount()
    {
        if (objectQueue == null)
        {
            return -1;
        }

        return objectQueue.Count;
    }

    public void push(T o)
    {
        if (objectQueue == null)
        {
            objectQueue = new Queue<T>();
        }

        objectQueue.Enqueue(o);
    }

    public T pop()
    {
        if (objectQueue == null)
        {
            return null;
        }

        // Removes and returns the oldest element.
        T o = objectQueue.Dequeue();

        return o;
    }

    public T GetAt(int index)
    {
        if (objectQueue == null)
        {
            return null;
        }

        T o = null;

        int i = 0;

        // Walks from the front, so index 0 is the next element pop would return; a negative or
        // too-large index leaves o null.
        foreach (T iobj in objectQueue)
        {          
            if(i == index)
            {
                o = iobj;
                break;
            }       
            i++;               
        }

        return o;
    }



    public T Peek()
    {
        if (objectQueue == null)
        {
            return null;
        }

        // Returns the front element without removing it.
        T o = objectQueue.Peek();

        return o;
    }

    public void PrintValues(IEnumerable myCollection)
    {
        foreach (T obj in myCollection)
        {
            Console.Write("    {0}", obj);
        }

        Console.WriteLine();
    }
}
