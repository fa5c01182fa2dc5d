/*
 * Runs the makeup scene. On registration it aims the camera, builds the big-category buttons for
 * the MakeUp scene and then, for the selected category, rebuilds the scrolling item grid with
 * drag-tool icons and a clear item at the end. Shared GameData signals link the steps: selecting a
 * category builds its items, finger and drag events reset an idle timer that Update uses to show a
 * guide hand after 4 seconds, and clear-item events show hints, play particles and prune the
 * recorded makeup tools. Update does nothing until the InitCharacter coroutine has assigned the
 * animator. OnUnRegister restores multi-touch and the character's transform and visibility, and
 * removes each listener that OnRegister added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.mediation.impl;
using TabTale;
using System;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The injection container is expected to set the [Inject] properties, and OnRegister reads
	/// many of them at once, so they must be bound for this scene.
	/// </summary>
	public class GameMakeupSceneManager : GameView 
	{
		// Public Fields.
		public GameSceneID mSceneId = GameSceneID.MakeUp;

		// Public Properties.
		#region Injects Properties.

		[Inject]
		public GamePlayerDressController dressController 
        { 
            get; 
            set;
        }

		/// <summary>
		/// mainController supplies the scene-transition flag that the coroutines poll, the global
		/// touch switch that item creation toggles, and the UI-touch check read when a drag starts.
		/// </summary>
		[Inject]
		public GameMainController mainController 
        { 
            get; 
            set; 
        }

		/// <summary>
		/// Drag gestures rotate the character and set the tip flags through ProcessDragGesture.
		/// </summary>
		[Inject]
		public DragGestureSignal dragGestureSignal 
        { 
            get; 
            set;
        }

        [Inject]
        public CreateUICategorySignal createUICategorySignal
        {
            get;
            set;
        }

        [Inject]
        public CreateUICategoryItemsSignal createUICategoryItemsSignal
        {
            get;
            set;
        }

        [Inject]
        public GameData gameData
        {
            get;
            set;
        }

        [Inject]
        public RequestPlayAnimSignal requestAnimSignal
        {
            get;
            set;
        }

        [Inject]
        public GameDesignSkinColorByTextureSignal designSkinColorSignal
        {
            get;
            set;
        }

            /// <summary>
            /// Finger down and up events keep fignercount and reset the idle timer that schedules
            /// the guide hand.
            /// </summary>
            [Inject]
        public DownEventSignal mDownEvectSignal
        {
            get;
            set;
        }

            [Inject]
        public UpEventSignal mUpEventSignal
        {
            get;
            set;
        }

        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal
        {
            get;
            set;
        }

        [Inject]
        public ShowOrHideToolTipSignal showToolTipSignal
        {
            get;
            set;
        }

        [Inject]
        public SpaCategoryOverSignal categoryOverSignal
        {
            get;
            set;
        }

        [Inject]
        public GameRecordStateModel recordStateModel
        {
            get;
            set;
        }
        [Inject]
        public SoundManager soundManager
        {
            get;
            set;
        }
        [Inject]
        public GamePluginManager pluginManager
        {
            get;
            set;
        }
        [Inject]
        public GenerateStarSingal mGenerateStarSingal
        {
            get;
            set;
        }

        [Inject]
        public GameRecordStateModel gameRecord
        {
            get;
            set;
        }

        [Inject]
        public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal
        {
            get;
            set;
        }

        [Inject]
        public TallenorAssetsManager tallenorAssetsManager
        {
            get;
            set;
        }

        [Inject]
        public InitUICategoryButtonSignal initCategoryButtonSignal
        {
            get;
            set;
        }

        [Inject]
        public UICategoryButtonSelectSignal categoryButtonSelectSignal
        {
            get;
            set;
        }

        [Inject]
        public InitUICategoryItemButtonSignal initCategoryItemsSignal
        {
            get;
            set;
        }

        [Inject]
        public StoreData storeData
        {
            get;
            set;
        }
        #endregion

        // Public Fields.
        public RuntimeAnimatorController targetAnimController;
        private Animator characterAnimator;
        public GameCharacterController characterController;
        /// <summary>
        /// Per-category counts filled by InitData, where each of the nine makeup categories starts
        /// at 5.
        /// </summary>
        Dictionary<AssetCategoryType, int> GameGenerateItemCount = new Dictionary<AssetCategoryType, int>();
        /// <summary>
        /// Per-category values filled by InitData, where each of the nine makeup categories starts
        /// at 35.
        /// </summary>
        Dictionary<AssetCategoryType, int> GameGenerateItemValue = new Dictionary<AssetCategoryType, int>();
        int[] starVale = new int[] { 35, 13, 10, 5 };
        int[] RVstarVale = new int[] { 35, 25, 20, 18 };
        /// <summary>
        /// Completion flags for the same nine categories, all false after InitData.
        /// </summary>
        public Dictionary<AssetCategoryType, bool> ItemCompleteState = new Dictionary<AssetCategoryType, bool>();


        // Private Fields.
        private Camera mMainCamera;
        private Transform mCharacterTrans;
        private SkinnedMeshRenderer[] mSkinnedMeshRenders;
        /// <summary>
        /// Character scale and rotation are captured in InitCharacter and written back in
        /// OnUnRegister, so the character leaves this scene as it entered.
        /// </summary>
        private Vector3 mOrignCharacteLocalScale;
        private Vector3 mOrignCharacteLocalRotate;
        /// <summary>
        /// Full-path hash of the animator state that was current right after the clothes finished
        /// loading; Update treats being in that state as idle.
        /// </summary>
        private int recordAnimIndex;
        /// <summary>
        /// Set when Update sees the animator leave the idle state, so the -1 request goes out once
        /// per excursion and the next idle roll is skipped.
        /// </summary>
        private bool animChanged;
        /// <summary>
        /// Time.time deadline for the next idle roll; each roll pushes it 1 to 3 seconds ahead.
        /// </summary>
        private float animDuration;
        /// <summary>
        /// Scene id passed to every plugin manager call in this view.
        /// </summary>
        private GameSceneID mCurSceneId = GameSceneID.MakeUp;

        /// <summary>
        /// Active state of the dress controller's character before InitCharacter forced it on;
        /// OnUnRegister restores it.
        /// </summary>
        private bool characterActiveStatus;
        /// <summary>
        /// Head decoration hidden during makeup; when it is non-null, OnUnRegister shows it and the
        /// hair again.
        /// </summary>
        private Transform hairDecoTrans;

        public GameObject bubbleButton;
        public Image bubbleIcon;
        public Sprite[] sceneIcons;

		/// <summary>
		/// Holds Input.multiTouchEnabled from before OnRegister turned it off, so OnUnRegister can
		/// put it back.
		/// </summary>
		private bool eventDouble;

        #region Tips Scripts.
        public GameToolTipsController toolTipsController;

        /// <summary>
        /// GetTargetPos indexes these from 0 to 4, so cheek and painting hints need all five
        /// entries.
        /// </summary>
        public GameObject[] tipTargets;
        public Camera uiCamera;
        public GameObject itemsGrideUI;
        /// <summary>
        /// Seconds without finger, drag or tip activity before the guide hand appears.
        /// </summary>
        private float TimeInterval = 4;
        /// <summary>
        /// Makes CategoryOverEvent ignore the first event it receives.
        /// </summary>
        private bool isFirst = true;
        public ParticleSystem[] clearParticle;
        #endregion

        #region UI Objects.
        public GameObject nextButton;
        #endregion

        /// <summary>
        /// Count of fingers currently down; isFignerDown stays true while it is above zero.
        /// </summary>
        int fignercount;
        bool isFignerDown;

        // Private Properties.
        private TallenorUICategoryData mCurCateforyData;
        /// <summary>
        /// The clear item of the current grid; it is destroyed and recreated each time
        /// CreateCategoryItems runs.
        /// </summary>
        private GameObject clearObj;

        /// <summary>
        /// Set to scale one when a category is selected and to zero once its items are in place.
        /// </summary>
        public Transform dang;

        /// <summary>
        /// First asset type of the last category whose items finished building; it picks the tip
        /// targets and the records that a clear removes.
        /// </summary>
        private AssetCategoryType curAssetCategory;
        Coroutine showTipCoro;

        /// <summary>
        /// Seconds since the last finger, drag or tip activity. Those handlers reset it to zero and
        /// Update counts it up.
        /// </summary>
        float unhandleTime;

        bool handledTool;

        // Private Fields.
        bool showTips = false;

        /// <summary>
        /// First asset type of the selected category, set when the camera moves to it. A drag that
        /// starts off the UI records it into listTipCategoryDatas.
        /// </summary>
        AssetCategoryType curCategoryType;
        /// <summary>
        /// Whether the current drag began over UI. It is cached when the drag starts so that
        /// rotation ignores drags that began on buttons.
        /// </summary>
        bool isUGUITouched;
        /// <summary>
        /// Latest value of gameData.isTouched; while it is true, drags do not rotate the character.
        /// </summary>
        bool isTouched;


		// Protected Methods
		protected override void OnRegister()
		{
			base.OnRegister();
			// Multi-touch is turned off for the scene, after saving the previous setting because
			// OnUnRegister restores it.
			eventDouble = Input.multiTouchEnabled;
			Input.multiTouchEnabled = false;

			// The scene starts with an empty changed-dress list, and OnUnRegister empties it
			// again.
			dressController.changedDress = new List<string>();

            // InitData uses Dictionary.Add, so it must run only once per instance or the duplicate
            // keys would throw.
            InitData();
            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic,SoundLayer.Music,true);
			// 内部发送.
			delayLoadLevelSignal.Dispatch(true);  

			// 镜头对准.
			mMainCamera = Camera.main;
            // The camera is placed before the character and the category items are set up, because
            // both turn the character toward mMainCamera.
            mMainCamera.transform.localPosition = new UnityEngine.Vector3(-0.08f, 1.125f, 0.6f);
			mMainCamera.transform.localEulerAngles = new Vector3(5f, 180f, 0f);
			mMainCamera.transform.localScale = Vector3.one;
			mMainCamera.fieldOfView = 30.0f;

                // 监听其他.
			dragGestureSignal.AddListener(ProcessDragGesture);

            categoryOverSignal.AddListener(CategoryOverEvent);
            // Listeners are attached before InitMakeupCategoriesUI, which selects the first
            // category by dispatching categoryButtonSelectSignal; with no listener attached, that
            // first selection would build no items.
            categoryButtonSelectSignal.AddListener(ProcessCategorySelectEvent);

            gameData.isTouched.AddListener(getBool);
            mDownEvectSignal.AddListener(OnFingerDownGentures);
            mUpEventSignal.AddListener(OnFigerUpGnetures);

            // 创建类别.
			InitMakeupCategoriesUI();
			// The used-category and used-item lists start empty on each visit and
			// CategoryOverEvent fills them in step.
			gameData.listMakeupOverCategory = new List<AssetCategoryType>();
			gameData.listMakupUsedItems = new List<string>();
            GameObject temp =  GameObject.Find("Button_Next_Spa");
            if(temp!=null)
            {
                // On the first visit only the TShow next button stays active, and on later visits
                // only the Spa button; a button that is not found is skipped.
                temp.SetActive(!recordStateModel.firstEnterScene(GameSceneID.MakeUp));
            }
            temp = GameObject.Find("Button_Next_TShow");
            if(temp != null)
            {
                temp.SetActive(recordStateModel.firstEnterScene(GameSceneID.MakeUp));
            }

			// Both run as coroutines: InitCharacter waits for the clothes to load, and the second
			// waits for the scene transition to end.
			StartCoroutine(InitCharacter());
            StartCoroutine(StartFlurryEvent());

            // OnUnRegister removes all of these listeners again.
            giftGoldMoveFinishSignal.AddListener(SceneTimesAdd);
            gameData.OpenBubbleAni.AddListener(onShowBubbleEvent);
            gameData.feedTipHandFinishedSignal.AddListener(onCategoryTipFinishedEvent);
            gameData.makupClearItemDragSignal.AddListener(onClearItemDragEvent);
            gameData.makeupClearItemFinihedSignal.AddListener(onClearItemFinishedEvent);
        }

        /// <summary>
        /// Fills the three per-category tables for the nine makeup categories: count 5, value 35
        /// and complete false.
        /// </summary>
        void InitData()
        {
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_EyeShadow, 5);
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_Eyeline, 5);
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_Eyebrow, 5);
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_Cheek, 5);
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_Eyecolor, 5);
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_Eyelash, 5);
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_Lipgloss, 5);
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_Lipstick, 5);
            GameGenerateItemCount.Add(AssetCategoryType.Makeup_Painting, 5);

            GameGenerateItemValue.Add(AssetCategoryType.Makeup_EyeShadow, 35);
            GameGenerateItemValue.Add(AssetCategoryType.Makeup_Eyeline, 35);
            GameGenerateItemValue.Add(AssetCategoryType.Makeup_Eyebrow, 35);
            GameGenerateItemValue.Add(AssetCategoryType.Makeup_Cheek, 35);
            GameGenerateItemValue.Add(AssetCategoryType.Makeup_Eyecolor, 35);
            GameGenerateItemValue.Add(AssetCategoryType.Makeup_Eyelash, 35);
            GameGenerateItemValue.Add(AssetCategoryType.Makeup_Lipgloss, 35);
            GameGenerateItemValue.Add(AssetCategoryType.Makeup_Lipstick, 35);
            GameGenerateItemValue.Add(AssetCategoryType.Makeup_Painting, 35);

            ItemCompleteState.Add(AssetCategoryType.Makeup_EyeShadow, false);
            ItemCompleteState.Add(AssetCategoryType.Makeup_Eyeline, false);
            ItemCompleteState.Add(AssetCategoryType.Makeup_Eyebrow, false);
            ItemCompleteState.Add(AssetCategoryType.Makeup_Cheek, false);
            ItemCompleteState.Add(AssetCategoryType.Makeup_Eyecolor, false);
            ItemCompleteState.Add(AssetCategoryType.Makeup_Eyelash, false);
            ItemCompleteState.Add(AssetCategoryType.Makeup_Lipgloss, false);
            ItemCompleteState.Add(AssetCategoryType.Makeup_Lipstick, false);
            ItemCompleteState.Add(AssetCategoryType.Makeup_Painting, false);
        }

        /// <summary>
        /// Losing focus is reported the same way as quitting, with the current lock state and this
        /// scene's id.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                pluginManager.StartAppCloseFlurry(storeData.IsCurSceneLock,mCurSceneId);
            }
        }

        void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(storeData.IsCurSceneLock,mCurSceneId);
        }

        /// <summary>
        /// Waits one frame at a time until the main controller reports the transition finished,
        /// then records the scene entry and starts duration tracking, flagged by whether the scene
        /// is locked. For a locked scene it also starts waitSceneUnlock by name, which lets
        /// OnUnRegister stop it with StopCoroutine("waitSceneUnlock").
        /// </summary>
        IEnumerator StartFlurryEvent()
        {
            while(!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            pluginManager.SceneEntryRecord(mCurSceneId,StoreData.Instance.IsCurSceneLock);
            pluginManager.StartSceneEntryFlurry(storeData.IsCurSceneLock,mCurSceneId);
            if(storeData.IsCurSceneLock)
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId,true);
                StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId,false);
            }
        }
        /// <summary>
        /// Polls every frame until the store reports the scene unlocked. If the game has moved to
        /// another scene by then it ends without reporting; otherwise it switches the running
        /// duration tracking.
        /// </summary>
        IEnumerator waitSceneUnlock()
        {
            while(storeData.IsCurSceneLock)
            {
                yield return new WaitForEndOfFrame();
            }
            if(GameData.Instance.CurSceneID != mCurSceneId)
            {
                yield break;
            }
            pluginManager.ChangeCurSceneDurationFlurry();
        }

        protected override void OnDestroy()
		{
			base.OnDestroy();
		}

        /// <summary>
        /// Rebuilds the big-category buttons from gameData.SceneUIBigCategoryGroup, keeping only
        /// entries whose targetSceneId equals mSceneId, then sizes the grid and selects the first
        /// kept category. An empty group returns before any button is touched.
        /// </summary>
        void InitMakeupCategoriesUI()
        {          
            List<TallenorUICategoryData> mUICategoriesData = gameData.SceneUIBigCategoryGroup;

            if (mUICategoriesData.Count == 0)
            {
                return;
            }

            List<TallenorUICategoryData> cloneCategoriesData = new List<TallenorUICategoryData>();

            foreach (TallenorUICategoryData var in mUICategoriesData)
            {
                if (var.targetSceneId == mSceneId)
                {
                    cloneCategoriesData.Add(var);
                }
            }

            GridLayoutGroup categoryGridLayout = GameObject.Find("Gride_BigCategory").GetComponent<GridLayoutGroup>();
            Button[] buttons = categoryGridLayout.transform.GetComponentsInChildren<Button>();

            // A button wrapped one level below the grid is removed together with its wrapper. The
            // array is taken before new buttons are made, so only old ones are destroyed, and
            // Destroy takes effect at the end of the frame.
            if(buttons.Length != 0)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    if (buttons[i].transform.parent != categoryGridLayout.transform)
                    {
                        Destroy(buttons[i].transform.parent.gameObject );
                    }
                    else
                    {
                        Destroy(buttons[i].gameObject);
                    }
                }
            }

            foreach (TallenorUICategoryData var in cloneCategoriesData)
            {
                GameObject redObj = Resources.Load(var.categoryPrefabName, typeof(GameObject)) as GameObject;
                GameObject buttonObj = GameObject.Instantiate<GameObject>(redObj);
                buttonObj.transform.SetParent(categoryGridLayout.transform);
                buttonObj.transform.localScale = Vector3.one;
                // The button is named after its category before initCategoryButtonSignal is
                // dispatched with that category's data.
                buttonObj.name = var.categoryName;

                initCategoryButtonSignal.Dispatch(var);
            }

            RectTransform rTran = categoryGridLayout.GetComponent<RectTransform>();
            // Height is the cells plus the gaps between them. Six categories with cell height 130
            // and spacing 10 give 6*130 + 5*10 = 830, which is over 700, so the grid takes that
            // height and moves to y = -1245. At or below 700 the height is fixed at 700 and the
            // position is left alone.
            float height = (cloneCategoriesData.Count * categoryGridLayout.cellSize.y + (cloneCategoriesData.Count - 1) * categoryGridLayout.spacing.y);
            if(height>700)
            {
                rTran.SetHeight(height);
                Vector3 temp = Vector3.down * rTran.GetHeight() * 1.5f;
                rTran.localPosition = temp;
            }
            else
            {
                ScrollRect rect = categoryGridLayout.GetComponentInParent<ScrollRect>();
                rTran.SetHeight(700);
            }

            // Selecting the first category builds its item grid through
            // ProcessCategorySelectEvent.
            if (cloneCategoriesData.Count > 0)
            {
                categoryButtonSelectSignal.Dispatch(cloneCategoriesData[0]);
            }
        }

        /// <summary>
        /// Categories with no item prefab name are ignored; otherwise dang is shown and the item
        /// grid is rebuilt.
        /// </summary>
        void ProcessCategorySelectEvent(TallenorUICategoryData pCategoryData)
        {
            if (string.IsNullOrEmpty(pCategoryData.itemPrefabName))
            {
                return;
            }

            dang.localScale = Vector3.one;
            StartCoroutine(CreateCategoryItems(pCategoryData));
        }

        /// <summary>
        /// Any finger down hides guide hand 1 and restarts the idle timer.
        /// </summary>
        void OnFingerDownGentures(FingerDownEvent fingerEvent)
        {
            gameData.hideFeedTipHandSignal.Dispatch(1);

            unhandleTime = 0;
            fignercount++;
            isFignerDown = true;
        }
        /// <summary>
        /// The finger flag clears only when the count drops to zero or below; for example, two
        /// downs followed by one up leave the count at 1 and the flag still set.
        /// </summary>
        void OnFigerUpGnetures(FingerUpEvent fingerEvent)
        {
            fignercount--;
            if(fignercount<=0)
            {
                isFignerDown = false;
            }

            unhandleTime = 0;
        }

        /// <summary>
        /// Rebuilds the item grid for a category, with touch disabled until one second after the
        /// build. Everything before the final wait runs in the frame the coroutine starts. Old
        /// items slide away, one item per asset is created and announced, a clear item is added,
        /// and then the grid is sized, handed back to the scroll rect and the camera moves to the
        /// category.
        /// </summary>
        IEnumerator CreateCategoryItems(TallenorUICategoryData pCategoryData)
         {
			mainController.SetTouchEnable(false);
            HideCategoryTip();
            mCurCateforyData = pCategoryData;
            OnDressupItemsCreateEvent(pCategoryData);

            GridLayoutGroup grideLayout = GameObject.Find("Gride_CategoryItems").GetComponent<GridLayoutGroup>();
            ScrollRect scrollRect = grideLayout.GetComponentInParent<ScrollRect>();
            // The scroll rect is detached while the grid is rebuilt and gets rTran back once the
            // new height and position are set.
            scrollRect.content = null;
            RectTransform rTran = grideLayout.GetComponent<RectTransform>();



            // Old items are moved under a temporary parent at the grid's position, slid down by
            // 1.5 times the grid height over 0.2 seconds, and destroyed when the slide ends, so
            // the grid can be refilled at once.
            List<Transform> oldItems = grideLayout.transform.GetChildren().ToList();
            if(oldItems.Count != 0 )
            {
                GameObject parent = new GameObject("OldItems_" + oldItems.Count);
                parent.transform.SetParent(rTran.parent);
                parent.layer = rTran.gameObject.layer;
                parent.transform.localPosition = rTran.localPosition;
                for(int i = 0;i<oldItems.Count;i++)
                {
                    oldItems[i].transform.SetParent(parent.transform);
                }
                float yPos = -rTran.GetHeight() * 1.5f;
                LeanTween.moveLocalY(parent, yPos, 0.2f);
                GameObject.Destroy(parent, 0.2f);
            }


            // The grid's height is reset and it is moved to y = -10000 while items are created.
            // The sizing step later sets y again only when the new height is over 700 or old items
            // were present.
            rTran.SetHeight(0);
            Vector3 pos = grideLayout.transform.localPosition;
            pos.y = -10000;
            grideLayout.transform.localPosition = pos;

            int itemCount = 0;
            AssetCategoryType[] assetCategortTyps = pCategoryData.assetCategoryTypes;
            for(int t = 0;t<assetCategortTyps.Length;t++)
            {
                AssetCategoryType assetCategoryType = assetCategortTyps[t];
                List<TallenorAssetsHolder> assetsList = new List<TallenorAssetsHolder>();

                var enviroment = pCategoryData.targetSceneId;
                // In the MakeUp scene every asset of the category is listed; for other scenes only
                // assets whose scene string equals the target scene id. Both lists are sorted by
                // index, and the list stays empty when the global config is not ready or the
                // category has no holder.
                if (enviroment == GameSceneID.MakeUp)
                {
                    if (tallenorAssetsManager.GlobalConfigInit)
                    {
                        TallenorDressCategoryConfigHolder configHolder = tallenorAssetsManager.GetTargetCategoryHolder(assetCategoryType);
                        if (configHolder != null)
                        {
                            assetsList = configHolder.assetsHolderList.OrderBy(item => item.index).ToList();
                        }
                    }
                }
                else
                {
                    if (tallenorAssetsManager.GlobalConfigInit)
                    {
                        TallenorDressCategoryConfigHolder configHolder = tallenorAssetsManager.GetTargetCategoryHolder(assetCategoryType);
                        if (configHolder != null)
                        {
                            assetsList = configHolder.assetsHolderList.Where(item => item.scene == pCategoryData.targetSceneId.ToString()).OrderBy(item => item.index).ToList();
                        }
                    }
                }

                GameObject itemPrefab = Resources.Load(pCategoryData.itemPrefabName, typeof(GameObject)) as GameObject;
                foreach (TallenorAssetsHolder var in assetsList)
                {
                    itemCount++;
                    GameObject itemObj = GameObject.Instantiate<GameObject>(itemPrefab);
                    itemObj.transform.SetParent(grideLayout.transform);
                    itemObj.transform.localScale = Vector3.one;
                    itemObj.name = var.id;

                    // Items whose id contains one of these four substrings get a drag-tool icon
                    // under their changeImage child, each with its own rotation and offset. The
                    // eyeshadow, cheek and eyelash icons use the asset's second image path, so
                    // those assets need at least two image holders; painting uses a fixed texture.
                    if (var.id.Contains( "eyeshadow"))
                    {
                        GameObject toolObjPrefab = Resources.Load("Makeup/ItemDragToolButton", typeof(GameObject)) as GameObject;
                        GameObject toolObj = GameObject.Instantiate<GameObject>(toolObjPrefab);
                        toolObj.transform.SetParent(itemObj.transform.FindChild("changeImage").transform);
                        toolObj.transform.localScale = Vector3.one;
                        toolObj.transform.localRotation = Quaternion.Euler(0, 0, 140);
                        toolObj.transform.localPosition = Vector3.zero;
                        Texture2D tex = Resources.Load(var.imageHolderList[1].imagePath, typeof(Texture2D)) as Texture2D;
                        toolObj.GetComponentInChildren<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                        toolObj.GetComponentInChildren<Image>().SetNativeSize();
                    }
                    if (var.id.Contains("cheek"))
                    {
                        // Cheek items also get a local x offset of 11 on the item itself.
                        itemObj.transform.localPosition = new Vector3(11,0,0);
                        GameObject toolObjPrefab = Resources.Load("Makeup/ItemDragToolButton", typeof(GameObject)) as GameObject;
                        GameObject toolObj = GameObject.Instantiate<GameObject>(toolObjPrefab);
                        toolObj.transform.SetParent(itemObj.transform.FindChild("changeImage").transform);
                        toolObj.transform.localScale = Vector3.one;
                        toolObj.transform.localRotation = Quaternion.Euler(0, 0, 50);
                        toolObj.transform.localPosition = new Vector3(-48, -29, 0);
                        Texture2D tex = Resources.Load(var.imageHolderList[1].imagePath, typeof(Texture2D)) as Texture2D;
                        toolObj.GetComponentInChildren<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                        toolObj.GetComponentInChildren<Image>().SetNativeSize();
                    }
                    if(var.id.Contains("eyelash"))
                    {
                        GameObject toolObjPrefab = Resources.Load("Makeup/ItemDragToolButton", typeof(GameObject)) as GameObject;
                        GameObject toolObj = GameObject.Instantiate<GameObject>(toolObjPrefab);
                        toolObj.transform.SetParent(itemObj.transform.FindChild("changeImage").transform);
                        toolObj.transform.localScale = Vector3.one;
                        toolObj.transform.localRotation = Quaternion.Euler(0, 0, 350);
                        toolObj.transform.localPosition = new Vector3(-4, -43, 0);
                        Texture2D tex = Resources.Load(var.imageHolderList[1].imagePath, typeof(Texture2D)) as Texture2D;
                        toolObj.GetComponentInChildren<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                        toolObj.GetComponentInChildren<Image>().SetNativeSize();
                    }
                    if(var.id.Contains("painting"))
                    {
                        GameObject toolObjPrefab = Resources.Load("Makeup/ItemDragToolButton", typeof(GameObject)) as GameObject;
                        GameObject toolObj = GameObject.Instantiate<GameObject>(toolObjPrefab);
                        toolObj.transform.SetParent(itemObj.transform.FindChild("changeImage").transform);
                        toolObj.transform.localScale = Vector3.one;
                        toolObj.transform.localRotation = Quaternion.Euler(0, 0, 270);
                        toolObj.transform.localPosition = new Vector3(60, 18, 0);
                        Texture2D tex = Resources.Load("painting/icons/painting_000", typeof(Texture2D)) as Texture2D;
                        toolObj.GetComponentInChildren<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                        toolObj.GetComponentInChildren<Image>().SetNativeSize();
                    }
                    // Each asset is wrapped in asset data and dispatched so the item views can set
                    // themselves up.
                    TallenorAssetData assetData = new TallenorAssetData();
                    assetData.InitAssetData(var);

                    initCategoryItemsSignal.Dispatch(assetData);
                }
            }

            // The clear item is recreated after all asset items, so it is the grid's last child,
            // and it is told the category's first asset type.
            if (clearObj)
            {
                Destroy(clearObj);
            }
            clearObj = GameObject.Instantiate(Resources.Load("UIPrefabs/Makeup_Clear_Item_Prefab", typeof(GameObject)) as GameObject);
            clearObj.transform.SetParent(grideLayout.transform);
            clearObj.transform.localScale = Vector3.one;
            clearObj.transform.localPosition = Vector3.zero;
            clearObj.transform.FindChild("changeImage").GetComponent<GameMakeupClearItemView>().SetCurrentType(pCategoryData.assetCategoryTypes[0]);

            grideLayout.cellSize = Vector2.zero;
            gameData.processNewCategoryItem = false;
            if (scrollRect != null && grideLayout != null && rTran != null)
            {
              
                  grideLayout.cellSize = pCategoryData.itemGrideCellVec;
                 grideLayout.spacing = pCategoryData.itemGrideSpace;
                 Vector3 grideLocalPos = grideLayout.transform.localPosition;
                 grideLocalPos.x = pCategoryData.itemGrideX;
                 grideLayout.transform.localPosition = grideLocalPos;

                // row is the integer quotient of itemCount and constraintCount, and the height
                // allows one more row. For example, 9 items at 3 per row with cell height 200 and
                // spacing 20 give row 3 and height 4*200 + 3*20 + 20 = 880, so the grid takes 880
                // and moves to y = -1320.
                int row = Mathf.CeilToInt(itemCount / grideLayout.constraintCount);
                float height = (row + 1) * grideLayout.cellSize.y + row * grideLayout.spacing.y + 20;
                if(height>700)
                {
                    rTran.SetHeight(height);
                    Vector3 temp = rTran.localPosition;
                    temp.y = -rTran.GetHeight() * 1.5f;
                    rTran.localPosition = temp;
                }
                else
                {
                    rTran.SetHeight(700);
                }
                // When old items were replaced, the grid is placed at -1.5 times its height even
                // in the fixed 700 case, which gives y = -1050.
                if(oldItems.Count!=0)
                {
                    Vector3 temp = rTran.localPosition;
                    temp.y = -rTran.GetHeight() * 1.5f;
                    rTran.localPosition = temp;
                }

                scrollRect.content = rTran;
				OnUICategoryItemsCreateEvent(pCategoryData);
                dang.localScale = Vector3.zero;
            }
            else
            {
                yield break;
            }
            // These are set only after a successful build. curAssetCategory picks the tip targets
            // and the clear records, and the current item id is emptied for the new category.
            curAssetCategory = pCategoryData.assetCategoryTypes[0];
            gameData.curItemId = string.Empty;
            yield return new WaitForSeconds(1.0f);
			mainController.SetTouchEnable(true);
        }

        /// <summary>
        /// Points the guide hand from the grid child whose world y is closest to a point 290 units
        /// above the grid parent's origin, toward the first tip target. The grid must have at least
        /// one child, because GetChild(firstIndex) runs even when the loop has nothing to compare.
        /// </summary>
        void ShowCategoryTip()
        {
            if(characterController != null )
            {
                characterController.MakeCharacterFaceToCamera(mMainCamera.transform);
            }
            int firstIndex = 0;
            float minYOffset = float.MaxValue;
            Vector3 contentLoccationMidTop = itemsGrideUI.transform.parent.TransformPoint(Vector3.up * 290);
            for(int i = 0; i < itemsGrideUI.transform.childCount; i++)
            {
                float offset = Mathf.Abs((itemsGrideUI.transform.GetChild(i).position - contentLoccationMidTop).y);
                if(offset < minYOffset)
                {
                    firstIndex = i;
                    minYOffset = offset;
                }
            }
            gameData.showFeedTipHandSignal.Dispatch(1, false, new Vector3[]{itemsGrideUI.transform.GetChild(firstIndex).position, GetTargetPos()[0]});
        }
        
        /// <summary>
        /// Hides guide hand 1 and restarts the idle timer, so the next automatic hint is at least
        /// TimeInterval away.
        /// </summary>
        void HideCategoryTip()
        {
            gameData.hideFeedTipHandSignal.Dispatch(1);
            handledTool = true;
            unhandleTime = 0;
        }

        /// <summary>
        /// Only hint 1 is handled; when it finishes, the hand is hidden and the idle countdown
        /// restarts.
        /// </summary>
        void onCategoryTipFinishedEvent(int pIndex)
        {
            if(pIndex != 1)
            {
                return;
            }
            gameData.hideFeedTipHandSignal.Dispatch(1);
            unhandleTime = 0;
        }

        /// <summary>
        /// Waits for the scene transition, then adds frame time to unhandleTime and shows the hint
        /// once when it reaches TimeInterval; unlike Update, it does not check isFignerDown.
        /// </summary>
        IEnumerator ShowTipAfterUnhandleTime()
        {
            while (!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            while (true)
            {
                if (unhandleTime < TimeInterval)
                {
                    unhandleTime += Time.deltaTime;
                    if (unhandleTime >= TimeInterval)
                    {
                        ShowCategoryTip();
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Index 0 shows hint 2 from itemsGrideUI's last child to the first target and turns the
        /// tool tip on; index 1 hides both. Any other index does nothing.
        /// </summary>
        void onClearItemDragEvent(int pIndex)
        {
            switch(pIndex)
            {
                case 0:
                    gameData.showFeedTipHandSignal.Dispatch(2, false, new Vector3[]{itemsGrideUI.transform.GetChild(itemsGrideUI.transform.childCount - 1).position, GetTargetPos()[0]});
                    showToolTipSignal.Dispatch(curAssetCategory, true);
                    gameData.isTipShow = true;
                    break;
                case 1:
                    gameData.hideFeedTipHandSignal.Dispatch(2);
                    showToolTipSignal.Dispatch(curAssetCategory, false);
                    gameData.isTipShow = false;
                    break;
            }
        }

        /// <summary>
        /// After a clear, it can play one particle system per target position, then removes the
        /// matching entries from the paired record lists. The index is read before Remove so the
        /// name list loses the entry at the same position; lipstick and lipgloss are cleared
        /// together.
        /// </summary>
        void onClearItemFinishedEvent(bool showEffect)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.BubbleClick,SoundLayer.Main,false);
            if(showEffect)
            {
                // clearParticle needs as many entries as GetTargetPos returns, which is at most
                // two.
                for(int i = 0; i < GetTargetPos().Length; i++)
                {
                    clearParticle[i].transform.position = GetTargetPos()[i];
                    clearParticle[i].Play();
                }
            }
            switch(curAssetCategory)
            {
                case AssetCategoryType.Makeup_Lipstick:
                case AssetCategoryType.Makeup_Lipgloss:
                    if( gameData.MakeupToolsRecordList.Contains(AssetCategoryType.Makeup_Lipgloss))
                    {
                        int temp = gameData.MakeupToolsRecordList.IndexOf(AssetCategoryType.Makeup_Lipgloss);
                        gameData.MakeupToolsRecordList.Remove(AssetCategoryType.Makeup_Lipgloss);
                        gameData.MakeupToolsRecordNameList.RemoveAt(temp);
                    }
                    if(gameData.MakeupToolsRecordList.Contains(AssetCategoryType.Makeup_Lipstick))
                    {
                        int temp1 = gameData.MakeupToolsRecordList.IndexOf(AssetCategoryType.Makeup_Lipstick);
                        gameData.MakeupToolsRecordList.Remove(AssetCategoryType.Makeup_Lipstick);
                        gameData.MakeupToolsRecordNameList.RemoveAt(temp1);
                    }
                break;
                default:
                    if( gameData.MakeupToolsRecordList.Contains(curAssetCategory))
                    {
                        int temp = gameData.MakeupToolsRecordList.IndexOf(curAssetCategory);
                        gameData.MakeupToolsRecordList.Remove(curAssetCategory);
                        gameData.MakeupToolsRecordNameList.RemoveAt(temp);
                    }
                break;
            }
        }

        /// <summary>
        /// Maps the current category to a tip target in the 3D scene and converts it through the
        /// main camera's screen space into uiCamera world space, so UI hints can point at it. Eye
        /// categories use tipTargets[0] plus a second point 3 units left, lips use tipTargets[2],
        /// and cheek and painting use tipTargets[1] and tipTargets[4], or only tipTargets[3] for
        /// item painting_001_1. Any other category returns a single zero vector.
        /// </summary>
        Vector3[] GetTargetPos()
        {
            GameObject tipTarget = null;
            switch(curAssetCategory)
            {
                case AssetCategoryType.Makeup_Eyelash:
                case AssetCategoryType.Makeup_Eyeline:
                case AssetCategoryType.Makeup_EyeShadow:
                    tipTarget = tipTargets[0];
                break;
                case AssetCategoryType.Makeup_Cheek:
                case AssetCategoryType.Makeup_Painting:
                    tipTarget = tipTargets[1];
                    if(gameData.curItemId == "painting_001_1")
                    {
                        tipTarget = tipTargets[3];
                    }
                break;
                case AssetCategoryType.Makeup_Lipstick:
                case AssetCategoryType.Makeup_Lipgloss:
                    tipTarget = tipTargets[2];
                break;
            }
            Vector3[] tipPos = new Vector3[]{Vector3.zero};

            if(tipTarget == null)
            {
                return tipPos;
            }
            Vector3 pos = mMainCamera.WorldToScreenPoint(tipTarget.transform.position);
            pos = uiCamera.ScreenToWorldPoint(pos);

            switch(curAssetCategory)
            {
                case AssetCategoryType.Makeup_Eyelash:
                case AssetCategoryType.Makeup_Eyeline:
                case AssetCategoryType.Makeup_EyeShadow:
                    tipPos = new Vector3[]{pos, pos + Vector3.left * 3};
                break;
                case AssetCategoryType.Makeup_Cheek:
                case AssetCategoryType.Makeup_Painting:
                    if(gameData.curItemId == "painting_001_1")
                    {
                        tipPos = new Vector3[]{pos};
                    }
                    else
                    {
                        Vector3 pos1 = mMainCamera.WorldToScreenPoint(tipTargets[4].transform.position);
                        pos1 = uiCamera.ScreenToWorldPoint(pos1);
                        tipPos = new Vector3[]{pos, pos1};
                    }
                break;
                case AssetCategoryType.Makeup_Lipstick:
                case AssetCategoryType.Makeup_Lipgloss:
                     tipPos = new Vector3[]{pos};
                break;
            }

            return tipPos;
        }

        /// <summary>
        /// Turns the character toward the camera when a category's items start building, once the
        /// character exists.
        /// </summary>
        void OnDressupItemsCreateEvent(TallenorUICategoryData pTargetData)
        {
            if(characterController != null )
            {
                characterController.MakeCharacterFaceToCamera(mMainCamera.transform);
            }
        }

		/// <summary>
		/// Undoes OnRegister and InitCharacter: it restores multi-touch, the head decoration and
		/// hair, and the character's scale, rotation, glass renderers and active state, then resets
		/// scene flags and removes each listener added in OnRegister before ending duration
		/// tracking. characterAnimator is dereferenced, so InitCharacter must have run far enough
		/// to set it.
		/// </summary>
		protected override void OnUnRegister()
		{
            Input.multiTouchEnabled = eventDouble;

            if ( hairDecoTrans != null )
            {
                hairDecoTrans.gameObject.SetActive(true);
                characterController.ChangeHair(true);
            }
            dressController.changedDress = new List<string>();

			mMainCamera = null;
            mCharacterTrans = null;
            characterAnimator.runtimeAnimatorController = null;
			targetAnimController = null;
            
            if ( dressController.mCharacterTrans != null )
            {
                dressController.mCharacterTrans.localScale = mOrignCharacteLocalScale;
                dressController.mCharacterTrans.localEulerAngles = mOrignCharacteLocalRotate;
                HideTargetSkinnedMeshRenders(false);
                // HideTargetSkinnedMeshRenders(false) shows the glass renderers again before the
                // character's earlier active state is restored.
                dressController.mCharacterTrans.gameObject.SetActive( characterActiveStatus );
            }

			// 为彩蛋设定标志位
			gameData.SetSceneValue(GameSceneID.MakeUp, 0.0f);
			// After the first exit the MakeUp scene no longer counts as first entered, so
			// OnRegister shows the Spa next button on the next visit.
			recordStateModel.SetFirstEnteredScene(GameSceneID.MakeUp, false);

            gameData.listTipCategoryDatas.Clear();

            categoryOverSignal.RemoveListener(CategoryOverEvent);
			dragGestureSignal.RemoveListener(ProcessDragGesture);
			categoryButtonSelectSignal.RemoveListener(ProcessCategorySelectEvent);

			gameData.lastSceneUICategoryData = null;

            gameData.makupClearItemDragSignal.RemoveListener(onClearItemDragEvent);

            gameData.OpenBubbleAni.RemoveListener(onShowBubbleEvent);
            gameData.isTouched.RemoveListener(getBool);

            giftGoldMoveFinishSignal.RemoveListener(SceneTimesAdd);
            gameData.feedTipHandFinishedSignal.RemoveListener(onCategoryTipFinishedEvent);
            gameData.makeupClearItemFinihedSignal.RemoveListener(onClearItemFinishedEvent);
            mDownEvectSignal.RemoveListener(OnFingerDownGentures);
            mUpEventSignal.RemoveListener(OnFigerUpGnetures);
            
            // waitSceneUnlock can still be running only while the scene is locked, so it is
            // stopped by name only in that case.
            if(StoreData.Instance.IsCurSceneLock)
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId,true);
            }
            else
            {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId,false);
            }

            foreach(string var in gameData.MakeupToolsRecordNameList)
            {
                Debug.LogWarning("XX "+var);
            }

		    base.OnUnRegister();
		}

        /// <summary>
        /// Moves the camera to the category's position with a 0.3 second ease-out tween while the
        /// field of view changes at once, and records the category's first asset type for drag
        /// tracking.
        /// </summary>
        void OnUICategoryItemsCreateEvent(TallenorUICategoryData pTargetData)
        {
            LeanTween.moveLocal(mMainCamera.gameObject, pTargetData.cameraPos, 0.3f).setEase(LeanTweenType.easeOutQuad);
            UnityEngine.Camera.main.fieldOfView = pTargetData.cameraView;
            curCategoryType = pTargetData.assetCategoryTypes[0];

            if (characterController != null)
            {
                characterController.MakeCharacterFaceToCamera(mMainCamera.transform);
            }
        }

		/// <summary>
		/// Does nothing until InitCharacter assigns the animator. With no finger down, unhandleTime
		/// grows by frame time and the hint appears once when it reaches 4 seconds, about 240
		/// frames at 60 fps. After that, unless a tip is showing, it drives idle animations.
		/// </summary>
		private void Update()
		{
            if(characterAnimator == null)
            {
                return;
            }
            if(!isFignerDown && unhandleTime < TimeInterval)
            {
                unhandleTime += Time.deltaTime;
                if(unhandleTime >= TimeInterval)
                {
                    ShowCategoryTip();
                }
            }

            if(gameData.isTipShow)
            {
                return;
            }

			// 检测播放结束.
			if (characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == recordAnimIndex)
			{
				if (animDuration < Time.time)
				{
					animDuration = Time.time + UnityEngine.Random.Range(1.0f, 3.0f);
					if (animChanged)
					{
						animChanged = false;
					}
					else if (UnityEngine.Random.value < 0.4f)
					{
						requestAnimSignal.Dispatch(characterController.selfCharacterName,2);
						// 播放.
					}

				}
			}
            else
            {
                if (animChanged == false)
                {
                    animChanged = true;
                    requestAnimSignal.Dispatch(characterController.selfCharacterName,-1);
                    // 通知变身动作.
                }
            }

			// The key checks below run only in the macOS editor: W logs the cloth-processing flag
			// and E reruns InitCharacter.
			if (Application.platform != RuntimePlatform.OSXEditor)
			{
				return;
			}

            if(Input.GetKeyDown(KeyCode.W))
            {
                Debug.LogWarning("xxx " + characterController.IsProcessCloth);
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                StartCoroutine(InitCharacter());
            }

		}

        void InitMakeupCategories()
        {

        }
        
        /// <summary>
        /// Stores gameData.isTouched values for ProcessDragGesture.
        /// </summary>
        public void getBool(bool touch)
        {
            isTouched = touch;
        }

		/// <summary>
		/// Drag start hides hint 1 and caches whether the drag began on UI; a drag off the UI
		/// clears the tip flag, hides the tool tip and records the current category once. Updates
		/// rotate the character about Y by minus half the horizontal move, so 40 to the right turns
		/// it -20 degrees, only when dragging is allowed and nothing is touched. Drag end sets
		/// isTipShow, which pauses Update's idle animations, and dispatches hint 1 finished, which
		/// restarts the idle timer.
		/// </summary>
		void ProcessDragGesture(DragGesture pDragGesture)
		{
            switch(pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    HideCategoryTip();
                isUGUITouched = mainController.IsUGUITouched;

                    if (!isUGUITouched)
                    {
				        gameData.isTipShow = false;
                        showToolTipSignal.Dispatch(AssetCategoryType.None, false);
                        if(!gameData.listTipCategoryDatas.Contains(curCategoryType))
                        {
                            gameData.listTipCategoryDatas.Add(curCategoryType);
                        }
                    }
                break;
                case ContinuousGesturePhase.Updated:
                    // Rotation also needs the drag to have begun off the UI and the character not
                    // to be facing the camera.
                    if (gameData.dressCanDrag && !isTouched && !isUGUITouched && !dressController.mCurCharacterController.IsFacingCamera)
				    {
					    mCharacterTrans.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
				    }
                break;
                case ContinuousGesturePhase.Ended:
                isUGUITouched = false;
			        gameData.isTipShow = true;
                    ScrollRect rects = itemsGrideUI.GetComponentInParent<ScrollRect>();
                    gameData.feedTipHandFinishedSignal.Dispatch(1);
                break;
                
            }
		}

		/// <summary>
		/// Creates the main character, requests cloth eyelash_001_1, and zeroes the root and
		/// character positions before turning the character to the camera. Once the clothes are
		/// ready, it hides head decorations, forces the character active, hides glass renderers,
		/// records the idle animator state and dispatches delayLoadLevelSignal false, pairing the
		/// true sent in OnRegister.
		/// </summary>
		IEnumerator InitCharacter()
        {
            characterController = dressController.CreateMainCharacter(true);
            dressController.mCurCharacterController.RequestNewClothByClothAssetData("eyelash_001_1", false);
            mCharacterTrans = characterController.mCharacterTrans;

            // These are captured before any change here so OnUnRegister can restore them.
            mOrignCharacteLocalScale = mCharacterTrans.localScale;
            mOrignCharacteLocalRotate = mCharacterTrans.localEulerAngles;

			dressController.mCharacterRootTrans.localPosition = Vector3.zero;
			dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;

            mCharacterTrans.localPosition = Vector3.zero;
            characterController.MakeCharacterFaceToCamera(mMainCamera.transform);

			characterAnimator = mCharacterTrans.GetComponent<Animator>();
			characterAnimator.runtimeAnimatorController = targetAnimController;

			// Waits frame by frame so the decoration search, renderer hiding and idle-state
			// capture below see the fully dressed character.
			while (!characterController.IsAllClothReady)
			{
				yield return new WaitForEndOfFrame();
			}
			
			foreach (Transform trans in mCharacterTrans)
			{
				if ( trans.name.Contains("headdress"))
				{
					hairDecoTrans = trans;

					//因为蹭头发，那里不显示dress
					trans.gameObject.SetActive(false);

                    characterController.ChangeHair(false);
				}
			}

            // mSkinnedMeshRenders is set only here, and HideTargetSkinnedMeshRenders reads it
            // without a null check, so the dress controller's character must exist.
            if ( dressController.mCharacterTrans != null )
            {
                characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
                dressController.mCharacterTrans.gameObject.SetActive( true );
                mSkinnedMeshRenders = dressController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
            }

            HideTargetSkinnedMeshRenders(true);

			recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;

			delayLoadLevelSignal.Dispatch(false);

            gameData.NewTransfer.Dispatch();
        }

        /// <summary>
        /// With pStatus true it deactivates every skinned renderer whose name contains "glass", and
        /// with false it reactivates them; null entries are skipped.
        /// </summary>
        void HideTargetSkinnedMeshRenders(bool pStatus)
        {
            for (int i = 0; i < mSkinnedMeshRenders.Length; i++)
            {
                if (mSkinnedMeshRenders[i] != null && mSkinnedMeshRenders[i].name.Contains("glass"))
                {
                    mSkinnedMeshRenders[i].gameObject.SetActive(!pStatus);
                }
            }
        }

        /// <summary>
        /// Ignores the first event, then adds each category once together with the item id that
        /// completed it, keeping the two lists in step.
        /// </summary>
        void CategoryOverEvent(AssetCategoryType pTargetCategory, string pId)
        {
            if (isFirst)
            {
                isFirst = false;
                return;
            }
            if (gameData.listMakeupOverCategory.Contains(pTargetCategory))
            {
                return;
            }
            gameData.listMakeupOverCategory.Add(pTargetCategory);
            gameData.listMakupUsedItems.Add(pId);
        }

        /// <summary>
        /// Adds one to gameRecord.makeupSceneTimes each time giftGoldMoveFinishSignal fires.
        /// </summary>
        void SceneTimesAdd()
        {
            gameRecord.makeupSceneTimes ++;
        }

        /// <summary>
        /// Chooses the next destinations by stars. At or above maxStar, the next button goes to
        /// MainScene and the bubble to Show with sceneIcons[0]; otherwise both go to HairSalon with
        /// sceneIcons[1]. sceneIcons needs two entries.
        /// </summary>
        void onShowBubbleEvent()
        {
            if (recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.MainScene;
            }
            else
            {
                nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.HairSalon;
            }

            if (recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                bubbleButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Show;
                bubbleIcon.sprite = sceneIcons[0];
            }
            else
            {
                bubbleButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.HairSalon;
                bubbleIcon.sprite = sceneIcons[1];
            }

            bubbleIcon.SetNativeSize();
        }
    }
}
