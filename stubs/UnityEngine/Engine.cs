// Stand-in for the Unity engine's player loop, and the host's hooks into it: scenes that the host
// builds, frames on a fixed clock that does not sleep, the lifecycle messages in Unity's order,
// coroutines, Invoke, deferred Destroy, Instantiate's copy, and blank placeholders for the
// serialized references that a scene or prefab leaves unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the frame loop and object lifecycle that the scripts depend on. Step moves the clock,
    /// switches any pending scene, and sends Start, Update, LateUpdate and OnGUI to live behaviours
    /// by reflection. Coroutines, Invoke calls, unscaled timers and delayed destroys resume or fire
    /// at set points within that frame. Objects made inside a Building scope wait until the scope
    /// ends: their unset serialized references are filled first, and only then do they get Awake
    /// and OnEnable. Clone copies an object tree and points references inside it at the copies. All
    /// of this state is static, and Reset clears it.
    /// </summary>
    public static class Engine
    {
        /// <summary>The host's scenes: what each one contains, built when the scene is loaded.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>Seconds of game time a frame advances (a power of two, so the clock adds up exactly).</summary>
        public const float FrameTime = 1f / 32f;

        /// <summary>Raised with the scene's name once a loaded scene is built and awake.</summary>
        public static event Action<string> sceneLoaded;

        public static string activeScene { get; private set; }

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<float, Action>> s_Timers = new List<KeyValuePair<float, Action>>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static long s_YieldOrder;
        static readonly List<KeyValuePair<Object, float>> s_Doomed = new List<KeyValuePair<Object, float>>();
        static readonly List<GameObject> s_Built = new List<GameObject>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        internal static bool s_LoadingTemplate;
        static int s_Building;
        static string s_PendingScene;

        internal enum Wait { NextFrame, Seconds, EndOfFrame, Child }

        internal sealed class Invocation
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public readonly float at;
            public Invocation(MonoBehaviour owner, string method, float at) { this.owner = owner; this.method = method; this.at = at; }
        }

        // ---- the host's side ----------------------------------------------------------------

        /// <summary>Loads a scene at the start of the next frame, as Unity does: every object not
        /// kept with DontDestroyOnLoad goes, then the host builds the scene.</summary>
        public static void LoadScene(string name) { s_PendingScene = name; }

        /// <summary>Objects made inside this scope are awoken together at its end, with their
        /// unset serialized references filled, as a scene's objects are when it loads.</summary>
        internal static IDisposable Building()
        {
            s_Building++;
            return new Scope(() =>
            {
                if (--s_Building > 0) return;
                GameObject[] built = s_Built.Where(g => !g.m_Destroyed).ToArray();
                s_Built.Clear();
                foreach (GameObject go in built) FillPlaceholders(go, 0);
                foreach (GameObject go in built.Where(g => g.transform.parent == null)) Awaken(go);
            });
        }

        sealed class Scope : IDisposable
        {
            readonly Action m_End;
            public Scope(Action end) { m_End = end; }
            public void Dispose() { m_End(); }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Every frame moves the clock by the same FrameTime, unlike Unity, where the time
            // between frames varies with how long each frame takes.
            Time.Advance(FrameTime);
            if (s_PendingScene != null) SwitchScene();
            foreach (MonoBehaviour b in Live().Where(b => !b.m_Started).ToArray())
            {
                if (!b.m_Live || b.m_Started) continue;
                b.m_Started = true;
                Send(b, "Start");
            }
            // No FixedUpdate is sent anywhere in this loop, while Unity calls it on its fixed
            // physics step.
            foreach (MonoBehaviour b in Live().Where(b => b.m_Started).ToArray())
                if (b.m_Live) Send(b, "Update");
            ResumeCoroutines(c => c.m_Wait == Wait.NextFrame && c.m_YieldFrame < Time.frameCount
                || c.m_Wait == Wait.Seconds && Time.time >= c.m_ResumeAt);
            foreach (Invocation i in s_Invokes.Where(i => Time.time >= i.at).ToArray())
            {
                s_Invokes.Remove(i);
                if (i.owner != null) Send(i.owner, i.method);
            }
            foreach (var t in s_Timers.Where(t => Time.unscaledTime >= t.Key).ToArray())
            {
                s_Timers.Remove(t);
                t.Value();
            }
            Animation.SampleAll();
            foreach (MonoBehaviour b in Live().Where(b => b.m_Started).ToArray())
                if (b.m_Live) Send(b, "LateUpdate");
            // OnGUI is sent once a frame here, while Unity sends it at least twice a frame, once
            // for the layout event and once for the repaint.
            foreach (MonoBehaviour b in Live().Where(b => b.m_Started).ToArray())
                if (b.m_Live) Send(b, "OnGUI");
            ResumeCoroutines(c => c.m_Wait == Wait.EndOfFrame);
            foreach (var d in s_Doomed.Where(d => Time.time >= d.Value).ToArray())
            {
                s_Doomed.Remove(d);
                DestroyNow(d.Key);
            }
        }

        /// <summary>Runs frames until the clock has gone on by the given seconds of real (unscaled) time.</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            do Step(); while (Time.unscaledTime < end);
        }

        /// <summary>Runs one frame with the key down: GetKeyDown and GetKey answer true during it.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.s_Pressed = key;
            try { Step(); }
            finally { Input.s_Pressed = null; }
        }

        /// <summary>Runs one frame in which the immediate-mode (OnGUI) button of that text is clicked.</summary>
        public static void ClickGUI(string text)
        {
            GUI.s_Clicked = text;
            try { Step(); }
            finally { GUI.s_Clicked = null; }
        }

        /// <summary>Tells every live behaviour that the application came to the front or went to the
        /// background, as a device does: it gains or loses focus and resumes or pauses.</summary>
        public static void Focus(bool focused)
        {
            foreach (MonoBehaviour b in Live().ToArray())
            {
                if (!focused) Send(b, "OnApplicationFocus", false);
                Send(b, "OnApplicationPause", !focused);
                if (focused) Send(b, "OnApplicationFocus", true);
            }
        }

        /// <summary>Tells every live behaviour that the application quits.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Live().ToArray()) Send(b, "OnApplicationQuit");
        }

        /// <summary>Destroys every object and clears the clock, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            s_Objects.Clear();
            s_Invokes.Clear();
            s_Timers.Clear();
            s_Coroutines.Clear();
            s_Doomed.Clear();
            s_Built.Clear();
            s_PendingScene = null;
            activeScene = null;
            sceneLoaded = null;
            Time.Restart();
            Random.Reseed();
            Input.multiTouchEnabled = true;
        }

        static void SwitchScene()
        {
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (GameObject go in s_Objects.Where(g => g.transform.parent == null && !g.m_KeepOnLoad).ToArray())
                DestroyNow(go);
            Action build;
            if (!Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because the host has no such scene.");
                return;
            }
            using (Building()) build();
            activeScene = name;
            sceneLoaded?.Invoke(name);
        }

        // ---- objects and lifecycle ----------------------------------------------------------

        internal static IEnumerable<GameObject> LiveObjects() { return s_Objects.Where(g => !g.m_Destroyed); }

        static IEnumerable<MonoBehaviour> Live()
        {
            return s_Objects.ToArray().SelectMany(g => g.m_Components).OfType<MonoBehaviour>().Where(b => b.m_Live);
        }

        internal static void Register(GameObject go)
        {
            if (go.m_IsTemplate) return;
            s_Objects.Add(go);
            if (s_Building > 0) s_Built.Add(go);
        }

        // A template object put under a live one (or the reverse) changes sides.
        internal static void Adopt(GameObject go, bool template)
        {
            foreach (Transform t in Subtree(go.transform))
            {
                t.gameObject.m_IsTemplate = template;
                if (template) s_Objects.Remove(t.gameObject);
                else if (!s_Objects.Contains(t.gameObject)) s_Objects.Add(t.gameObject);
            }
        }

        static IEnumerable<Transform> Subtree(Transform t)
        {
            yield return t;
            foreach (Transform c in t.m_Children.ToArray())
                foreach (Transform d in Subtree(c)) yield return d;
        }

        internal static void ComponentAdded(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || s_Building > 0 || !c.gameObject.activeInHierarchy) return;
            b.m_Awoken = true;
            Send(b, "Awake");
            if (b.m_Enabled && b.gameObject.activeInHierarchy && !b.m_Destroyed) Enable(b);
        }

        static void Awaken(GameObject root)
        {
            if (root.m_Destroyed || !root.activeInHierarchy || s_Building > 0) return;
            foreach (MonoBehaviour b in root.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                if (!b.m_Awoken)
                {
                    b.m_Awoken = true;
                    Send(b, "Awake");
                }
                if (b.m_Enabled && !b.m_Live && !b.m_Destroyed && root.activeInHierarchy) Enable(b);
            }
            foreach (Transform child in root.transform.m_Children.ToArray()) Awaken(child.gameObject);
        }

        static void Enable(MonoBehaviour b)
        {
            b.m_Live = true;
            Send(b, "OnEnable");
        }

        static void Disable(MonoBehaviour b)
        {
            b.m_Live = false;
            Send(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsTemplate || s_Building > 0) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now)
            {
                Awaken(go);
                return;
            }
            foreach (Transform t in Subtree(go.transform))
                foreach (MonoBehaviour b in t.gameObject.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.m_Live) Disable(b);
                    StopCoroutines(c => c.m_Owner == b);
                }
        }

        internal static void EnabledChanged(Behaviour behaviour, bool wasActiveAndEnabled)
        {
            var b = behaviour as MonoBehaviour;
            if (b == null || !b.m_Awoken) return;
            if (b.isActiveAndEnabled && !b.m_Live) Enable(b);
            else if (!b.isActiveAndEnabled && b.m_Live) Disable(b);
        }

        /// <summary>Calls the action (of a stand-in for outside code) once the seconds of real
        /// (unscaled) time have passed.</summary>
        internal static void After(float seconds, Action action)
        {
            s_Timers.Add(new KeyValuePair<float, Action>(Time.unscaledTime + seconds, action));
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            // A Transform passed here is left in place with no message, while Unity refuses to
            // destroy a Transform and logs an error.
            if (go != null)
            {
                Transform[] all = Subtree(go.transform).ToArray();
                foreach (Transform t in all)
                    foreach (MonoBehaviour b in t.gameObject.m_Components.OfType<MonoBehaviour>().ToArray())
                        if (b.m_Live) Disable(b);
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.m_Components.ToArray())
                        Finish(c);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                foreach (Transform t in all)
                {
                    t.gameObject.OnEngineDestroy();
                    s_Objects.Remove(t.gameObject);
                }
            }
            else if (comp != null && !(comp is Transform))
            {
                if (comp is MonoBehaviour b && b.m_Live) Disable(b);
                Finish(comp);
                comp.gameObject.m_Components.Remove(comp);
            }
            else if (comp == null)
            {
                obj.OnEngineDestroy();
            }
        }

        static void Finish(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopCoroutines(co => co.m_Owner == b);
                s_Invokes.RemoveAll(i => i.owner == b);
                if (b.m_Awoken) Send(b, "OnDestroy");
            }
            c.OnEngineDestroy();
        }

        // ---- messages -----------------------------------------------------------------------

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            s_Methods[key] = found;
            return found;
        }

        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, args);
                if (result is IEnumerator routine && message == "Start") StartCoroutine(b, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // ---- coroutines ---------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
            s_Coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => which(c)).ToArray())
            {
                c.m_Done = true;
                s_Coroutines.Remove(c);
            }
        }

        // Those due resume in the order that they yielded, as Unity's do.
        static void ResumeCoroutines(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in s_Coroutines.Where(due).OrderBy(c => c.m_YieldOrder).ToArray())
                if (!c.m_Done && s_Coroutines.Contains(c) && due(c)) Resume(c);
        }

        static void Resume(Coroutine co)
        {
            while (true)
            {
                bool more;
                try { more = co.m_Routine.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more || co.m_Done)
                {
                    co.m_Done = true;
                    s_Coroutines.Remove(co);
                    Coroutine parent = co.m_Parent;
                    if (parent != null && !parent.m_Done && parent.m_Child == co) Resume(parent);
                    return;
                }
                object current = co.m_Routine.Current;
                Coroutine child = current as Coroutine;
                if (current is IEnumerator nested) child = StartCoroutine(co.m_Owner, nested, null);
                if (child != null)
                {
                    if (child.m_Done) continue;
                    child.m_Parent = co;
                    co.m_Child = child;
                    co.m_Wait = Wait.Child;
                    return;
                }
                if (current is WaitForSeconds ws)
                {
                    co.m_Wait = Wait.Seconds;
                    co.m_ResumeAt = Time.time + ws.m_Seconds;
                }
                else co.m_Wait = current is WaitForEndOfFrame ? Wait.EndOfFrame : Wait.NextFrame;
                co.m_YieldFrame = Time.frameCount;
                co.m_YieldOrder = ++s_YieldOrder;
                return;
            }
        }

        // ---- Instantiate --------------------------------------------------------------------

        internal static Object Clone(Object original)
        {
            if (original is GameObject go) return CloneTree(go);
            if (original is Component c)
            {
                GameObject copy = CloneTree(c.gameObject);
                int index = c.gameObject.m_Components.IndexOf(c);
                return copy.m_Components[index];
            }
            var asset = (Object)Activator.CreateInstance(original.GetType());
            asset.name = original.name + "(Clone)";
            CopyFields(original, asset, original.GetType(), typeof(Object), o => o, true);
            return asset;
        }

        static GameObject CloneTree(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            bool wasTemplate = s_LoadingTemplate;
            s_LoadingTemplate = false;
            GameObject root;
            s_Building++;
            try { root = CopyObject(original, null, map); }
            finally
            {
                s_Building--;
                s_LoadingTemplate = wasTemplate;
            }
            root.name = original.name + "(Clone)";
            Func<Object, Object> remap = o => o != null && map.TryGetValue(o, out Object n) ? n : o;
            foreach (var pair in map)
            {
                var from = pair.Key as Component;
                if (from == null) continue;
                if (from is Transform) pair.Value.CopyFrom(from, remap);
                else CopyFields(from, pair.Value, from.GetType(), Boundary(from), remap, from.GetType().Assembly == typeof(Engine).Assembly);
            }
            foreach (GameObject made in map.Values.OfType<GameObject>()) s_Built.Remove(made);
            if (s_Building == 0) Awaken(root);
            else s_Built.Add(root);
            return root;
        }

        static GameObject CopyObject(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name);
            to.m_ActiveSelf = from.m_ActiveSelf;
            to.layer = from.layer;
            map[from] = to;
            map[from.transform] = to.transform;
            if (parent != null)
            {
                to.transform.m_Parent = parent;
                parent.m_Children.Add(to.transform);
            }
            foreach (Component c in from.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                to.AttachComponent(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in from.transform.m_Children)
                CopyObject(child.gameObject, to.transform, map);
            return to;
        }

        // The engine's own components copy all their state; the game's copy what Unity serializes.
        static Type Boundary(Component c)
        {
            return c is MonoBehaviour ? typeof(MonoBehaviour) : c is Behaviour ? typeof(Behaviour) : typeof(Component);
        }

        static void CopyFields(object from, object to, Type type, Type stop, Func<Object, Object> remap, bool all)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!all && !IsSerialized(f)) continue;
                    object value;
                    if (TryCopy(f.GetValue(from), remap, out value)) f.SetValue(to, value);
                }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool TryCopy(object value, Func<Object, Object> remap, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Object o) { copy = remap(o); return true; }
            if (value is Delegate) return false;
            if (value is Array array)
            {
                var result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopy(array.GetValue(i), remap, out object item)) result.SetValue(item, i);
                copy = result;
                return true;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    result.Add(TryCopy(item, remap, out object c) ? c : null);
                copy = result;
                return true;
            }
            // Generic dictionaries are copied into a clone here, though Unity does not serialize
            // dictionaries; in Unity the instantiated copy keeps whatever its own field
            // initializer gives.
            if (value is IDictionary dict && value.GetType().IsGenericType)
            {
                var result = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dict)
                    result[e.Key] = TryCopy(e.Value, remap, out object c) ? c : null;
                copy = result;
                return true;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && value.GetType().GetConstructor(Type.EmptyTypes) != null)
            {
                copy = Activator.CreateInstance(value.GetType());
                CopyFields(value, copy, value.GetType(), typeof(object), remap, false);
                return true;
            }
            return false;
        }

        // ---- placeholders for unset serialized references ------------------------------------

        internal static void FillPlaceholders(GameObject go, int depth)
        {
            foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.GetType().Assembly == typeof(Engine).Assembly) continue;
                for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerialized(f) && f.GetValue(b) == null)
                            f.SetValue(b, Placeholder(f.FieldType, f.Name, go, depth));
            }
        }

        static object Placeholder(Type type, string name, GameObject owner, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface) return null;
            // An unset GameObject or component reference gets a new child object here, while Unity
            // leaves such a reference null.
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (depth > 1) return null;
                var go = new GameObject(name);
                go.transform.m_Parent = owner.transform;
                owner.transform.m_Children.Add(go.transform);
                if (type == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
                go.AttachComponent((Component)Activator.CreateInstance(type));
                FillPlaceholders(go, depth + 1);
                return go.GetComponent(type);
            }
            // An unset asset reference gets a new blank asset named after the field, while Unity
            // leaves it null.
            if (typeof(Object).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }
    }
}
