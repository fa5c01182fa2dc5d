using System;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The in-house button: a press shrinks it a little and reports onPress, a tap reports onClick
/// with the button. ButtonID tells the popup that handles it which button it is; a disabled
/// button (m_Enable false) takes no press or tap.
/// </summary>
public class CCButton : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [SerializeField]
    private GameButtonID m_ButtonID = GameButtonID.None;

    public bool m_Enable = true;

    /// <summary>
    /// Whether a press shrinks the button.
    /// </summary>
    public bool PressAnimation = true;

    /// <summary>
    /// Called with the button when it is tapped; popups set it to their OnButtonClick.
    /// </summary>
    public Action<CCButton> onClick { get; set; }

    /// <summary>
    /// Called with the button and whether it is now held.
    /// </summary>
    public Action<CCButton, bool> onPress = delegate { };

    private Vector3 m_NormalScale = Vector3.one;

    public GameButtonID ButtonID
    {
        get { return m_ButtonID; }
    }

    protected override void Awake()
    {
        base.Awake();
        m_NormalScale = transform.localScale;
    }

    /// <summary>
    /// A button hidden while held comes back at its normal size.
    /// </summary>
    protected virtual void OnEnable()
    {
        transform.localScale = m_NormalScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_Enable)
        {
            OnButtonPress(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_Enable)
        {
            OnButtonPress(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_Enable)
        {
            OnButtonClick();
        }
    }

    protected virtual void OnButtonPress(bool press)
    {
        if (PressAnimation)
        {
            transform.localScale = press ? m_NormalScale * 0.9f : m_NormalScale;
        }
        onPress(this, press);
    }

    protected virtual void OnButtonClick()
    {
        if (onClick != null)
        {
            onClick(this);
        }
    }
}
