// Stand-in for the publisher's SDK modality (popup) manager: a popup is the prefab at the handle's
// Resources path, instantiated when added and kept on a stack until it closes; nothing is drawn.
// A masked popup's full-screen mask takes the touches below it (TouchablePopups).
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
    public enum IModalMaskType { Masked, NonMasked }

    public interface IModalHandle
    {
        /// <summary>The popup's root object (null until it is open).</summary>
        GameObject Parent { get; }

        /// <summary>Raised once, when the popup has closed.</summary>
        event Action<IModalHandle> CloseCompleteEvent;

        void Close();
    }

    public class AppModalHandle : IModalHandle
    {
        internal readonly string m_PrefabPath;
        internal readonly IModalMaskType m_MaskType;
        internal ModalityManager m_Manager;
        internal bool m_Closed;

        public AppModalHandle(string prefabPath, IModalMaskType magnitude = IModalMaskType.Masked)
        {
            m_PrefabPath = prefabPath;
            m_MaskType = magnitude;
        }

        public GameObject Parent { get; internal set; }

        public event Action<IModalHandle> CloseCompleteEvent;

        /// <summary>Takes the popup off the stack at once, destroys it at the end of the frame
        /// and raises CloseCompleteEvent.</summary>
        public void Close()
        {
            if (m_Closed) return;
            m_Closed = true;
            if (m_Manager != null) m_Manager.Remove(this);
            if (Parent != null) UnityEngine.Object.Destroy(Parent);
            CloseCompleteEvent?.Invoke(this);
        }

        // The popup went with its scene (or was destroyed by the game): it leaves the stack, but
        // it did not close, so no close event.
        internal void Lost()
        {
            if (m_Closed) return;
            m_Closed = true;
            if (m_Manager != null) m_Manager.Remove(this);
        }
    }

    public interface IModalityManager
    {
        bool IsModalPresent { get; }

        IModalHandle Add(AppModalHandle handle, bool overlay = false, bool closeOthers = false);
    }

    /// <summary>Opens each popup at once on top of the stack. The overlay flag is only kept (the
    /// host draws nothing); closeOthers closes the popups already open first.</summary>
    public class ModalityManager : IModalityManager
    {
        readonly List<AppModalHandle> m_Stack = new List<AppModalHandle>();

        public bool IsModalPresent
        {
            get
            {
                // A popup destroyed without closing (its scene went) is no longer present.
                m_Stack.RemoveAll(h => !ReferenceEquals(h.Parent, null) && h.Parent == null);
                return m_Stack.Count > 0;
            }
        }

        public IModalHandle Add(AppModalHandle handle, bool overlay = false, bool closeOthers = false)
        {
            if (closeOthers)
                foreach (AppModalHandle open in m_Stack.ToArray()) open.Close();
            var prefab = (GameObject)Resources.Load(handle.m_PrefabPath, typeof(GameObject));
            if (prefab == null)
            {
                Debug.LogError("Modality: no popup prefab at '" + handle.m_PrefabPath + "'");
                return handle;
            }
            handle.m_Manager = this;
            handle.m_Closed = false;
            m_Stack.Add(handle);
            GameObject popup = UnityEngine.Object.Instantiate(prefab);
            // On the SDK's popup canvas, which covers the screen: its centre is the screen's.
            popup.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            handle.Parent = popup;
            AppModalView view = popup.GetComponent<AppModalView>();
            if (view == null) view = popup.AddComponent<AppModalView>();
            view.m_Handle = handle;
            Debug.Log("Modality: open " + handle.m_PrefabPath + " (" + handle.m_MaskType + ")");
            return handle;
        }

        /// <summary>The host's side: while a masked popup is open, the popups that a touch can
        /// reach (the topmost masked one and those opened above it); null while none is open.</summary>
        public GameObject[] TouchablePopups
        {
            get
            {
                if (!IsModalPresent) return null;
                int masked = m_Stack.FindLastIndex(h => h.m_MaskType == IModalMaskType.Masked);
                return masked < 0 ? null : m_Stack.Skip(masked).Select(h => h.Parent).ToArray();
            }
        }

        internal void Remove(AppModalHandle handle) { m_Stack.Remove(handle); }
    }

    /// <summary>The component on a popup's root that closes it.</summary>
    public class AppModalView : GameView
    {
        internal AppModalHandle m_Handle;

        public void Close()
        {
            if (m_Handle != null) m_Handle.Close();
            else Destroy(gameObject);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_Handle != null) m_Handle.Lost();
        }
    }

    public class CCPopupViewCloseSignal : Signal { }
}
