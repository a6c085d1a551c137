// Stand-in for UnityEngine.Events: listeners added in code or wired by the host's scenes, called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Unlike Unity's UnityEvent, these events have no RemoveAllListeners and no inspector-set
    /// listeners; only AddListener adds calls.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) => listeners.Add(call);
        public void RemoveListener(TAction call) => listeners.Remove(call);
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() => new List<UnityAction>(listeners).ForEach(call => call());
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) => new List<UnityAction<T0>>(listeners).ForEach(call => call(arg0));
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => new List<UnityAction<T0, T1, T2>>(listeners).ForEach(call => call(arg0, arg1, arg2));
    }
}
