// Stand-in for the Unity engine's UnityEvent: runtime listeners, invoked in the order added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEventBase
    {
        internal readonly List<System.Delegate> m_Calls = new List<System.Delegate>();

        public void RemoveAllListeners() { m_Calls.Clear(); }

        public int GetPersistentEventCount() { return 0; }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }
}
