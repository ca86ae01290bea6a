// Stands in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // Runtime listeners only: a clone starts without them, as in Unity (not [Serializable], so
        // Instantiate never shares one event between original and clone).
        [NonSerialized] List<Delegate> m_Calls;
        protected void AddCall(Delegate call) { if (call != null) (m_Calls ??= new List<Delegate>()).Add(call); }
        protected void RemoveCall(Delegate call) { m_Calls?.RemoveAll(c => c.Equals(call)); }
        // Listeners added or removed while invoking take effect on the next Invoke.
        protected Delegate[] Calls => m_Calls == null ? Array.Empty<Delegate>() : m_Calls.ToArray();
        public void RemoveAllListeners() { m_Calls?.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (var c in Calls) ((UnityAction)c)(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (var c in Calls) ((UnityAction<T0>)c)(arg0); }
    }
}
