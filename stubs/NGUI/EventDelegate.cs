// Stand-in for NGUI (UI toolkit): EventDelegate, a serializable call of a target's method by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    // Serialized, so Object.Instantiate points a cloned delegate at the cloned target.
    public MonoBehaviour target;
    public string methodName;

    public EventDelegate() { }
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    // Calls the target's parameterless method (public or private, base classes included).
    public bool Execute()
    {
        if (target == null || string.IsNullOrEmpty(methodName)) return false;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var method = t.GetMethod(methodName, flags, null, Type.EmptyTypes, null);
            if (method == null) continue;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return true;
        }
        Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
        return false;
    }

    // Runs each delegate in turn; an exception in one is logged and the others still run.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var del in list.ToArray())
        {
            if (del == null) continue;
            try { del.Execute(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
