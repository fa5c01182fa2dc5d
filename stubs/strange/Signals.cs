// Stand-in for StrangeIoC's signals: listeners, AddOnce, Dispatch with the arities the game uses.
// Listeners run first, then the commands that the context binds to the signal (see Context.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace strange.extensions.signal.api
{
    public interface IBaseSignal { }
}

namespace strange.extensions.signal.impl
{
    public class BaseSignal : api.IBaseSignal
    {
        readonly List<Delegate> m_Listeners = new List<Delegate>();
        readonly List<Delegate> m_Once = new List<Delegate>();

        // The command binder's hook: it receives every dispatch with its payload.
        internal event Action<object[]> dispatched;

        protected void Add(Delegate callback, bool once)
        {
            if (callback == null) return;
            List<Delegate> list = once ? m_Once : m_Listeners;
            if (!list.Contains(callback)) list.Add(callback);
        }

        protected void Remove(Delegate callback)
        {
            m_Listeners.Remove(callback);
            m_Once.Remove(callback);
        }

        protected void Send(params object[] payload)
        {
            foreach (Delegate d in m_Listeners.ToArray()) Call(d, payload);
            Delegate[] once = m_Once.ToArray();
            m_Once.Clear();
            foreach (Delegate d in once) Call(d, payload);
            dispatched?.Invoke(payload);
        }

        static void Call(Delegate d, object[] payload)
        {
            try { d.DynamicInvoke(payload); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
            m_Once.Clear();
        }
    }

    public class Signal : BaseSignal
    {
        public void AddListener(Action callback) { Add(callback, false); }
        public void AddOnce(Action callback) { Add(callback, true); }
        public void RemoveListener(Action callback) { Remove(callback); }
        public void Dispatch() { Send(); }
    }

    public class Signal<T> : BaseSignal
    {
        public void AddListener(Action<T> callback) { Add(callback, false); }
        public void AddOnce(Action<T> callback) { Add(callback, true); }
        public void RemoveListener(Action<T> callback) { Remove(callback); }
        public void Dispatch(T type1) { Send(type1); }
    }

    public class Signal<T, U> : BaseSignal
    {
        public void AddListener(Action<T, U> callback) { Add(callback, false); }
        /// <summary>
        /// This stub has no AddOnce for two or more arguments, unlike StrangeIoC, whose
        /// Signal&lt;T, U&gt; and larger signals also offer AddOnce.
        /// </summary>
        public void RemoveListener(Action<T, U> callback) { Remove(callback); }
        public void Dispatch(T type1, U type2) { Send(type1, type2); }
    }

    public class Signal<T, U, V> : BaseSignal
    {
        public void AddListener(Action<T, U, V> callback) { Add(callback, false); }
        public void RemoveListener(Action<T, U, V> callback) { Remove(callback); }
        public void Dispatch(T type1, U type2, V type3) { Send(type1, type2, type3); }
    }

    public class Signal<T, U, V, W> : BaseSignal
    {
        public void AddListener(Action<T, U, V, W> callback) { Add(callback, false); }
        public void RemoveListener(Action<T, U, V, W> callback) { Remove(callback); }
        public void Dispatch(T type1, U type2, V type3, W type4) { Send(type1, type2, type3, type4); }
    }
}
