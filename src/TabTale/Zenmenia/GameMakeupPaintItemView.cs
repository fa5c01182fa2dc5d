/*
 * Drives one makeup item button in a scrolling grid. It receives its asset data through an init
 * signal, loads its icon, decides whether the item is locked by purchase, rewarded video or rank,
 * and shows the matching overlay. Pointer and drag events go to a shared drag-tool view found in
 * the scene. Each drag is classified once as horizontal, which goes to the drag tool, or vertical,
 * which scrolls the parent list by hand. A tap or horizontal drag on a locked item opens the
 * rewarded-video confirm, the rank store or the mini store instead. Init must run before pointer
 * input, since the handlers read the asset data, the scroll rect and the lock flags it sets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale.Publishing;
using TabTale;

namespace TabTale.Zenmenia
{
    public class GameMakeupPaintItemView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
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
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }

        /// <summary>
        /// Product checked in the store when the asset is locked by default; a purchase of it
        /// unlocks the item.
        /// </summary>
        public GameProductID targetProductId = GameProductID.AllItems;

        /// <summary>
        /// Single scene-wide drag tool looked up by object name in OnRegister; every item button
        /// forwards its pointer and drag events to it.
        /// </summary>
        private GameMakeupDragToolView gameMakeupDragToolView; 

        public GameObject mLockekObj;

        public GameObject mGetFreeObj;

        public GameObject mSelectObj;

        public Image mTargetImage;

        /// <summary>
        /// True when the item can be used directly. Set by InitLoackStatus and read by the pointer
        /// and drag handlers to choose between using the tool and opening an unlock flow.
        /// </summary>
        private bool mIsUnlocked = false;

        /// <summary>
        /// Only meaningful when the item uses the rewarded-video lock; true when ads may be shown
        /// and a video is ready.
        /// </summary>
        private bool mIsRvReady = false;

        /// <summary>
        /// Cached selection state so ItemButtonSelectEvent only reacts when this item's highlight
        /// actually has to change.
        /// </summary>
        private bool isSelect = false;

		public GameObject getFreeEffect=null;

		[SerializeField]private DragDirection dragDir;
        /// <summary>
        /// Angle in degrees above the horizontal beyond which a drag counts as vertical scrolling
        /// rather than a tool drag.
        /// </summary>
        [SerializeField]
        private float dragAngel = 60f;
        private ScrollRect scrollRect;
        /// <summary>
        /// Canvas and grid heights feed SetScrollData. The defaults are replaced in InitUiData.
        /// </summary>
        private float uiCanvasScalerHeight = 768f;
        private float uiGridHeight = 768f;
        private Vector2 startDragPos = Vector2.zero;

		//add rank control
		public GameObject rankLockUI;
		/// <summary>
		/// Lock mode flags copied from the asset holder in Init. The rewarded-video mode takes
		/// precedence over the rank mode in every branch that checks them.
		/// </summary>
		private bool useRvLock = false;
		private bool useRankLock = false;
		private int rankLockLevel = 0;
		/// <summary>
		/// True when the rank check in InitLoackStatus locks this item; it then shows rankLockUI
		/// and clears mIsUnlocked.
		/// </summary>
		private bool rankLock = false;

        protected override void OnRegister()
        {
            // Subscribes before the item's data exists. Init arrives later through
            // makeupItemInitSignal, and the overlays start hidden until InitLoackStatus sets them.
            base.OnRegister();
            makeupItemInitSignal.AddListener(Init);
            itemSelectSignal.AddListener(ItemButtonSelectEvent);
            refreshRvSignal.AddListener(InitLoackStatus);
            gameMakeupDragToolView = GameObject.Find("ItemDragedToolButton").GetComponent<GameMakeupDragToolView>();
            mLockekObj.SetActive(false);
            mGetFreeObj.SetActive(false);
            mSelectObj.SetActive(false);
        }

        protected override void OnUnRegister()
        {
			getFreeEffect = null;
            // Reports this category as finished on teardown, which requires makeupAssetData to
            // have been set by Init.
            itemInitFinishedSigal.Dispatch(makeupAssetData.targetCategoryType);
            makeupItemInitSignal.RemoveListener(Init);
            itemSelectSignal.RemoveListener(ItemButtonSelectEvent);
            refreshRvSignal.RemoveListener(InitLoackStatus);
            base.OnUnRegister();
        }

        public void OnPointerClick(PointerEventData eventData)
        {

        }

        public void OnPointerDown(PointerEventData eventData)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);
            // Selection is broadcast on press rather than on click, so every item of this category
            // updates its highlight and the camera moves even if the press turns into a drag.
            itemSelectSignal.Dispatch(makeupAssetData);
            gameMakeupDragToolView.OnPointerDown(eventData);
            gameData.destroyGes.Dispatch();
        }

        void Start()
        {
            // Kept so the handlers can toggle the current EventSystem before opening an unlock
            // flow.
            eventsys = EventSystem.current;
        }

        public void OnPointerUp(PointerEventData eventData)
        {

            // The preview image hidden during a horizontal drag is re-enabled here. Eye shadow and
            // cheek use the image inside the cloned drag tool button, while eyeline and lip items
            // use the changeImage object itself.
            gameMakeupDragToolView.OnPointerUp(eventData);
            if (makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_EyeShadow ||
                makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Cheek)
            {
                this.transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = true;
            }
            if (makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyeline ||
                makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipstick||
                makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipgloss)
            {
                this.transform.parent.FindChild("changeImage").GetComponent<Image>().enabled = true;
            }

            // A plain tap on a locked item starts the unlock flow. isDraged is set by OnBeginDrag,
            // so a press that became a drag never opens a popup here.
            if (!isDraged && !mIsUnlocked)
            {
                eventsys.enabled = false;
                eventsys.enabled = true;


                // Ends the tool's gesture so nothing stays attached to the pointer while the popup
                // is shown.
                gameMakeupDragToolView.OnEndDrag(eventData);

                // The lock mode picks the popup. A ready rewarded video asks for confirmation, a
                // rank lock opens the rank store limited to rankLockLevel, and anything else opens
                // the mini store.
                if (useRvLock && mIsRvReady)
                {
                    StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
                        {
                            // In debug mode the reward is granted at once with the confirm result.
                            // Otherwise this item subscribes to the ad result and requests a video
                            // keyed by its asset id, and RewardResultEvent later unsubscribes.
                            if (isDebugMode)
                            {
                                //Execute reward
                                pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                            }
                            else
                            {
                                pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                rewardAdResultSignal.AddListener(RewardResultEvent);
                                requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                            }
                        }));
                }
                else if (useRankLock && rankLock){
                    this.gameData.rankStoreLimitIndex = rankLockLevel;
                    GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
                }
                else
                {
                    GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                }


            }
            // Reset on every release, so the next press starts as a potential tap.
            isDraged = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Each drag starts unclassified. The first sufficiently long move in OnDrag fixes its
            // direction until OnEndDrag resets it.
            dragDir = DragDirection.None;
            startDragPos = eventData.position;
            // Start time and position are kept to compute a fling velocity when a vertical drag
            // ends.
            startTime = Time.time;
            isDraged = true;
            gameMakeupDragToolView.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            switch (dragDir)
            {
                case DragDirection.None:
                    // Movement must exceed 2 pixels (squared length over 4) before the direction
                    // is fixed. The angle from the horizontal uses absolute components, so it lies
                    // between 0 and 90. With the default 60, a move of dx 10, dy 20 gives about
                    // 63.4 and scrolls, while dx 20, dy 10 gives about 26.6 and drags the tool.
                    Vector2 dir = eventData.position - startDragPos;
                    if (Vector2.SqrMagnitude(dir) > 4f)
                    {
                        float angle = Mathf.Atan2(Mathf.Abs(dir.y), Mathf.Abs(dir.x)) * Mathf.Rad2Deg;
                        dragDir = angle > dragAngel ? DragDirection.Vertical : DragDirection.Horizontal;
                    }
                    break;
                case DragDirection.Horizontal:
                    // A horizontal drag on a locked item cancels itself and runs the same unlock
                    // choice as a tap. OnEndDrag resets dragDir to None, so later events in this
                    // gesture are classified again.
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
                                    //Execute reward
                                    pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                    RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                                }
                                else
                                {
                                    pluginManager.ButtonRvClickedRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                                    rewardAdResultSignal.AddListener(RewardResultEvent);
                                    requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
                                }
                            }));
                        }
                        else if (useRankLock && rankLock) {
                            this.gameData.rankStoreLimitIndex = rankLockLevel;
                            GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
                        }
                        else
                        {
                            GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                        }
                    }
                    else
                    {
                        // While the tool is dragged the preview image is hidden, and OnEndDrag or
                        // OnPointerUp shows it again.
                        if (makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_EyeShadow ||
                            makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Cheek)
                        {
                            transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = false;
                        }
                        if (makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyeline ||
                            makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipstick||
                            makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipgloss)
                        {
                            transform.parent.FindChild("changeImage").GetComponent<Image>().enabled = false;
                        }
                        gameMakeupDragToolView.OnDrag(eventData);
                    }
                    break;
                case DragDirection.Vertical:
                    // Vertical drags do not reach the ScrollRect on their own here, so the list is
                    // moved manually on each drag event.
                    SetScrollData(eventData);
                    break;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Always forwarded, even for vertical drags, so the tool never stays in a dragging
            // state.
            gameMakeupDragToolView.OnEndDrag(eventData);
            if (dragDir == DragDirection.Horizontal)
            {
                if (makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_EyeShadow ||
                    makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Cheek)
                {
                    transform.parent.FindChild("changeImage/ItemDragToolButton(Clone)").GetComponentInChildren<Image>().enabled = true;
                }
                if (makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyeline ||
                    makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipstick||
                    makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipgloss)
                {
                    transform.parent.FindChild("changeImage").GetComponent<Image>().enabled = true;
                }
            }
            else if(dragDir == DragDirection.Vertical)
            {
                // Gives the list a fling from the average speed of the whole drag. For example,
                // 300 pixels in 0.5 seconds sets a velocity of 600 per second.
                scrollRect.velocity = (eventData.position - startDragPos) / (Time.time - startTime) * 1f;
            }
            dragDir = DragDirection.None;
            // Elastic movement lets the list spring back if the manual scrolling pushed it past
            // its ends.
            scrollRect.movementType = ScrollRect.MovementType.Elastic;
        }

        private void SetScrollData(PointerEventData eventData)
        {
            // Converts the screen-pixel delta into canvas units, then into a fraction of the
            // scrollable overflow (grid height minus visible height), and halves it to damp the
            // motion. With a 1536 pixel screen, a 768 canvas and a 1536 grid, a 20 pixel delta
            // gives 10 units, about 0.013 of the range, and adds about 0.0065.
            float positionPercent = (eventData.delta.y / Screen.height * uiCanvasScalerHeight / (uiGridHeight - uiCanvasScalerHeight));
            scrollRect.verticalNormalizedPosition += positionPercent * 0.5f;
        }

        private void InitUiData()
        {
            // The ScrollRect is looked for among the ancestors first, with the great-grandparent
            // as the fallback.
            scrollRect = GetComponentInParent<ScrollRect>();
            if (scrollRect == null)
            {
                scrollRect = transform.parent.parent.parent.GetComponent<ScrollRect>();
            }
            uiCanvasScalerHeight = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>().GetHeight();

            // The grid is taken from an ancestor if there is one, otherwise from the first
            // GridLayoutGroup under the grandparent.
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


            // Replaces any injected value with the data carried by the signal, and everything
            // below reads from it.
            makeupAssetData = pTargetTallenorAssetData;
            

			//add rank control
			useRvLock = makeupAssetData.AssetsHolder.useRvLock;
			useRankLock = makeupAssetData.AssetsHolder.useRankLock;
			rankLockLevel = makeupAssetData.AssetsHolder.rankLevel;


            // Order matters here. The lock status needs the lock flags copied just above, and
            // InitUiData must run before any drag reaches SetScrollData or OnEndDrag.
            InitIcon();
            InitLoackStatus();
            InitUiData();
            // Unsubscribes after the first call, so later dispatches of the init signal do not
            // overwrite this item's data.
            makeupItemInitSignal.RemoveListener(Init);
        }

        void InitIcon()
        {
            // With no data or no image entries the icon is left as it is, but the rest of Init
            // still runs.
            if (makeupAssetData == null || makeupAssetData.AssetsHolder.imageHolderList.Count < 1)
            {
                return;
            }
            string iconresourcePath = makeupAssetData.AssetsHolder.imageHolderList[0].imagePath;
            // Color-changing icons are stored as materials. The loaded material is instantiated so
            // this item works on its own copy, and the image is sized to the material's main
            // texture.
            if (makeupAssetData.AssetsHolder.iconChangeColor)
            {
                Material targetMat = (Resources.Load(iconresourcePath, typeof(Material)) as Material);
                targetMat = UnityEngine.Object.Instantiate(targetMat);
                mTargetImage.material = targetMat;
                Vector2 targetsize = new Vector2(targetMat.GetTexture("_MainTex").width, targetMat.GetTexture("_MainTex").height);
                mTargetImage.GetComponent<RectTransform>().SetSize(targetsize);
            }
            else
            {
                Sprite targetSprite = new Sprite();
                Texture2D tempiconTexture = (Resources.Load(iconresourcePath, typeof(Texture2D)) as Texture2D);
                // Plain icons are loaded as textures and wrapped in a sprite covering the whole
                // texture with its pivot at the bottom-left. The image is then set to native size
                // and its tint cleared to white.
                targetSprite = Sprite.Create(tempiconTexture, new Rect(0, 0, tempiconTexture.width, tempiconTexture.height), Vector2.zero);
                mTargetImage.sprite = targetSprite;
                mTargetImage.color = Color.white;
                mTargetImage.SetNativeSize();
            }
            // Lip and eyeline items get a shorter selection frame than the other makeup
            // categories.
            if(makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipgloss||
               makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipstick||
               makeupAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyeline)
            {
                this.mSelectObj.GetComponent<RectTransform>().SetHeight(111f); 
            }
            else
            {
                this.mSelectObj.GetComponent<RectTransform>().SetHeight(147f); 
            }
        }



        void InitLoackStatus()
        {
            // All overlays are hidden first, because this also runs whenever refreshRvSignal is
            // dispatched and the previous state must not linger.
            mLockekObj.SetActive(false);
            mGetFreeObj.SetActive(false);
			rankLockUI.SetActive (false);

            // Items that are not locked by default are always unlocked. Locked ones are unlocked
            // by purchasing targetProductId, and if not purchased the lock mode decides below.
            mIsUnlocked = makeupAssetData.lockDefault ? StoreData.Instance.IsPurchased(targetProductId) : true;

            if (!mIsUnlocked)
            {
                if (useRvLock)
                {
                    // An asset already recorded as rewarded counts as unlocked.
                    mIsUnlocked = gameData.GetExistRvButtonData(makeupAssetData.targetAssetId);

                    if (!mIsUnlocked)
                    {
                        // A video is ready only if ads may be shown at all and the plugin reports
                        // one loaded. The get-free overlay then replaces the lock icon and the
                        // availability is recorded.
                        mIsRvReady = recordStateModel.CanShowAds;

                        if (mIsRvReady)
                        {
                            mIsRvReady = pluginManager.RvIsReady;
                        }

                        if (mIsRvReady)
                        {
                            //RV available record
                            pluginManager.ButtonRvAvailableRecord(makeupAssetData.targetCategoryType, makeupAssetData.targetIndex);
                        }

                        mLockekObj.SetActive(!mIsRvReady);
                        mGetFreeObj.SetActive(mIsRvReady);
                    }
                }
                else if (useRankLock) {
                    
                    //rank control
                    this.rankLock = mainController.curRankLevel > rankLockLevel;
                    this.rankLockUI.SetActive(rankLock);

                    Sprite sp = Resources.Load<Sprite> ("league" + rankLockLevel.ToString());

                    this.rankLockUI.GetComponent<Image> ().sprite = sp;

                    this.rankLockUI.GetComponent<Image> ().SetNativeSize ();

                    mIsUnlocked = !rankLock;

                }else
                {
                    // Locked with no alternative unlock mode, so only the lock icon is shown and a
                    // tap opens the mini store.
                    mLockekObj.SetActive(true);
                }
            }
        }

        void RewardResultEvent(bool pResult, GameElementData pData)
        {
            // The ad result signal can carry results for other items, so only the one keyed by
            // this asset id is handled.
            if (pData.key != makeupAssetData.targetAssetId)
            {
                return;
            }

            if (pResult)
            {
				// On success an optional effect is spawned as a child at the item's centre, and
				// the asset is recorded so InitLoackStatus treats it as unlocked.
				if(getFreeEffect != null){
					GameObject go= Instantiate(getFreeEffect);
					go.transform.SetParent(this.transform);
					go.transform.localPosition = Vector3.zero;
					go.transform.localEulerAngles = Vector3.zero;
					go.transform.localScale = new Vector3(160f,130f,1f);
				}
                gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);
            }
            // Every item refreshes its lock state, this one included, whether or not the reward
            // succeeded. The listener is then removed so a later result does not reach this item.
            refreshRvSignal.Dispatch();
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
        }

        void ItemButtonSelectEvent(TallenorAssetData pTargetSelectData)
        {
            // Selections from other categories are ignored, and nothing happens unless this item's
            // selected state actually flips.
            if (pTargetSelectData.targetCategoryType != makeupAssetData.targetCategoryType)
            {
                return;
            }

            bool isMeSelect = pTargetSelectData.targetAssetId == makeupAssetData.targetAssetId;
            if (isMeSelect == isSelect)
            {
                return;
            }

            isSelect = isMeSelect;

            mSelectObj.SetActive(isSelect);

            // Only the newly selected item goes on to move the camera and set up the drag tool,
            // while the deselected one only hides its highlight.
            if (!isMeSelect)
            {
                return;
            }

            if (pTargetSelectData.targetCategoryType == AssetCategoryType.Makeup_Eyeline)
            {
                if (mSelectObj.activeSelf)
                {
                    // Eyeline highlights are shifted to x of -7, keeping their y and z.
                    mSelectObj.transform.localPosition = new Vector3(-7, mSelectObj.transform.localPosition.y, mSelectObj.transform.localPosition.z);
                }
            }

            // The camera tweens over 0.3 seconds to the category's position while the field of
            // view is set at once. The character is then turned to face the camera before the drag
            // tool is initialised for this asset.
            LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
            Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);
            dressController.mCurCharacterController.MakeCharacterFaceToCamera();

            initMakeupDragToolSignal.Dispatch(makeupAssetData);
        }

        /// <summary>
        /// Drag classification used by OnDrag. None means the drag has not yet moved far enough to
        /// decide.
        /// </summary>
        private enum DragDirection
        {
            None = 0,
            Horizontal,
            Vertical
        }

        private EventSystem eventsys;
        /// <summary>
        /// Set in OnBeginDrag and cleared in OnPointerUp, so a tap can be told apart from a drag.
        /// </summary>
        private bool isDraged;
        private float startTime;
    }
}
