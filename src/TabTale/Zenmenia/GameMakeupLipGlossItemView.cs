/*
 * A makeup item button for one lip gloss asset: it shows lock, get-free and selected overlays and
 * forwards every press and drag to a shared drag tool found by name.
 * InitUICategoryItemButtonSignal drives Init, which loads the asset's lock flags, icons and scroll
 * metrics and then unsubscribes. While the item is locked, releasing it without dragging, or
 * dragging it sideways, opens one of three things: a rewarded-video confirmation, the rank store
 * or the mini store. Drags are classified once per gesture: horizontal drags move the tool, and
 * vertical drags scroll the parent ScrollRect by hand. A granted reward is recorded and
 * RequestRefreshButtonRvSignal is dispatched, which makes subscribed items rerun InitLoackStatus.
 */
using Assets.Scripts.Common.SignalBus;
using RateUS;
using strange.extensions.injector;
using System;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Zenmenia.UnderscoreExtenstions;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Implements the EventSystem pointer and drag interfaces so input on this button reaches these
	/// handlers; OnPointerClick is left empty, so all behaviour happens on down, drag and up.
	/// </summary>
	public class GameMakeupLipGlossItemView : GameView, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        #region Serialized Fields

        public GameObject mLockekObj;                           // 잠금
        public GameObject mGetFreeObj;                          // free 
        public GameObject mSelectObj;

        public Image mTargetImage;                              // lipstick 닦아진 이미지
        public Image mTargetImage2;                             // lipstick 안 닦아진 이미지
        
        #endregion // Serialized Fields

        #region Private Fields

        /// <summary>
        /// Set in InitLoackStatus; true when the asset is not locked by default, the product is
        /// purchased, the rewarded video was already earned, or the rank lock is off.
        /// </summary>
        bool mIsUnlocked;                                       // isIspurchased
        /// <summary>
        /// Only refreshed on the rewarded-video lock path while still locked, and true only when
        /// both CanShowAds and RvIsReady are true.
        /// </summary>
        bool mIsRvReady;                                        // rv is ready

        /// <summary>
        /// Whether this item is the current selection in its category; ItemButtonSelectEvent
        /// compares it to skip updates that change nothing.
        /// </summary>
        private bool isSelect;

        public GameObject getFreeEffect;

        /// <summary>
        /// Looked up by object name in OnRegister, so that object must exist then; every pointer
        /// and drag handler forwards to it.
        /// </summary>
        private GameMakeupDragToolView gameMakeupDragToolView;

        /// <summary>
        /// Resolved in OnDrag once the pointer has moved more than 2 pixels, and reset to None in
        /// OnBeginDrag and OnEndDrag.
        /// </summary>
        private enum DragDirection
        {
            None,
            Horizontal,
            Vertical,
        }
        
        [SerializeField]
        private DragDirection dragDir;
        /// <summary>
        /// Angle threshold in degrees, measured from the horizontal; a drag of (3, 6) gives about
        /// 63.4 degrees, which is above 60 and so counts as vertical.
        /// </summary>
        [SerializeField]
        private float dragAngel = 60;
        private UnityEngine.UI.ScrollRect scrollRect;//cache
        //canvasScaler Height;
        private float uiCanvasScalerHeight=768;
        private float uiGridHeight=768;
        /// <summary>
        /// Together with startTime, set in OnBeginDrag and used both for direction detection and
        /// for the fling velocity in OnEndDrag.
        /// </summary>
        private Vector2 startDragPos = Vector2.zero;

        public GameObject rankLockUI;

        /// <summary>
        /// These three come from AssetsHolder in Init; rankLock is computed later in
        /// InitLoackStatus.
        /// </summary>
        private bool useRvLock;
        private bool useRankLock;
        private int rankLockLevel;
        private bool rankLock;

        private EventSystem eventsys;
        /// <summary>
        /// Set in OnBeginDrag so OnPointerUp can tell a tap from a drag; OnPointerUp clears it on
        /// its non-returning path.
        /// </summary>
        private bool isDraged;
        private float startTime;

        #endregion

        #region Public Fields

        /// <summary>
        /// Buying this product unlocks items whose lockDefault is set.
        /// </summary>
        public GameProductID targetProductId = GameProductID.AllItems;
        #endregion

        #region Injects
        [Inject]
        public TallenorAssetData makeupAssetData { get; set; }


        [Inject]
        public InitUICategoryItemButtonSignal makeupItemInitSignal { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public RequestAssetIconSignal requestIconSignal { get; set; }

        [Inject]
        public ResultAssetIconSignal resultIconSignal { get; set; }

        [Inject]
        public UIItemInitFinishedSignal itemInitFinishedSigal { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public InitMakeupDragToolViewSignal initMakeupDragToolSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public IRewardedAds rewardedAds { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public UICategoryItemButtonSelectSignal itemSelectSignal { get; set; }

        [Inject]
        public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

        [Inject]
        public RequestRewardedAdsSignal requestRvSignal { get; set; }

        [Inject]
        public RewardedAdResultSignal rewardAdResultSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GameMainController mainController {get;set;}
        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();
            // Overlays stay hidden until Init runs InitLoackStatus and decides which ones to show.
            makeupItemInitSignal.AddListener (Init);
            itemSelectSignal.AddListener(ItemButtonSelectEvent);
            refreshRvSignal.AddListener(InitLoackStatus);
            gameMakeupDragToolView = GameObject.Find("ItemDragedToolButton").GetComponent<GameMakeupDragToolView>();
            mLockekObj.SetActive (false);
            mGetFreeObj.SetActive (false);
            mSelectObj.SetActive (false);
        }

        protected override void OnUnRegister()
        {
            getFreeEffect = null;
            // Reports this item's category on teardown before unsubscribing from the three
            // signals.
            itemInitFinishedSigal.Dispatch(makeupAssetData.targetCategoryType);
            makeupItemInitSignal.RemoveListener (Init);
            itemSelectSignal.RemoveListener(ItemButtonSelectEvent);
            refreshRvSignal.RemoveListener(InitLoackStatus);
            base.OnUnRegister ();
        }

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
        }


        private void Start()
        {
            // Cached so the lock paths can switch the EventSystem off and on again.
            eventsys=EventSystem.current; 
        }

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            soundManager.PlaySound (CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
            gameData.destroyGes.Dispatch();
            // Selection is broadcast before the press reaches the tool, and this item and its
            // siblings react in ItemButtonSelectEvent.
            itemSelectSignal.Dispatch (makeupAssetData);
            gameMakeupDragToolView.OnPointerDown(eventData);
        }

        public void OnPointerUp (PointerEventData eventData)
		{
			gameMakeupDragToolView.OnPointerUp(eventData);
			// Re-shows the sibling image that a horizontal drag hides.
			var targetImage = transform.parent.FindChild ("changeImage (1)").GetComponent<UnityEngine.UI.Image> ();
			targetImage.enabled = true;
			// A tap without a drag on a locked item: the EventSystem is toggled and the tool's
			// drag is ended before any popup opens.
			if(!isDraged && !mIsUnlocked){
				eventsys.enabled=false;
				eventsys.enabled=true;
				gameMakeupDragToolView.OnEndDrag (eventData);
				// Popup priority is rewarded video first, then rank store, then mini store as the
				// fallback.
				if(useRvLock && mIsRvReady)
                {
					StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((bool isDebugMode, bool result) =>
                        {
                            // In debug mode the result is applied directly; otherwise
                            // RewardResultEvent is subscribed before the request is dispatched,
                            // and it removes itself when its own asset's result arrives.
                            if (isDebugMode)
                            {
								pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                this.RewardResultEvent(result, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                            }
                            else
                            {
								pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                rewardAdResultSignal.AddListener(RewardResultEvent);
                                requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                            }
                        }));
					return;
				}
				if(useRankLock && rankLock)
				{
					// The limit index must be stored before the rank store popup opens.
					gameData.rankStoreLimitIndex = rankLockLevel;
					GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
					return;
				}

                GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                return;
			}
            isDraged=false;
        }

        public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Direction is reset per gesture, so each drag is classified afresh.
            dragDir = DragDirection.None;
            startDragPos = eventData.position;
            startTime=Time.time;
			isDraged=true;
            gameMakeupDragToolView.OnBeginDrag(eventData);
        }

        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {

            switch (dragDir)
            {
                case DragDirection.None:
                    var delta = eventData.position - startDragPos;
                    // A squared distance of 4 equals 2 pixels; for a delta of (10, 3), atan2(3,
                    // 10) gives about 16.7 degrees, which is below 60 and so horizontal.
                    if (Vector2.SqrMagnitude(delta) > 4)
                    {
                        var angel = Mathf.Atan2(Mathf.Abs(delta.y), Mathf.Abs(delta.x)) * Mathf.Rad2Deg;

                        dragDir = angel > dragAngel ? DragDirection.Vertical : DragDirection.Horizontal;

                    }
                    break;
                case DragDirection.Horizontal:
					// A locked item cancels the drag and runs the same popup chain as a tap,
					// returning so the tool never receives this drag.
					if(!mIsUnlocked){
						eventsys.enabled=false;
						eventsys.enabled=true;
						OnEndDrag(eventData);
					if(useRvLock && mIsRvReady)
                    {
						StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((bool isDebugMode, bool result) =>
                            {
                                if (isDebugMode)
                                {
									pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                    this.RewardResultEvent(result, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                                }
                                else
                                {
									pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                    rewardAdResultSignal.AddListener(RewardResultEvent);
                                    requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                                }
                            }));
						return;
					}
					if(useRankLock && rankLock)
					{
						gameData.rankStoreLimitIndex = rankLockLevel;
						GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
						return;
					}

                    GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                    return;
					}

					// For an unlocked item the sibling image is hidden during the drag and shown
					// again by OnPointerUp.
					var targetImage = transform.parent.FindChild("changeImage (1)").GetComponent<UnityEngine.UI.Image>();
                    targetImage.enabled = false;
                    gameData.destroyGes.Dispatch();
                    gameMakeupDragToolView.OnDrag(eventData);
                    break;
                case DragDirection.Vertical:
                    // Vertical drags bypass ScrollRect's own dragging and move its normalized
                    // position directly.
                    SetScrollData(eventData);
                    break;
            }

        }

        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Needs scrollRect, which only InitUiData assigns, so Init must have run first.
            gameMakeupDragToolView.OnEndDrag(eventData);
            if (dragDir == DragDirection.Vertical)
            {
                // The fling velocity is total displacement divided by elapsed time; moving (0,
                // 300) in 0.5 seconds gives (0, 600).
                scrollRect.velocity = (eventData.position - startDragPos) / (Time.time-startTime) * 1;
            }
            dragDir = DragDirection.None;
            scrollRect.movementType = UnityEngine.UI.ScrollRect.MovementType.Elastic;
        }

        private void SetScrollData(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The delta is scaled from screen pixels to canvas units, then divided by the
            // scrollable range; for 10 px on a 1536 px screen with canvas 768 and grid 1768, that
            // is 5 units / 1000 = 0.005.
            var rateCorrect = eventData.delta.y / UnityEngine.Screen.height * uiCanvasScalerHeight / (uiGridHeight - uiCanvasScalerHeight);
            var normalizePosition = scrollRect.verticalNormalizedPosition + rateCorrect;
            scrollRect.verticalNormalizedPosition = normalizePosition;
        }

        void InitUiData(){
            // If no ScrollRect is found among the parents, it falls back to the object three
            // levels up.
            scrollRect = GetComponentInParent<UnityEngine.UI.ScrollRect>();
            if (scrollRect == null)
            {
                scrollRect = transform.parent.parent.parent.GetComponent<UnityEngine.UI.ScrollRect>();
            }
            uiCanvasScalerHeight = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>().GetHeight();
            // If no parent has a GridLayoutGroup, one is searched for under the grandparent's
            // children instead.
            if (GetComponentInParent<GridLayoutGroup>() == null)
            {
                uiGridHeight = transform.parent.parent.GetComponentInChildren<GridLayoutGroup>().GetComponent<RectTransform>().GetHeight();
            }
            else
            {
                uiGridHeight = GetComponentInParent<GridLayoutGroup>().GetComponent<RectTransform>().GetHeight();
            }

        }

        void Init(TallenorAssetData pTargetTallenorAssetData)
        {
            // The lock flags must be copied before InitLoackStatus reads them; removing the
            // listener afterwards stops later dispatches from re-initialising this item.
            this.makeupAssetData = pTargetTallenorAssetData;

            useRvLock = this.makeupAssetData.AssetsHolder.useRvLock;
            useRankLock = this.makeupAssetData.AssetsHolder.useRankLock;
            rankLockLevel = this.makeupAssetData.AssetsHolder.rankLevel;

            InitLoackStatus ();
            InitIcon ();
            InitUiData();
            makeupItemInitSignal.RemoveListener (Init);
        }

        void InitIcon(){
			
			// At least two image entries are required: entry 0 goes to mTargetImage and entry 1 to
			// mTargetImage2; with fewer, the icons stay unchanged.
			if (makeupAssetData == null|| makeupAssetData.AssetsHolder.imageHolderList.Count < 2) {
				return;
			}
			string selectImagePath = makeupAssetData.AssetsHolder.imageHolderList [0].imagePath;
			string notSelectImagePath = makeupAssetData.AssetsHolder.imageHolderList [1].imagePath;

			Sprite targetImage = new Sprite();
			Texture2D tex = Resources.Load(selectImagePath,typeof(Texture2D)) as Texture2D;  
			// The sprite covers the whole texture, with its pivot at the bottom-left corner.
			targetImage = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
			mTargetImage.sprite = targetImage;
			mTargetImage.color = Color.white;
			mTargetImage.SetNativeSize ();

			targetImage = new Sprite();
			tex = Resources.Load(notSelectImagePath,typeof(Texture2D)) as Texture2D;  
			targetImage = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
			mTargetImage2.sprite = targetImage;
			mTargetImage2.color = Color.white;
			mTargetImage2.SetNativeSize ();
		}

        void InitLoackStatus()
        {
            mLockekObj.SetActive (false);
            mGetFreeObj.SetActive (false);
			rankLockUI.SetActive (false);

            // If lockDefault is false the item is unlocked at once; otherwise purchase of
            // targetProductId decides.
            mIsUnlocked = !makeupAssetData.lockDefault ? true : StoreData.Instance.IsPurchased (targetProductId);

			if (!mIsUnlocked) {
                // Lock kinds are checked in order: rewarded video, then rank, else a plain lock
                // overlay.
                if (useRvLock)
                {
				    // An asset already earned through a rewarded video stays unlocked with no
				    // overlay shown.
				    mIsUnlocked = gameData.GetExistRvButtonData(makeupAssetData.targetAssetId);
				    if (!mIsUnlocked) {
					    mIsRvReady = recordStateModel.CanShowAds;
					    if (mIsRvReady) {
						    mIsRvReady = pluginManager.RvIsReady;
					    }
					    if (mIsRvReady) {
						    pluginManager.ButtonRvAvailableRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
					    }
					    // Exactly one of the lock and get-free overlays is shown, depending on
					    // whether a video can play.
					    mLockekObj.SetActive (!mIsRvReady);
					    mGetFreeObj.SetActive (mIsRvReady);
					    mGetFreeObj.GetComponent<UnityEngine.UI.Image>().SetNativeSize ();
				    }
				}else if(useRankLock)
				{
					// The rank lock applies when curRankLevel is above rankLockLevel; level 3
					// loads the sprite "league3".
					rankLock=mainController.curRankLevel>rankLockLevel;
					rankLockUI.SetActive(rankLock);
					var rankImage=	Resources.Load<Sprite>("league"+rankLockLevel);
					rankLockUI.GetComponent<UnityEngine.UI.Image>().sprite=rankImage;
					rankLockUI.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
                    mIsUnlocked=!rankLock;
				}else{
                    mLockekObj.SetActive (true);
                }
			}
        }

        void RewardResultEvent(bool pResult, GameElementData pData)
        {
            // The result signal is shared, so results for other assets are ignored and this
            // listener stays subscribed.
            if (pData.key != makeupAssetData.targetAssetId)
            {
                return;
            }

            if (pResult)
            {
                if (getFreeEffect != null)
                {
                    // The effect is parented to this button at its origin with scale (160, 130,
                    // 1).
                    GameObject eff = GameObject.Instantiate(getFreeEffect) as GameObject;
                    eff.transform.SetParent(this.transform);
                    eff.transform.localPosition = Vector3.zero;
                    eff.transform.localEulerAngles = Vector3.zero;
                    eff.transform.localScale = new Vector3(160, 130, 1);
                } 
                // Recorded so the next InitLoackStatus finds it through GetExistRvButtonData and
                // unlocks the item.
                gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);             
            }
            // Refresh is dispatched on success and failure alike, so overlays are re-evaluated
            // either way.
            refreshRvSignal.Dispatch();
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
        } 

        void ItemButtonSelectEvent (TallenorAssetData pTargetSelectData)
        {
            // Only selections in this item's own category concern it.
            if (pTargetSelectData.targetCategoryType != makeupAssetData.targetCategoryType)
            {
                return;
            }

            bool isCurrent = pTargetSelectData.targetAssetId == makeupAssetData.targetAssetId;
            // Pressing an already selected item returns here, so the camera is not tweened again.
            if (isCurrent == isSelect)
            {
                return;
            }

            isSelect = isCurrent;
            mSelectObj.SetActive(isSelect);
            if (isCurrent == false)
            {
                return;
            }
            // The camera moves to the category position over 0.3 seconds, while the field of view
            // changes immediately.
            LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
            Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);
            dressController.mCurCharacterController.MakeCharacterFaceToCamera();


            // Hands this asset to the drag tool after the camera is set up.
            initMakeupDragToolSignal.Dispatch(makeupAssetData);
        }

    }
}
