/*
 * Positions a UI button over a 3D object seen by the main camera and manages a crew entry's state:
 * locked, free by video, or unlocked. Each LateUpdate projects the followed transform through the
 * main camera into the UI camera and scales the button with it. Init finds the UI camera and
 * evaluates the lock state, and every dispatch of the refresh signal evaluates it again. Each
 * evaluation toggles the lock and get-free markers and then invokes refeshStateCallBack. A click
 * on a locked entry opens a watch confirmation popup, or the mini store when no video is ready. A
 * successful reward unlocks the crew, plays an effect and dispatches the refresh.
 */
using System;
using UnityEngine;
using TabTale.Zenmenia;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Publishing;

public class CrewGroundControl : GameView, IUIButton, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// Invoked at the end of every lock-state evaluation, so an owner can read the new IsUnLocked
    /// value.
    /// </summary>
    public Action refeshStateCallBack;

    /// <summary>
    /// Object in the 3D scene that the button follows; while it is null, LateUpdate does no
    /// positioning.
    /// </summary>
    Transform _flowTransform;
    float distance;
    public GameObject mLockekObj;
    public GameObject mGetFreeObj;

    /// <summary>
    /// True when isNeverLock is set, or when the crew is purchased, earned by video, or at the
    /// current group index.
    /// </summary>
    bool mIsUnlocked;
    /// <summary>
    /// Only evaluated while locked: true when ads may be shown and the plugin reports a video
    /// ready.
    /// </summary>
    bool mIsRvReady;
    public bool isNeverLock;

    /// <summary>
    /// Purchasing this product unlocks the crew; it defaults to the all-items product.
    /// </summary>
    public GameProductID targetProductId = GameProductID.AllItems;

    public GameObject getFreeEffect;
    public string crewName;
    /// <summary>
    /// Compared with the record model's current crew group index; a match counts as unlocked.
    /// </summary>
    public int crewIndex;
    /// <summary>
    /// Added to the projected point after being multiplied by the followed object's x scale in
    /// UpdatePos.
    /// </summary>
    public Vector3 offset;
    public Camera UICamera;

    /// <summary>
    /// Recorded in OnRegister; pointer down scales the button to 110% of it and pointer up restores
    /// it.
    /// </summary>
    Vector3 defaultScale;

    [SerializeField]
    private ButtonLayerType _type = ButtonLayerType.None;

    [SerializeField]
    private bool _useAnimation = true;

    [SerializeField]
    private bool _allowTouch = true;

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public IRewardedAds rewardedAds { get; set; }

	[Inject]
	public RequestRefreshButtonRvSignal refreshRvSignal {get;set;}

    [Inject]
    public RequestRewardedAdsSignal requestRvSignal { get; set; }

    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

	[Inject]
	public GamePluginManager pluginManager{ get; set;}

    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }

    public Transform flowTransform
    {
        get
        {
            return _flowTransform;

        }
        set
        {
            _flowTransform = value;
            if (_flowTransform != null)
            {
                // Absolute z gap between the main camera and the target; for example, a camera at
                // z -10 and a target at z 5 give 15.
                distance = Mathf.Abs(Camera.main.transform.position.z - _flowTransform.position.z);
            }
        }
    }

    public bool IsUnLocked
    {
        get
        {
            return mIsUnlocked;
        }
    }

    public ButtonLayerType type
    {
        get
        {
            return _type;
        }
        set
        {
            _type = value;
        }
    }
    public bool useAnimation
    {
        get
        {
            return _useAnimation;
        }
        set
        {
            _useAnimation = value;
        }
    }
    public bool allowTouch
    {
        get
        {
            return _allowTouch;
        }
        set
        {
            this._allowTouch = value;
        }
    }

    protected override void OnRegister()
    {
        base.OnRegister();

        // Every dispatch of the refresh signal re-evaluates the lock state, including the one sent
        // from RewardResultEvent.
        refreshRvSignal.AddListener(InitLoackStatus);

        defaultScale = transform.localScale;
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();

        refreshRvSignal.RemoveListener(InitLoackStatus);

    }

    void LateUpdate()
    {
        // Skips positioning until Init has found the UI camera and a follow target has been
        // assigned.
        if (UICamera == null || flowTransform == null)
        {
            return;
        }
        UpdatePos();
    }

    void UpdatePos()
    {
        // Converts the world position to screen pixels with the main camera, then into the UI
        // camera's world space, so the button overlays the object.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(flowTransform.position);

        Vector3 worldPos = UICamera.ScreenToWorldPoint(screenPoint);


        // Offset and size both follow the target's x scale; for example, an x scale of 0.5 halves
        // the offset and sets the button to half size.
        transform.position = worldPos + offset * flowTransform.transform.localScale.x;
        transform.localScale = Vector3.one * flowTransform.transform.localScale.x;
        
    }

    public void Init()
    {
        // The UI camera is looked up by object name; LateUpdate does nothing until UICamera is
        // set.
        UICamera = GameObject.Find("Camera_UI2").GetComponent<Camera>();

        InitLoackStatus();
    }

    void OnEnable()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!allowTouch)
        {
            return;
        }
        if (useAnimation)
        {
            transform.localScale = defaultScale * 1.1f;
        }

        this.soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!allowTouch)
        {
            return;
        }
        if (useAnimation)
        {
            transform.localScale = defaultScale;
        }
    }

	void InitLoackStatus(){

        // isNeverLock skips every other check. Otherwise a purchase, a stored video unlock under
        // crewName, or a matching group index unlocks the crew.
        mIsUnlocked = isNeverLock ? true : (StoreData.Instance.IsPurchased(targetProductId) || gameData.GetExistRvButtonData(crewName) || recordStateModel.curCrewGroupIndex == crewIndex);
        if (!mIsUnlocked)
        {
            // A video is offered only when the record model allows ads and the plugin also reports
            // one ready.
            mIsRvReady = recordStateModel.CanShowAds;
            if (mIsRvReady)
            {
                mIsRvReady = pluginManager.RvIsReady;
            }

            if (mIsRvReady)
            {
                // An impression event, tagged with the crew name, is logged on every evaluation
                // that finds a video available.
                var data = "Crew Selection_"+crewName;
                pluginManager.LogEvent("Video_Available_Impression", "Impression", data);
            }

            // While locked, exactly one marker shows: get-free when a video is ready, the lock
            // otherwise.
            mLockekObj.SetActive(!mIsRvReady);
            mGetFreeObj.SetActive(mIsRvReady);
        }
        else
        {
            // Unlocked entries hide both markers.
            mLockekObj.SetActive(false);
            mGetFreeObj.SetActive(false);
        }

        if (refeshStateCallBack != null)
        {
            refeshStateCallBack.Invoke();
        }
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks on unlocked entries do nothing.
        if (!mIsUnlocked)
        {
            if (mIsRvReady)
            {
                // In debug mode the popup's result goes straight to RewardResultEvent; otherwise
                // an ad is requested through the signal.
                StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((bool isDebugMode, bool success) => {
                    if (isDebugMode)
                    {
                        var data = "Crew Selection_" + crewName;
                        pluginManager.LogEvent("Video_Clicked", "Clicks", data);

                        RewardResultEvent(success, new GameElementData(GameElementType.State, crewName));
                    }else
                    {
                        var data = "Crew Selection_" + crewName;
                        pluginManager.LogEvent("Video_Clicked", "Clicks", data);

                        // The listener is added before the request is dispatched so the result can
                        // be received; RewardResultEvent removes it after handling a result for
                        // this crew.
                        rewardAdResultSignal.AddListener(RewardResultEvent);
                        requestRvSignal.Dispatch(new GameElementData(GameElementType.State, crewName));
                    }
                }));
            }
            else
            {
                // With no video ready, clicking a locked entry opens the mini store popup.
                GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
            }
            return;
        }
    }

    void RewardResultEvent(bool pResult, GameElementData pData)
    {
        // Several buttons can listen to the same result signal, so a result keyed to another crew
        // name is ignored and this listener stays attached.
        if (pData.key != crewName)
        {
            // not our ad
            return;
        }

        if (pResult)
        {
            if (getFreeEffect != null)
            {
                // The effect is parented to the button and reset to its local origin, zero
                // rotation and unit scale.
                GameObject tempEffect = GameObject.Instantiate(getFreeEffect) as GameObject;
                tempEffect.transform.SetParent(transform);
                tempEffect.transform.localPosition = Vector3.zero;
                tempEffect.transform.localEulerAngles = Vector3.zero;
                tempEffect.transform.localScale = Vector3.one;
            }

            // Recording the crew name makes GetExistRvButtonData return true, so the refresh
            // dispatched below unlocks this entry.
            gameData.AddRvGetButtonDatas(crewName);
        }
        // The refresh is sent on success and on failure, so every listening button re-evaluates
        // its state.
        refreshRvSignal.Dispatch();

        rewardAdResultSignal.RemoveListener(RewardResultEvent);
        if (pResult)
        {
            // Only a successful reward sends the Select name-button signal.
            nameButtonSignal.Dispatch("Select");
        }
       
    }

	
}
