/*
 * Drives one selectable effect-pack button. On start and on every refresh signal, InitLoackStatus
 * decides whether the pack is locked and which overlay to show: the plain lock, the
 * free-with-video badge or the rank badge. OnPointerClick then selects the pack through gameData,
 * or sends a locked tap to a rewarded-video prompt or a store popup. A video result comes back
 * through RewardResultEvent, which records the grant in gameData and dispatches the refresh signal
 * so listening items re-evaluate their locks. The GameObject name serves as the key for grants,
 * logged events and the used-pack record.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using TabTale;
using TabTale.Zenmenia;

public class EffectPackItemView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// Parameter names passed to pluginManager.LogEvent for the video-available event and the
    /// video-clicked event.
    /// </summary>
    private const string rvFlurryAvailKey = "Impression";
    private const string rvFlurryClickKye = "Clicks";

    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public GameStateModel stateModel { get; set; }
    [Inject]
    public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public StoreData storeData { get; set; }
    [Inject]
    public GameMainController mainController { get; set; }
    [Inject]
    public RequestRewardedAdsSignal requestRvSignal { get; set; }
    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal { get; set; }
    [Inject]
    public GameRecordStateModel recorstateModel { get; set; }
    [Inject]
    public MusicManager musicManager { get; set; }

    [SerializeField]
    private bool isLocked;
    /// <summary>
    /// Plain lock overlay, shown when no other lock badge applies and also when a video-locked pack
    /// has no ad ready.
    /// </summary>
    public GameObject mLockekObj;

    /// <summary>
    /// When set, InitLoackStatus skips every lock check and the pack is always selectable.
    /// </summary>
    public bool neverLocked;
    /// <summary>
    /// Rank-gated pack; Start switches it to the video lock once its name is found in the used-pack
    /// record.
    /// </summary>
    public bool useRankLock;
    bool rankLock;
    public int rankLockLevel;
    public GameObject rankLockUI;

    public bool useRvLock;
    /// <summary>
    /// Cached from pluginManager.RvIsReady at the last InitLoackStatus; OnPointerClick trusts this
    /// cached value rather than querying again.
    /// </summary>
    private bool mIsRvReady = false;
    public GameObject getFreeObj;
    public GameObject getFreeEffect;

    /// <summary>
    /// Set when OnPointerClick pauses playing music before an ad; RewardResultEvent resumes the
    /// music when it sees this flag.
    /// </summary>
    private bool shouldResumeMusic = false;

    /// <summary>
    /// Key for this pack (the GameObject name, set in OnRegister) used for video grants, logged
    /// events and the used-pack record.
    /// </summary>
    string rvFlurryValue = string.Empty;
    /// <summary>
    /// Only gates the press sound in OnPointerDown; it does not block selection.
    /// </summary>
    bool enableClick = true;
    [SerializeField]
    private int packIndex;

    protected override void OnRegister()
    {
        rvFlurryValue = this.gameObject.name;

        base.OnRegister();

        // Any dispatch of the refresh signal, including the one another item sends after its own
        // video result, re-runs the lock evaluation here.
        refreshRvSignal.AddListener(InitLoackStatus);
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();

        refreshRvSignal.RemoveListener(InitLoackStatus);
    }

    protected override void Start()
    {
        base.Start();

        // A rank-locked pack that has been selected once (OnPointerClick appends its name to
        // HaveUseEffectPack) is treated as video-locked from then on. The check is a substring
        // match on that record.
        if (useRankLock == true)
        {
            if (recorstateModel.HaveUseEffectPack.Contains(rvFlurryValue))
            {
                useRankLock = false;
                useRvLock = true;
            }
        }

        InitLoackStatus();
    }

    void InitLoackStatus()
    {
        // Every overlay is hidden first, so each evaluation starts clean and only the branch taken
        // below turns one back on.
        if (mLockekObj != null)
        {
            mLockekObj.SetActive(false);
        }
        if (getFreeObj != null)
        {
            getFreeObj.SetActive(false);
        }
        if (rankLockUI != null)
        {
            rankLockUI.SetActive(false);
        }
        if (neverLocked == true)
        {
            isLocked = false;
        }
        else
        {
            // Apart from neverLocked, a pack is locked exactly when the UltimateDance product has
            // not been purchased, so that single purchase unlocks it.
            isLocked = neverLocked ? false : !storeData.IsPurchased(GameProductID.UltimateDance);
        }

        if (isLocked == true)
        {
            // A video grant stored under this pack's key unlocks it. Otherwise the free badge
            // shows if an ad is ready and the plain lock shows if not, and the availability event
            // is logged on each evaluation that finds an ad ready.
            if (useRvLock == true)
            {
                isLocked = !gameData.GetExistRvButtonData(rvFlurryValue);
                if (isLocked == true)
                {
                    mIsRvReady = pluginManager.RvIsReady;
                    if (mIsRvReady == true)
                    {
                        pluginManager.LogEvent("Video_Available_Impression", rvFlurryAvailKey, rvFlurryValue);
                    }

                    if (mLockekObj != null)
                    {
                        mLockekObj.SetActive(!mIsRvReady);
                    }
                    if (getFreeObj != null)
                    {
                        getFreeObj.SetActive(mIsRvReady);
                    }
                }
            }
            else if (useRankLock == true)
            {
                // Locked while curRankLevel is greater than rankLockLevel; for example,
                // curRankLevel 5 and rankLockLevel 3 give locked, and 2 against 3 gives unlocked.
                // The badge sprite is loaded as "league" plus the level, e.g. "league3".
                rankLock = mainController.curRankLevel > rankLockLevel;

                if (rankLockUI != null)
                {
                    rankLockUI.SetActive(rankLock);

                    var tmpSprite = Resources.Load<Sprite>("league" + rankLockLevel.ToString()); 
                    rankLockUI.GetComponent<Image>().sprite = tmpSprite;
                    rankLockUI.GetComponent<Image>().SetNativeSize();
                }

                isLocked = rankLock;
            }
            else
            {
                // Neither video nor rank lock applies, so only the plain lock is shown and a tap
                // leads to the mini store.
                if (mLockekObj != null)
                {
                    mLockekObj.SetActive(true);
                }
            }
        }
    }

    private void RewardResultEvent(bool pResult, GameElementData pData)
    {
        // The result signal is shared by every item that requested an ad, so the key check stops
        // another item's ad from granting this one.
        if (pData.key != rvFlurryValue)
        {
            return;
        }

        // Resumes the music that OnPointerClick paused before the ad.
        if (shouldResumeMusic)
        {
            musicManager.MusicPlay();
        }

        if (pResult == true)
        {
            if (getFreeEffect != null)
            {
                // The celebration effect is parented to this button and placed at its centre with
                // a fixed scale.
                GameObject tmpEffect = GameObject.Instantiate<GameObject>(getFreeEffect);
                tmpEffect.transform.SetParent(transform);
                tmpEffect.transform.localPosition = Vector3.zero;
                tmpEffect.transform.localEulerAngles = Vector3.zero;
                tmpEffect.transform.localScale = new Vector3(160f, 130f, 1f);
            }

            // Recording the grant before the refresh dispatch below lets InitLoackStatus find
            // GetExistRvButtonData true and unlock the pack.
            gameData.AddRvGetButtonDatas(rvFlurryValue);
        }

        refreshRvSignal.Dispatch();

        // The listener is added for each real ad request in OnPointerClick, so it is removed once
        // this item's result has been handled.
        rewardAdResultSignal.RemoveListener(RewardResultEvent);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isLocked)
        {
            if (useRvLock == true && mIsRvReady == true)
            {
                // Runs only when the cached mIsRvReady was true at the last evaluation. The
                // confirm popup is a coroutine on this view, and its callback runs after the
                // player confirms.
                base.StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((bool isDebugMode, bool success) =>
                {
                    // In debug mode the popup's success flag is applied directly through
                    // RewardResultEvent, with no ad request, no music pause and no result
                    // listener.
                    if (isDebugMode)
                    {
                        pluginManager.LogEvent("Video_Clicked", rvFlurryClickKye, rvFlurryValue);
                        RewardResultEvent(success, new GameElementData(GameElementType.State, rvFlurryValue));
                    }
                    else
                    {
                        // Music is paused only if it was playing, so RewardResultEvent resumes
                        // only what was paused here.
                        if (musicManager.MusicIsPlaying())
                        {
                            musicManager.MusicPause();
                            this.shouldResumeMusic = true;
                        }

                        pluginManager.LogEvent("Video_Clicked", rvFlurryClickKye, rvFlurryValue);
                        rewardAdResultSignal.AddListener(RewardResultEvent);
                        requestRvSignal.Dispatch(new GameElementData(GameElementType.State, rvFlurryValue));
                    }
                }));
            }
            else
            {
                // A rank-locked tap opens the rank store limited to rankLockLevel; any other
                // locked tap opens the masked mini store with UltimateDance preselected.
                if (useRankLock == true && rankLock == true)
                {
                    gameData.rankStoreLimitIndex = rankLockLevel;
                    GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
                }
                else
                {
                    gameData.LimitShowSceneProductId = GameProductID.UltimateDance;
                    gameData.isLimitShowScene = true;
                    GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                }
            }
        }
        else
        {
            if (useRankLock == true)
            {
                // Marks this rank pack as used so that Start treats it as video-locked thereafter.
                recorstateModel.HaveUseEffectPack += "_" + rvFlurryValue;
            }

            // The selected index is stored before CloseSelectPackSignal fires, so handlers of that
            // signal can read it.
            gameData.selectEffectPackIndex = packIndex;
            gameData.CloseSelectPackSignal.Dispatch();

            // The suffix reflects neverLocked, not the current lock state; e.g. a purchased pack
            // named "PackA" with neverLocked false logs "PackA_locked".
            var tmpKeyValue = string.Format("{0}_{1}", this.gameObject.name, neverLocked ? "unlocked" : "locked");
            pluginManager.LogEvent("Special_effect_selection", "pack", tmpKeyValue);

            // The HasKey check makes this first-selection event fire only once per record.
            if (recorstateModel.HasKey("Record_SelectEffect_Flurry") == false)
            {
                pluginManager.LogEvent("First_Time_Flow_23_show2_select_effect_pack", "pack", this.gameObject.name);
                recorstateModel.SetData("Record_SelectEffect_Flurry", true);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (enableClick == false)
        {
            return;
        }

        // The press sound plays on pointer down, before the click decides between selecting the
        // pack and opening a store or ad.
        soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
