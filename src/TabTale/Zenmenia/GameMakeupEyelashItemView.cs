/*
 * Drives one makeup item button inside a scrolling grid. It loads the item's icon and shows
 * whether the item is free, needs a purchase, can be unlocked by a rewarded ad or is held back by
 * rank, and it routes presses and drags. Setup arrives through makeupItemInitSignal, whose handler
 * fills the lock flags and caches the ScrollRect and heights that the drag code reads, so Init
 * must run before any drag reaches this item. Each press and drag is mirrored to a shared
 * GameMakeupDragToolView found by object name. The first real move of a drag fixes its axis:
 * horizontal drags either move the drag tool or, for a locked item, open the unlock flow, while
 * vertical drags scroll the parent list by hand.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using strange.extensions.context.api;
using TabTale.Publishing;

namespace TabTale.Zenmenia
{
    public class GameMakeupEyelashItemView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Axis chosen on the first long enough move of a drag; None means not yet decided, and
        /// OnEndDrag resets it to None.
        /// </summary>
        enum DragDirection
        {
            None = 0,
            Horizontal,
            Vertical
        }
        [Inject]
        public TallenorAssetData makeupAssetData { get; set; }

        [Inject]
        public InitUICategoryItemButtonSignal makeupItemInitSignal { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public RequestAssetIconSignal requestIconSignal { get; set; }

        [Inject]
        public UIItemInitFinishedSignal itemInitFinishedSigal { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public IRewardedAds rewardedAds { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public UICategoryItemButtonSelectSignal itemSelectSignal { get; set; }

        [Inject]
        public InitMakeupDragToolViewSignal initMakeupDragToolSignal { get; set; }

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
        public GameRecordStateModel gameRecord { get; set; }

		[Inject]
		public GenerateStarSingal mGenerateStarSingal { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

        [Inject]
        public GameMainController mainController   {get;set;}

        /// <summary>
        /// Product whose purchase unlocks every lockDefault item in InitLoackStatus.
        /// </summary>
        public GameProductID targetProductId = GameProductID.AllItems;
        public GameObject mLockekObj;
        public GameObject mGetFreeObj;
        public GameObject mSelectObj;
        public Image mTargetImage;
        /// <summary>
        /// Set by InitLoackStatus; while false, a tap or horizontal drag opens an unlock flow
        /// instead of using the item.
        /// </summary>
        private bool mIsUnlocked;
        /// <summary>
        /// Updated only in the rewarded-ad branch of InitLoackStatus; on a locked tap it chooses
        /// between the ad popup and the mini store.
        /// </summary>
        private bool mIsRvReady;
        private bool mIsSelect;
        public GameObject getFreeEffect;
        private GameMakeupDragToolView gameMakeupDragToolView;

        /// <summary>
        /// Star rewards indexed by gameRecord.makeupSceneTimes in OnPointerClick1; the RV array is
        /// used for lockDefault items.
        /// </summary>
        int[] starVale = new int[4] { 35, 25, 25, 25 };
        int[] RVstarVale = new int[4] { 35, 35, 35, 35 };
        [SerializeField]
        private DragDirection dragDir;
        /// <summary>
        /// Degrees from horizontal above which a drag counts as vertical; with 60, a move of (3, 6)
        /// px at about 63° scrolls the list, and a move of (5, 5) at 45° drives the drag tool.
        /// </summary>
        [SerializeField][Tooltip("是否触发滑动阈值")]
        private float dragAngel = 60;
        private ScrollRect scrollRect;
        /// <summary>
        /// Both heights start at 768 and are replaced by InitUiData; their difference is the
        /// scrollable range used by SetScrollData.
        /// </summary>
        private float uiCanvasScalerHeight = 768f;
        private float uiGridHeight = 768f;
        /// <summary>
        /// Recorded in OnBeginDrag so that OnEndDrag can turn the whole drag into a fling velocity.
        /// </summary>
        private Vector2 startDragPos = Vector2.zero;
        private float startTime;
        public GameObject rankLockUI;
        private bool useRvLock;
        private bool useRankLock;
        private int rankLockLevel;
        private bool rankLock;
        private EventSystem eventsys;
        /// <summary>
        /// Set by OnBeginDrag and cleared only by OnPointerUp, which uses it to tell a tap from the
        /// end of a drag.
        /// </summary>
        private bool isDraged;
        /// <summary>
        /// Looks up the shared drag tool by the scene object name ItemDragedToolButton, and hides
        /// all lock and selection markers until Init decides them.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();
            makeupItemInitSignal.AddListener(Init);
            gameData.NewTransfer.AddListener(onSceneStartEvent);
            refreshRvSignal.AddListener(InitLoackStatus);
			gameData.CloseSelect.AddListener (closeSelect);
            gameMakeupDragToolView = GameObject.Find("ItemDragedToolButton").GetComponent<GameMakeupDragToolView>();
            rankLockUI.SetActive(false);
            mLockekObj.SetActive(false);
            mGetFreeObj.SetActive(false);
            mSelectObj.SetActive(false);
        }

        /// <summary>
        /// Reports the item's category through itemInitFinishedSigal, so makeupAssetData must be
        /// set by then. getFreeEffect is cleared first, so a reward result that reaches this item
        /// afterwards spawns no effect.
        /// </summary>
        protected override void OnUnRegister()
        {
			getFreeEffect = null;
            itemInitFinishedSigal.Dispatch(makeupAssetData.targetCategoryType);
            makeupItemInitSignal.RemoveListener(Init);
            gameData.NewTransfer.RemoveListener(onSceneStartEvent);
            itemSelectSignal.RemoveListener(ItemButtonSelectedEvent);
            refreshRvSignal.RemoveListener(InitLoackStatus);
			gameData.CloseSelect.RemoveListener (closeSelect);
            base.OnUnRegister();
        }

        void Start()
        {
            // Cached for OnPointerUp and OnDrag, which switch it off and on before an unlock
            // popup.
            eventsys = EventSystem.current;
        }

        void onSceneStartEvent()
        {
            // This item only listens for selection events after the scene transfer has fired.
            itemSelectSignal.AddListener(ItemButtonSelectedEvent);
        }

        /// <summary>
        /// 根据类别初始化ui  Eyeshadow   AllItems
        /// </summary>
        /// <param name="pTargetTallenorAssetData"></param>
        private void Init(TallenorAssetData pTargetTallenorAssetData)
        {
            // The lock options are copied from AssetsHolder before InitLoackStatus reads them. The
            // listener is then removed, so later dispatches of the same signal don't initialise
            // this item again.
            makeupAssetData = pTargetTallenorAssetData;
            useRvLock = makeupAssetData.AssetsHolder.useRvLock;
            useRankLock = makeupAssetData.AssetsHolder.useRankLock;
            rankLockLevel = makeupAssetData.AssetsHolder.rankLevel;
            InitIcon();
            InitLoackStatus();
            InitUiData();
            makeupItemInitSignal.RemoveListener(Init);
        }

        private void  InitIcon()
        {
              // With no asset or no image entry, the icon stays unchanged and the selection marker
              // isn't set either, because InitButtonSelectStatus is only reached at the end.
              if(makeupAssetData == null||makeupAssetData.AssetsHolder.imageHolderList.Count<1)
              {
                  return;
              }
                string imgPath = makeupAssetData.AssetsHolder.imageHolderList[0].imagePath;
                  if (makeupAssetData.AssetsHolder.iconChangeColor)
                  {
                      // The loaded material is cloned so that changes to this image's material
                      // don't reach the loaded asset; the image is sized from the material's
                      // _MainTex.
                      Material tempMatThree = Resources.Load(imgPath, typeof(Material)) as Material;
                      tempMatThree = GameObject.Instantiate(tempMatThree);
                      mTargetImage.material = tempMatThree;
                      Vector2 iconSize = new Vector2(tempMatThree.GetTexture("_MainTex").width, tempMatThree.GetTexture("_MainTex").height);
                      mTargetImage.GetComponent<RectTransform>().SetSize(iconSize);
                  }
                  else
                  {
                      Sprite tempSpa = new Sprite();
                      Texture2D tempTextTwo = Resources.Load(imgPath, typeof(Texture2D)) as Texture2D;
                      // The sprite covers the whole texture with its pivot at the bottom-left
                      // corner, and SetNativeSize gives the image the texture's pixel size.
                      tempSpa = Sprite.Create(tempTextTwo, new Rect(0, 0, tempTextTwo.width, tempTextTwo.height), Vector2.zero);
                      mTargetImage.sprite = tempSpa;
                      mTargetImage.color = Color.white;
                      mTargetImage.SetNativeSize();
                  }
            InitButtonSelectStatus();
        }

        private void InitButtonSelectStatus()
        {
            // Without a current character or a recorded dress for this category, the selection
            // marker stays as OnRegister left it.
            if (dressController.mCurCharacterController == null)
            {
                return;
            }
            TallenorAssetData pTargetData = dressController.mCurCharacterController.GetDressupStatusRef(makeupAssetData.targetCategoryType);
            if (pTargetData == null)
            {
                return;
            }
            mIsSelect = dressController.mCurCharacterController.GetDressupStatusRef(makeupAssetData.targetCategoryType).targetAssetId == makeupAssetData.targetAssetId;
            mSelectObj.SetActive(mIsSelect);
        }

        /// <summary>
        ///初始化锁定状态
        /// </summary>
        private void InitLoackStatus()
        {
            // All three markers are hidden first because refreshRvSignal runs this method again on
            // live items. An item is free unless lockDefault is set; a locked item is opened by
            // buying targetProductId or by being a default dress.
            mLockekObj.SetActive(false);
            mGetFreeObj.SetActive(false);
            rankLockUI.SetActive(false);
            //获取免费物品，与系统
            mIsUnlocked = makeupAssetData.lockDefault ? (StoreData.Instance.IsPurchased(targetProductId) || gameData.IsDefaultDress(makeupAssetData.targetAssetId)) : true;
            if (!mIsUnlocked)
            {
                //使用获取免费按钮
                if (useRvLock)
                {
                    //是否拥有免费获取的权限
                    mIsUnlocked = gameData.GetExistRvButtonData(makeupAssetData.targetAssetId);
                    // Items already won through an ad count as unlocked. Otherwise the get-free
                    // badge shows only when ads may be shown and the plugin has one ready, and
                    // that availability is logged; in the other case the plain lock is shown.
                    if (!mIsUnlocked)
                    {
                        //展现
                        mIsRvReady = recordStateModel.CanShowAds;
                        if (mIsRvReady)
                        {
                            mIsRvReady = pluginManager.RvIsReady;
                        }
                        if (mIsRvReady)
                        {
                            pluginManager.ButtonRvAvailableRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                        }

                        mLockekObj.SetActive(!mIsRvReady);
                        mGetFreeObj.SetActive(mIsRvReady);
                    }
                }
                else if (useRankLock)
                {
                    // The rank branch is reached only when useRvLock is off. The item is locked
                    // while curRankLevel is above rankLockLevel, e.g. 5 against 3, and the badge
                    // sprite is loaded from Resources by appending the level to league.
                    rankLock = mainController.curRankLevel > rankLockLevel;
                    //锁
                    rankLockUI.SetActive(rankLock);
                    Sprite rankLockSprite = Resources.Load<Sprite>("league" + rankLockLevel.ToString());
                    rankLockUI.GetComponent<Image>().sprite = rankLockSprite;
                    rankLockUI.GetComponent<Image>().SetNativeSize();
                    mIsUnlocked = !rankLock;
                }
                else //锁
                {
                    // Neither ad nor rank unlock applies, so only the purchase or default-dress
                    // check can open this item.
                    mLockekObj.SetActive(true);
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        { }

        /// <summary>
        /// Awards stars once per asset id, tracked in dressController.changedDress. It then tweens
        /// the camera to the category's position over 0.3 s, sets its field of view and turns the
        /// character toward it.
        /// </summary>
        public void OnPointerClick1(PointerEventData eventData)
        {
            gameData.destroyGes.Dispatch();
            if (!dressController.changedDress.Contains(makeupAssetData.targetAssetId))
            {
                int starNum = 0;
                if (makeupAssetData.lockDefault)
                {
                    // makeupSceneTimes 1, 2 and 3 pick entries 0 to 2, and every other value,
                    // including 0, picks entry 3; for a lockDefault item every entry gives 35.
                    switch (gameRecord.makeupSceneTimes)
				{
                    case 1:
					        starNum = RVstarVale [0];
                            break;
                    case 2:
					        starNum = RVstarVale [1];
                            break;
				    case 3:
							starNum = RVstarVale [2];
                            break;
                    default: 
							starNum = RVstarVale [3];
                            break;
                    }
					mGenerateStarSingal.Dispatch ((int)GenerateStarConmponent.StarResourceType.RvStarItem, starNum);
                }
                else
                {
				// Same lookup for ordinary items: a value of 1 gives 35 stars, and 2, 3 or any
				// other value gives 25.
				switch (gameRecord.makeupSceneTimes)
				{
				case 1:
						starNum = starVale [0];
						break;
				case 2:
						starNum = starVale [1];
						break;
				case 3:
						starNum = starVale [2];
						break;
				default:
						starNum = starVale [3];
						break;
				}
				mGenerateStarSingal.Dispatch ((int)GenerateStarConmponent.StarResourceType.MakeupButton, starNum);
                }
                // Recording the id keeps later clicks on the same item from awarding stars again.
                dressController.changedDress.Add(makeupAssetData.targetAssetId);
            }
            
            //镜头相关    移动镜头到新位置   
            LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
            Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);

            dressController.mCurCharacterController.MakeCharacterFaceToCamera();
        }
       
        public void OnPointerDown(PointerEventData eventData)
        {
            // Reads the scale height from the parent canvas on each press, as InitUiData does.
            uiCanvasScalerHeight = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>().GetHeight();
            // The select signal reaches every item through ItemButtonSelectedEvent, where the
            // matching item marks itself and dispatches initMakeupDragToolSignal with its asset;
            // the press is then forwarded to the drag tool.
            gameData.destroyGes.Dispatch();
            itemSelectSignal.Dispatch(makeupAssetData);            
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
            gameMakeupDragToolView.OnPointerDown(eventData);
            
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Shows again the image on the drag tool clone under the sibling changeImage, which a
            // horizontal drag hides.
            transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = true;
            gameMakeupDragToolView.OnPointerUp(eventData);

            // A release without a drag on a locked item counts as a tap that opens the unlock
            // flow; the EventSystem is switched off and on, and the tool's drag is ended before
            // any popup opens.
            if(isDraged == false && mIsUnlocked == false)
            {
                eventsys.enabled = false;
                eventsys.enabled = true;
                gameMakeupDragToolView.OnEndDrag(eventData);
                // The ad unlock needs an ad that was ready at the last InitLoackStatus. A rank
                // lock opens the rank store at this item's level, and anything else, including an
                // RV item with no ad ready, opens the masked mini store.
                if (useRvLock && mIsRvReady)
                {
                    StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
                    {
                        // In debug mode the popup's success flag is applied directly. Otherwise
                        // the result listener is attached before the request is dispatched, so a
                        // result signalled during that dispatch is still caught.
                        if (isDebugMode)
                        {
                            pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                            RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId));
                        }
                        else
                        {
                            pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                            rewardAdResultSignal.AddListener(RewardResultEvent);
                            requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId));
                        }
                    }));
                }
                else if (useRankLock && rankLock)
                {
                    gameData.rankStoreLimitIndex = rankLockLevel;
                    GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
                }
                else
                {
                        GameMainController.Instance.ShowPopup( "UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                }
            }
            else if (isDraged == true)
            {
                // A drag ends here without opening anything; the flag is cleared for the next
                // press.
                isDraged = false;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // The axis is reset so that OnDrag decides it again from this start position.
            isDraged = true;
            dragDir = DragDirection.None;
            startDragPos = eventData.position;
            startTime = Time.time;
            gameMakeupDragToolView.OnBeginDrag(eventData);
        }
        /// <summary>
        /// 物体拖动响应
        /// </summary>
        /// <param name="eventData"></param>

        public void OnDrag(PointerEventData eventData)
        {
            switch (dragDir)
            {
                case DragDirection.None:
                    Vector2 startToEnd = eventData.position - startDragPos;
                    // Nothing happens until the pointer has moved more than 2 px (squared length
                    // above 4). The event that decides the axis is not forwarded anywhere.
                    if (Vector2.SqrMagnitude(startToEnd) > 4)
                    {
                        // Angle from the horizontal axis, between 0 and 90°, using absolute
                        // components, so left and right or up and down drags are treated alike.
                        float radian = Mathf.Atan2(Mathf.Abs(startToEnd.y), Mathf.Abs(startToEnd.x)) * Mathf.Rad2Deg;

                        dragDir = radian > dragAngel ? DragDirection.Vertical : DragDirection.Horizontal;
                    }
                    break;
                case DragDirection.Horizontal:     //移动的响应方法

                    // A locked item can't be dragged out: the drag is ended here, which also
                    // resets dragDir to None, and the same unlock flow as a tap runs.
                    if (!mIsUnlocked)
                    {
                        eventsys.enabled = false;
                        eventsys.enabled = true;
                        OnEndDrag(eventData);
                        if (useRvLock && mIsRvReady)
                        {
                            StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
                            {
                                if (isDebugMode)
                                {
                                    pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                    RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId));
                                }
                                else
                                {
                                    pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                    rewardAdResultSignal.AddListener(RewardResultEvent);
                                    requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId));
                                }
                            }));
                        }
                        else if (useRankLock && rankLock)
                        {
                            gameData.rankStoreLimitIndex = rankLockLevel;
                            GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
                        }
                        else
                        {
                            GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                        }
                    }
                    else
                    {
                        //拖放功能
                        transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = false;
                        // The tool follows the pointer while the clone's image stays hidden until
                        // OnPointerUp or OnEndDrag shows it again.
                        gameMakeupDragToolView.OnDrag(eventData);
                    }
                    break;
                case DragDirection.Vertical:
                    //传送到ScrollRect进行滚动
                    SetScrollData(eventData);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 物体拖动结束响应
        /// </summary>
        /// <param name="eventData"></param>
        public void OnEndDrag(PointerEventData eventData)
        {
            gameMakeupDragToolView.OnEndDrag(eventData);
            // Vertical drags give the list a fling equal to total displacement over elapsed time;
            // for example, (0, 300) px in 0.5 s gives a velocity of (0, 600) per second.
            if (dragDir == DragDirection.Vertical)
            {
                //当滚动条仍在移动时检测到拖动  将拖动事件当作quick操作  拖拽中果停留过长时间则不应该有惯性
                scrollRect.velocity = (eventData.position - startDragPos) / (Time.time - startTime) * 1f;
            }
            transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = true;
            // Resetting to None lets the next drag pick its own axis.
            dragDir = DragDirection.None;
            scrollRect.movementType = ScrollRect.MovementType.Elastic;
        }

        /// <summary>
        /// Converts the frame's pointer delta into a change of normalized scroll position: screen
        /// pixels become canvas units, are divided by the scrollable height, then halved. With
        /// delta.y 20, a 1536 px screen, canvas height 768 and grid height 1768: 20/1536×768 = 10
        /// units, 10/1000 = 0.01, so 0.005 is added.
        /// </summary>
        private void SetScrollData(PointerEventData eventData)
        {
            //设置滚动比值  单次滚动距离适当
            float t = eventData.delta.y / Screen.height * uiCanvasScalerHeight / (uiGridHeight - uiCanvasScalerHeight) ;
            scrollRect.verticalNormalizedPosition += t * 0.5f;
        }

        /// <summary>
        /// 初始化相关参数
        /// </summary>
        private void InitUiData()
        {
            // The ScrollRect comes from the nearest ancestor, or else from three levels up. The
            // heights come from the parent canvas and from the grid holding the items; for an item
            // outside a grid, that is the first GridLayoutGroup under its grandparent.
            scrollRect = GetComponentInParent<ScrollRect>();
            if (scrollRect == null)
            {
                scrollRect = transform.parent.parent.parent.GetComponent<ScrollRect>();
            }
            uiCanvasScalerHeight = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>().GetHeight();
            //stackable中的uiGridHeight有问题！！！！！ 需要得到他的content。 如下：
            if (GetComponentInParent<GridLayoutGroup>() == null)
            {
                uiGridHeight = transform.parent.parent.GetComponentInChildren<GridLayoutGroup>().GetComponent<RectTransform>().GetHeight();
            }
            else
            {
                uiGridHeight = GetComponentInParent<GridLayoutGroup>().GetComponent<RectTransform>().GetHeight();
            }
        }

        /// <summary>
        /// 回调结果
        /// </summary>
        /// <param name="pResult"></param>
        /// <param name="pData"></param>
        private void RewardResultEvent(bool pResult, GameElementData pData)
        {
            // Every item waiting on an ad shares rewardAdResultSignal, so results for other assets
            // are ignored, and this item stays subscribed until its own result arrives.
            if (pData.key != makeupAssetData.targetAssetId)
            {
                return;
            }
            // On success, an effect is parented to the button at its centre with scale (160, 130,
            // 1), and the asset is stored as ad-unlocked. The refresh that follows makes every
            // listening item run InitLoackStatus again, which calls GetExistRvButtonData for this
            // asset.
            if (pResult)
            {
                //播放特效  加到指定位置
				if (getFreeEffect != null) 
				{
					GameObject effct = GameObject.Instantiate (getFreeEffect);
					effct.transform.SetParent (this.transform);
					effct.transform.localPosition = Vector3.zero;
					effct.transform.localEulerAngles = Vector3.zero;
					effct.transform.localScale = new Vector3 (160, 130, 1);
				}
                gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);
            }
            refreshRvSignal.Dispatch();
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
        }

        /// <summary>
        /// Items of other categories ignore the event. Within the category, only the matching asset
        /// shows its marker and initialises the drag tool, but every item of the category moves the
        /// camera to the same position and field of view.
        /// </summary>
        private void ItemButtonSelectedEvent(TallenorAssetData pTargetAssetData)
        {
            if (pTargetAssetData.targetCategoryType != makeupAssetData.targetCategoryType)
            {
                return;
            }

            mIsSelect = pTargetAssetData.targetAssetId == makeupAssetData.targetAssetId;
            mSelectObj.SetActive(mIsSelect);
            if (mIsSelect)
            {
                initMakeupDragToolSignal.Dispatch(makeupAssetData);
            }

            LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
            Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);
        }

		private void closeSelect()
		{
			
		}
    }
}
