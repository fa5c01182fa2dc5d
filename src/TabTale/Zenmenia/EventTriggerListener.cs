using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Hands an object's pointer-down to a callback with the object, for buttons that react on the
    /// touch itself rather than on the click.
    /// </summary>
    public class EventTriggerListener : MonoBehaviour, IPointerDownHandler
    {
        public Action<GameObject> onDown { get; set; }

        /// <summary>The object's listener, added on the first call.</summary>
        public static EventTriggerListener Get(GameObject pObj)
        {
            EventTriggerListener pListener = pObj.GetComponent<EventTriggerListener>();
            if (pListener == null)
            {
                pListener = pObj.AddComponent<EventTriggerListener>();
            }
            return pListener;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (onDown != null)
            {
                onDown(gameObject);
            }
        }
    }
}
