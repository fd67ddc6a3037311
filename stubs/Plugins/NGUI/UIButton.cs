// Stand-in for NGUI's UIButton and EventDelegate: a button runs its onClick list when clicked, with
// UIButton.current set to it meanwhile; a delegate calls a named method (private too) or a callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// This runs even when the button is disabled and puts back the outer button afterwards,
    /// whereas NGUI's click handler skips disabled buttons and clicks made while another button is
    /// current.
    /// </summary>
    public void Click()
    {
        var previous = current;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = previous; }
    }

    void OnClick() { Click(); }
}

[Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;
    public object[] parameters;
    Action callback;

    EventDelegate() { }
    public EventDelegate(Action call) { callback = call; }

    public EventDelegate(MonoBehaviour target, string methodName, params object[] parameters)
    {
        this.target = target;
        this.methodName = methodName;
        this.parameters = parameters;
    }

    public void Execute()
    {
        if (callback != null) { callback(); return; }
        if (target == null || string.IsNullOrEmpty(methodName)) return;
        int count = parameters == null ? 0 : parameters.Length;
        for (var t = target.GetType(); t != null; t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == methodName && m.GetParameters().Length == count)
                {
                    m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, count == 0 ? null : parameters, null);
                    return;
                }
        Debug.LogError("EventDelegate: no method " + target.GetType().Name + "." + methodName);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToArray()) d?.Execute();
    }
}
