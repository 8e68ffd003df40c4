// Stand-in for the Unity engine (Unity cannot be had here): UnityEvent and UnityAction. Listeners a
// scene file would hold (a target object and a method name) are kept apart from the ones code adds,
// so that a clone of an object calls its own copies, as Unity's persistent calls do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == methodName)
                .OrderBy(x => x.GetParameters().Length == (hasArgument ? 1 : eventArgs.Length) ? 0 : 1).FirstOrDefault()
                ?? throw new MissingMethodException(target.GetType().Name, methodName);
            object[] args = m.GetParameters().Length == 0 ? null : hasArgument ? new[] { argument } : eventArgs;
            object r = m.Invoke(target, args);
            if (r is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        /// <summary>A call as a scene file holds it: the target's method, with a fixed argument or the event's.</summary>
        public void AddPersistentListener(Object target, string methodName) => persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        public void AddPersistentListener(Object target, string methodName, object argument)
            => persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall c in persistentCalls.ToArray())
            {
                try { c.Invoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        List<UnityAction> Calls => calls ??= new List<UnityAction>();
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void RemoveAllListeners() => Calls.Clear();
        public void Invoke() { InvokePersistent(); foreach (UnityAction c in Calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        List<UnityAction<T0>> Calls => calls ??= new List<UnityAction<T0>>();
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> c in Calls.ToArray()) c(arg0); }
    }
}
