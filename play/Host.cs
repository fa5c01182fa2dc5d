using System;
using System.Linq;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Play
{
    /// <summary>
    /// The host's part: what Unity's player does for the game. It starts the first scene, runs
    /// frames on the engine stand-in's clock, and delivers the taps and drags that it is told to
    /// the objects of those names.
    /// </summary>
    public static class Host
    {
        /// <summary>A fresh start of the player: everything goes, the first scene is loaded, and
        /// the game runs for a second.</summary>
        public static void Start()
        {
            Engine.Reset();
            Scenes.Register();
            Engine.LoadScene(Scenes.First);
            Engine.Run(1f);
        }

        /// <summary>Runs the game for the given seconds of its clock.</summary>
        public static void Wait(float seconds) { Engine.Run(seconds); }

        /// <summary>Opens a scene as the host would.</summary>
        public static void Open(string scene)
        {
            Engine.LoadScene(scene);
            Engine.Run(1f);
        }

        /// <summary>What the running context has bound for the type.</summary>
        public static T Get<T>() { return Context.firstContext.injectionBinder.GetInstance<T>(); }

        /// <summary>The active object of that name (or path end, "Parent/Child"); the latest made
        /// when there are several, as the newest is on top, or the N-th made with "NAME#N".</summary>
        public static GameObject Find(string name)
        {
            int hash = name.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            GameObject[] found = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .Where(g => Path(g).EndsWith("/" + name)).ToArray();
            return n > 0 ? found.ElementAtOrDefault(n - 1) : found.LastOrDefault();
        }

        static string Path(GameObject go)
        {
            return (go.transform.parent == null ? string.Empty : Path(go.transform.parent.gameObject)) + "/" + go.name;
        }

        /// <summary>Pointer down, then up and click two frames later (a quick finger), and a frame
        /// after; the finger's touch and the tap go to FingerGestures too.</summary>
        public static bool Tap(string name)
        {
            GameObject go = Target(name);
            if (go == null) return false;
            var data = new PointerEventData { position = ScreenPoint(go) };
            PointerOver(go);
            FingerGestures.Raise(new FingerDownEvent());
            Func<bool> pressed = Press();
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Engine.Step();
            Engine.Step();
            if (pressed()) Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            // As Unity's: the click goes only if the finger is still on the object as it lifts.
            if (pressed())
            {
                string missed = Missed(go);
                if (missed == null) Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
                else Debug.Log("Host: " + name + missed + " as the finger lifts: no click");
            }
            FingerGestures.Raise(new TapGesture());
            FingerGestures.Raise(new FingerUpEvent());
            PointerOver(null);
            Engine.Step();
            return true;
        }

        /// <summary>Pointer down, a drag by (dx, dy) screen pixels over ten frames, pointer up.</summary>
        public static bool Drag(string name, float dx, float dy)
        {
            GameObject go = Target(name);
            if (go == null) return false;
            const int steps = 10;
            var data = new PointerEventData { position = ScreenPoint(go) };
            Vector2 start = data.position;
            PointerOver(go);
            FingerGestures.Raise(new FingerDownEvent());
            Func<bool> pressed = Press();
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            if (pressed()) Send<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = start });
            for (int i = 0; i < steps; i++)
            {
                Engine.Step();
                data.delta = new Vector2(dx / steps, dy / steps);
                data.position = data.position + data.delta;
                if (pressed()) Send<IDragHandler>(go, h => h.OnDrag(data));
                FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = data.position, DeltaMove = data.delta, TotalMove = data.position - start });
            }
            data.delta = Vector2.zero;
            if (pressed()) Send<IEndDragHandler>(go, h => h.OnEndDrag(data));
            if (pressed()) Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            FingerGestures.Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended, Position = data.position, TotalMove = data.position - start });
            FingerGestures.Raise(new FingerUpEvent());
            PointerOver(null);
            Engine.Step();
            return true;
        }

        /// <summary>The keyboard types the text into the input field of that name, once a tap has
        /// selected it: the field's text becomes the text.</summary>
        public static bool Type(string name, string text)
        {
            if (!Tap(name)) return false;
            UnityEngine.UI.InputField field = Find(name).GetComponent<UnityEngine.UI.InputField>();
            if (field == null || !field.isActiveAndEnabled)
            {
                Debug.Log("Host: " + name + " is no input field that takes typing");
                return false;
            }
            field.text = text;
            Engine.Step();
            return true;
        }

        // Whether the press that starts now still stands: the event system that took it is the
        // current one and has not been switched off since (that drops the press and its drag).
        static Func<bool> Press()
        {
            EventSystem system = EventSystem.current;
            int off = system.timesDisabled;
            return () => system == EventSystem.current && system.enabled && system.timesDisabled == off;
        }

        static GameObject Target(string name)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                Debug.Log("Host: no active object named " + name);
                return null;
            }
            string missed = Missed(go);
            if (missed == null) return go;
            Debug.Log("Host: " + name + missed);
            return null;
        }

        // Why a touch does not reach the object now (null when it does).
        static string Missed(GameObject go)
        {
            if (EventSystem.current == null || !EventSystem.current.enabled) return " is not reached: input is off";
            if (!go.activeInHierarchy || !Hittable(go)) return " takes no touch (not a raycast target, or scaled to nothing)";
            GameObject[] popups = TouchablePopups();
            if (popups != null && !popups.Any(p => Within(go.transform, p))) return " is under a popup's mask";
            Vector3 point = ScreenPoint(go);
            if (!(point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height && point.z >= 0f)) return " is off the screen";
            GameObject cover = Cover(go, point);
            return cover == null ? null : " is under " + cover.name;
        }

        // As Unity's raycast: a raycast-target graphic of a canvas sorted above the object's own
        // that stands over the point takes the touch.
        static GameObject Cover(GameObject go, Vector2 point)
        {
            Canvas own = go.GetComponentInParent<Canvas>();
            int order = own == null ? 0 : own.sortingOrder;
            foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.enabled && c.sortingOrder > order))
                foreach (UnityEngine.UI.Graphic g in canvas.GetComponentsInChildren<UnityEngine.UI.Graphic>())
                {
                    Vector2 offset = point - (Vector2)g.transform.position, size = g.rectTransform.sizeDelta;
                    if (g.enabled && Hittable(g.gameObject) && Mathf.Abs(offset.x) <= size.x / 2f && Mathf.Abs(offset.y) <= size.y / 2f) return g.gameObject;
                }
            return null;
        }

        static bool Within(Transform t, GameObject root)
        {
            for (; t != null; t = t.parent)
                if (t.gameObject == root) return true;
            return false;
        }

        // While a masked popup is open, its full-screen mask takes the touches: only it and the
        // popups above it can be reached (null: everything can).
        static GameObject[] TouchablePopups()
        {
            var popups = Context.firstContext == null ? null : Get<TabTale.IModalityManager>() as TabTale.ModalityManager;
            return popups == null ? null : popups.TouchablePopups;
        }

        // As Unity's raycast: an object whose graphics are none of them raycast targets, one
        // under a canvas group that blocks no raycasts, or one scaled to nothing, is not hit.
        static bool Hittable(GameObject go)
        {
            UnityEngine.UI.Graphic[] graphics = go.GetComponents<UnityEngine.UI.Graphic>();
            if (graphics.Length > 0 && graphics.All(g => !g.raycastTarget)) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return false;
                if (t.localScale.x == 0f || t.localScale.y == 0f) return false;
            }
            return true;
        }

        // A UI object stands at its position on the screen; a scene object (one with a renderer or
        // a collider and no UI graphic) is where the main camera shows it.
        static Vector3 ScreenPoint(GameObject go)
        {
            bool inScene = go.GetComponent<Renderer>() != null || go.GetComponent<Collider>() != null;
            if (!inScene || go.GetComponentInParent<UnityEngine.UI.Graphic>() != null || Camera.main == null) return (Vector2)go.transform.position;
            return Camera.main.WorldToScreenPoint(go.transform.position);
        }

        // The event system hears whether the finger is on a UI object (one with a graphic, or
        // anything while a masked popup is open) or on the scene; null when the finger leaves.
        static void PointerOver(GameObject go)
        {
            if (EventSystem.current == null) return;
            bool onUI = go != null && (go.GetComponent<UnityEngine.UI.Graphic>() != null || TouchablePopups() != null);
            EventSystem.current.SetPointerOver(onUI ? go : null);
        }

        // As Unity's event system does: the event goes to the nearest object, from the target up
        // through its parents, that has an enabled handler for it.
        static void Send<T>(GameObject go, Action<T> call) where T : IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                T[] handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (T h in handlers)
                {
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }

        /// <summary>Runs the commands of a command line: tap NAME, drag NAME DX DY, type NAME TEXT,
        /// key KEY, gui TEXT, wait SECONDS, open SCENE, focus on|off, quit.</summary>
        public static void Run(string[] args)
        {
            Start();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "tap": Tap(args[++i]); break;
                    case "drag": Drag(args[++i], Number(args[++i]), Number(args[++i])); break;
                    case "type": Type(args[++i], args[++i]); break;
                    case "key": Engine.PressKey(Enum.Parse<KeyCode>(args[++i], true)); break;
                    case "gui": Engine.ClickGUI(args[++i]); break;
                    case "wait": Wait(Number(args[++i])); break;
                    case "open": Open(args[++i]); break;
                    case "focus": Engine.Focus(args[++i] == "on"); break;
                    case "quit": Engine.Quit(); break;
                    default: throw new ArgumentException("Unknown command: " + args[i]);
                }
            }
            Engine.Run(1f);
        }

        static float Number(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }
    }
}
