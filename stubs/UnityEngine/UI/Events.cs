// Stand-in for the Unity engine's UnityEvent: the persistent calls that a prefab wires (a method of
// one of its components, as the editor does) and the runtime listeners, invoked in that order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;

        internal void Invoke()
        {
            if (target == null) return;
            Engine.FindMethod(target.GetType(), methodName, 0).Invoke(target, new object[0]);
        }
    }

    [Serializable]
    public class UnityEventBase
    {
        [SerializeField]
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke();
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            // Only the runtime listeners run: this stub never invokes m_PersistentCalls here,
            // unlike Unity, whose UnityEvent<T0>.Invoke runs the persistent calls too.
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }
}
