// Stand-in for the Unity engine (UnityEngine.Object): names, Unity's "destroyed equals null" rule,
// Destroy, Instantiate, DontDestroyOnLoad and FindObjectsOfType, on the frame loop in Engine.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_InstanceId = ++s_NextId;
        string m_Name = string.Empty;
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? string.Empty; }
        }

        /// <summary>
        /// Internal in this stub; in Unity, GetInstanceID is public.
        /// </summary>
        internal int GetInstanceID() { return m_InstanceId; }

        static bool IsDead(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsDead(a) || IsDead(b)) return IsDead(a) && IsDead(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsDead(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsDead(this); }

        public override int GetHashCode() { return m_InstanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsDead(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsDead(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of any object it is given, unlike Unity, which keeps only root
            // objects (or components on them) and warns for the others.
            if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.LiveObjects().SelectMany(go => go.m_Components).OfType<T>()
                .Where(c => !(c is Component comp) || comp.gameObject.activeInHierarchy).ToArray();
        }

        // Called on a copy right after Instantiate made it: engine types copy their own state here.
        internal virtual void CopyFrom(Object original, Func<Object, Object> remap) { }

        internal virtual void OnEngineDestroy() { m_Destroyed = true; }
    }

    /// <summary>Assets that the game loads or makes (sprites, clips, materials...) are plain objects.</summary>
    public class ScriptableObject : Object
    {
        /// <summary>
        /// Internal in this stub, while Unity's CreateInstance is public.
        /// </summary>
        internal static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
