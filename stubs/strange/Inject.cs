// Stand-in for StrangeIoC's injection: [Inject] properties are filled from the context's bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class Inject : Attribute { }

namespace strange.extensions.injector.impl
{
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message) { }
    }

    public class InjectionBinding
    {
        internal Type m_Concrete;
        internal object m_Value;
        internal bool m_Singleton;

        internal InjectionBinding(Type key) { m_Concrete = key; }

        public InjectionBinding To<T>() { m_Concrete = typeof(T); return this; }

        public InjectionBinding ToSingleton() { m_Singleton = true; return this; }

        public InjectionBinding ToValue(object value) { m_Value = value; m_Singleton = true; return this; }
    }

    public class InjectionBinder
    {
        readonly Dictionary<Type, InjectionBinding> m_Bindings = new Dictionary<Type, InjectionBinding>();

        public InjectionBinding Bind<T>()
        {
            var binding = new InjectionBinding(typeof(T));
            m_Bindings[typeof(T)] = binding;
            return binding;
        }

        public T GetInstance<T>() { return (T)GetInstance(typeof(T)); }

        public object GetInstance(Type type)
        {
            InjectionBinding b;
            if (!m_Bindings.TryGetValue(type, out b)) throw new InjectionException("Nothing is bound to " + type.FullName);
            if (b.m_Value != null) return b.m_Value;
            // This needs a parameterless constructor and runs no [PostConstruct] methods;
            // StrangeIoC's binder can inject constructor arguments and calls those methods after
            // injection.
            object made = Activator.CreateInstance(b.m_Concrete);
            if (b.m_Singleton) b.m_Value = made;
            Inject(made);
            return made;
        }

        /// <summary>Fills the [Inject] properties of the target; a payload value of a matching
        /// type is taken before a binding (as a command gets its signal's payload).</summary>
        public void Inject(object target, params object[] payload)
        {
            var unused = payload.ToList();
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!p.IsDefined(typeof(global::Inject), true)) continue;
                    object match = unused.FirstOrDefault(v => v != null && p.PropertyType.IsInstanceOfType(v));
                    if (match != null) unused.Remove(match);
                    p.SetValue(target, match ?? GetInstance(p.PropertyType));
                }
        }
    }
}
