// Stand-in for the Unity engine's event system: the pointer and drag handler interfaces that the
// host's taps and drags are delivered through, and the scene's EventSystem (input on or off; off
// drops the press and drag under way).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public class UIBehaviour : MonoBehaviour { }

    /// <summary>The scene's event system; while it is disabled the host's taps reach nothing.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        public int pixelDragThreshold { get; set; } = 10;

        GameObject m_PointerOver;

        /// <summary>Whether the finger that is down went down on a UI object (the host says where
        /// each touch goes down).</summary>
        public bool IsPointerOverGameObject() { return m_PointerOver != null; }

        /// <summary>The host's side: the finger went down on this UI object, or on none (null, also
        /// when the finger leaves the screen).</summary>
        public void SetPointerOver(GameObject uiObject) { m_PointerOver = uiObject; }

        /// <summary>The host's side: the times the system was switched off. Each drops the press
        /// and the drag of the finger that is down, as Unity's input module forgets its pointers.</summary>
        public int timesDisabled { get; private set; }

        void OnEnable() { current = this; }

        void OnDisable() { timesDisabled++; }

        void OnDestroy()
        {
            if (current == this) current = null;
        }
    }
}
