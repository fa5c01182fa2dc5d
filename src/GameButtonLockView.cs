/*
 * Shows a hat button as unlocked, unlockable by a rewarded video, or purchasable in the store, and
 * handles clicks for each case. The lock state is recomputed on registration and whenever the
 * refresh or price-update signal fires, and it decides which of the locked and free overlays is
 * visible. A click on a locked button with a video ready asks for confirmation. In debug mode it
 * then applies the result at once; otherwise it subscribes RewardResultEvent and requests the ad.
 * On success the result handler records the unlock for id and fires the refresh signal so every
 * listening button recomputes.
 */
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameButtonLockView : GameView
    , IPointerClickHandler
{
    [Inject]
    public GameData gameData{ get; set; }
    [Inject]
    public RequestRefreshButtonRvSignal refreshRvSignal{ get; set; }
    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal{get;set;}
    [Inject]
    public RequestRewardedAdsSignal requestRvSignal{get;set;}
    [Inject]
    public StoreUpdatePriceSignal m_RequestUpdatePriceSignal{ get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel{get;set;}
    [Inject]
    public IRewardedAds rewardedAds{get;set;}
    [Inject]
    public GamePluginManager pluginManager {get;set;}

    /// <summary>
    /// Set by InitLoackStatus. True when isNeverLock is set, when a rewarded unlock is stored for
    /// id, or when targetProductId is purchased.
    /// </summary>
    private bool mIsUnlocked = false;
    /// <summary>
    /// Recomputed only while the button is locked. It needs both recordStateModel.CanShowAds and
    /// pluginManager.RvIsReady to be true.
    /// </summary>
    private bool mIsRvReady = false;

    public GameObject getFreeEffect;
    public GameObject mLockedObj;
    public GameObject mGetFreeObj;

    [SerializeField] string id;
    /// <summary>
    /// Defaults to true. In that case the button is treated as unlocked and both overlays are left
    /// as they are.
    /// </summary>
    public bool isNeverLock = true;
    public GameProductID targetProductId = GameProductID.AllItems;
    protected override void OnRegister()
    {
        base.OnRegister();
        refreshRvSignal.AddListener(InitLoackStatus);
        m_RequestUpdatePriceSignal.AddListener(InitLoackStatus);
        InitLoackStatus();
    }
    

    protected override void OnUnRegister()
    {
        refreshRvSignal.RemoveListener(InitLoackStatus);
        m_RequestUpdatePriceSignal.RemoveListener(InitLoackStatus);
        base.OnUnRegister();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(!mIsUnlocked){
            if (mIsRvReady)
            {
                // The callback's first flag picks the path. In debug mode the popup's success
                // value is applied locally. Otherwise the listener is attached before the request
                // is dispatched, so the ad result reaches RewardResultEvent.
                StartCoroutine(pluginManager.ShowWatchRvConfirmPopup(delegate(bool isDebugMode, bool success) {
                    if(isDebugMode){
                        CCFlurry.RewardedVideosClicked(GameSceneID.TrainingRoom, "Training_Hat");
                        RewardResultEvent (success, new GameElementData(GameElementType.State, id, 0));
                        gameData.CloseHatTip.Dispatch();
                    }
                    else
                    {
                        CCFlurry.RewardedVideosClicked(GameSceneID.TrainingRoom, "Training_Hat");
                        rewardAdResultSignal.AddListener(RewardResultEvent);
                        requestRvSignal.Dispatch(new GameElementData(GameElementType.State, id, 0));
                        gameData.CloseHatTip.Dispatch();
                    }
                }));

            }else{
                // No video is available, so the mini store popup opens instead.
                GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                gameData.CloseHatTip.Dispatch();
            }
        }else{
            // Unlocked buttons pass their CCButton to the hat-selection signal.
            gameData.ChooseHat.Dispatch(GetComponent<CCButton>());
        }
    }

    private void InitLoackStatus(){
        if (isNeverLock) {
            mIsUnlocked = true;
            return ;
        }

        if (gameData.GetExistRvButtonData(id) || StoreData.Instance.IsPurchased(targetProductId)) {
            mIsUnlocked = true;
        } else {
            mIsUnlocked = false;
        }

        if(!mIsUnlocked){
            mIsRvReady = recordStateModel.CanShowAds;
            if (mIsRvReady) {
            	mIsRvReady = pluginManager.RvIsReady;
            }

            if (mIsRvReady) {
            	CCFlurry.RewardedVideosImpression(GameSceneID.TrainingRoom, "Hat");
            }
            
            // While locked, exactly one overlay shows: the free overlay when a video is ready, the
            // lock overlay otherwise.
            mLockedObj.SetActive(!mIsRvReady);
            mGetFreeObj.SetActive(mIsRvReady);
        } else {
            mLockedObj.SetActive(false);
            mGetFreeObj.SetActive(false);
        }
    }

    private void RewardResultEvent(bool pResult , GameElementData pData)
    {
        // The result signal is shared by all buttons, so results for other ids are ignored. In
        // that case this listener stays attached until a result for this id arrives.
        if (pData.key != id) {
            return ;
        }
            
        if (pResult) {
            if (getFreeEffect != null) {
                GameObject tObj = GameObject.Instantiate(getFreeEffect) as GameObject;
                tObj.transform.SetParent (this.transform);
                tObj.transform.localPosition = Vector3.zero;
                tObj.transform.localEulerAngles = Vector3.zero;
                // The effect is attached at this button's origin with zero rotation and a fixed
                // 160 x 130 scale.
                tObj.transform.localScale = new Vector3(160f , 130f , 1f);
            }
            gameData.AddRvGetButtonDatas(id);

        } 

        // Refresh runs InitLoackStatus on every subscribed button, so after a successful unlock
        // both overlays hide here. The listener is then removed, because each ad request adds it
        // again.
        refreshRvSignal.Dispatch();
        rewardAdResultSignal.RemoveListener (RewardResultEvent);
    }
}
