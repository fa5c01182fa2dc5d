/*
 * Drags this object sideways: on each drag, the pointer's world x from UICamera is clamped between
 * -10004.4 and -9995.6, keeping y and z.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameBalanceButtonView : MonoBehaviour, IDragHandler
{

    [SerializeField]
    private Camera UICamera;
    public void OnDrag(PointerEventData eventData)
    {
        float xPos = Mathf.Clamp(UICamera.ScreenToWorldPoint(eventData.position).x, -10004.4f, -9995.6f);
        transform.position = new Vector3(xPos, transform.position.y, transform.position.z);
    }
    
    public void Start()
    {

    }
}
