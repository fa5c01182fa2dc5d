using System.Collections;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;

/// <summary>
/// The in-house popup: the content of a popup that the modality manager opened (its AppModalView
/// is on the popup's root). At Start it hands the taps of the CCButtons under it to OnButtonClick,
/// grows in with Show and then runs OnShow; ClosePopup shrinks it with Hide and closes it in
/// OnDelayClose.
/// </summary>
public class CCPopupView : GameView
{
    [Inject]
    public GameMainController m_MainCtrl { get; set; }

    [Inject]
    public StoreData storeData { get; set; }

    /// <summary>
    /// The popup's modal view, found at Start; closing it closes the popup at once.
    /// </summary>
    protected AppModalView _view;

    /// <summary>
    /// Close while the popup is closing or closed, none before.
    /// </summary>
    protected PopupStatus m_status = PopupStatus.none;

    /// <summary>
    /// The popup's key (the stores are "store").
    /// </summary>
    protected string popupkey = string.Empty;

    /// <summary>
    /// Set by a popup whose close came from its close button.
    /// </summary>
    public bool ClosePopupByCloseBtn;

    private const float AnimationTime = 0.3f;

    protected override void Start()
    {
        base.Start();
        _view = GetComponentInParent<AppModalView>();

        // Buttons that already have a handler (set in Awake or by another view) keep it.
        foreach (CCButton button in GetComponentsInChildren<CCButton>(true))
        {
            if (button.onClick == null)
            {
                button.onClick = OnButtonClick;
            }
        }

        StartCoroutine(Showing());
    }

    private IEnumerator Showing()
    {
        yield return new WaitForSeconds(Show());

        if (m_status != PopupStatus.Close)
        {
            OnShow();
        }
    }

    /// <summary>
    /// Starts the popup's appearance and answers how long it takes.
    /// </summary>
    protected virtual float Show()
    {
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, AnimationTime).setEase(LeanTweenType.easeOutBack);
        return AnimationTime;
    }

    /// <summary>
    /// Runs once the popup has appeared, unless it is closing by then.
    /// </summary>
    protected virtual void OnShow()
    {
    }

    /// <summary>
    /// Starts the popup's disappearance and answers how long it takes.
    /// </summary>
    protected virtual float Hide()
    {
        LeanTween.scale(gameObject, Vector3.zero, AnimationTime).setEase(LeanTweenType.easeInBack);
        return AnimationTime;
    }

    /// <summary>
    /// Hides the popup, then closes it (OnDelayClose); a popup already closing is left alone.
    /// </summary>
    public void ClosePopup()
    {
        if (m_status == PopupStatus.Close)
        {
            return;
        }
        m_status = PopupStatus.Close;
        StartCoroutine(Closing());
    }

    private IEnumerator Closing()
    {
        yield return new WaitForSeconds(Hide());
        OnDelayClose();
    }

    /// <summary>
    /// Closes the popup once it is hidden.
    /// </summary>
    public virtual void OnDelayClose()
    {
        if (_view != null)
        {
            _view.Close();
        }
    }

    /// <summary>
    /// The back key closes the popup. Answers true when the popup was already closing, so the
    /// press has nothing left to do.
    /// </summary>
    public virtual bool OnBackButtonPress()
    {
        if (m_status == PopupStatus.Close)
        {
            return true;
        }
        ClosePopup();
        return false;
    }

    /// <summary>
    /// A tap on one of the popup's buttons; popups handle their buttons by ButtonID.
    /// </summary>
    protected virtual void OnButtonClick(CCButton button)
    {
    }
}
