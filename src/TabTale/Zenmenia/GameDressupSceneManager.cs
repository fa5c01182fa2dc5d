/*
 * Runs the dress-up scene. It builds the main character and the category menus, lets finger
 * gestures rotate, lift and zoom the view, plays random idle and dress animations, and on leaving
 * takes an avatar snapshot and restores shared objects. Start places the camera and starts
 * InitCharacter, which creates the character and builds the category buttons; the first category's
 * select signal then makes CreateCategoryItems fill the item grid. OnRegister subscribes the
 * handlers to injected signals, and OnUnRegister removes them and undoes the changes made to the
 * shared character, scene root and animator, so it depends on the references InitCharacter sets.
 * Once ResetCameraPos has run, LateUpdate uses zoom and inactivity to hide or re-show the bubble
 * and pull the camera back.
 */
using strange.extensions.mediation.api;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

namespace TabTale.Zenmenia {
    public partial class GameDressupSceneManager : GameView
    {
        /// <summary>
        /// Scene identity used for category filtering, first-entry records, the scene value reset
        /// and the bubble; mCurSceneId is the one passed to the pluginManager scene calls.
        /// </summary>
        public GameSceneID mSceneId = GameSceneID.Dress;

        private GameSceneID mCurSceneId = GameSceneID.Dress;

        /// <summary>
        /// Camera.main, captured in Start; the zoom, the tweens and the GetWorldPos calls use it.
        /// </summary>
        private Camera mMainCamera;

        /// <summary>
        /// Character root from dressController. Drags move it, pinching out pulls it back toward
        /// the origin, and the mirror and background are parented under it so they move with the
        /// character.
        /// </summary>
        private Transform mSceneRootTrans;

        /// <summary>
        /// Animator on the main character. It stays null until InitCharacter has run that far,
        /// which Update and ProcessPlayAnimEvent check before using it.
        /// </summary>
        private Animator characterAni;
		private AnimatorStateInfo animatorInfo;
        /// <summary>
        /// Chosen when a drag starts on the character: true turns it about Y, false moves the scene
        /// root vertically.
        /// </summary>
        private bool mIsDragRotating = false;
        /// <summary>
        /// World point under the finger at drag start, on the plane at the character's z, with x
        /// snapped to the character's x; mHitPointOffset is its offset from the character so the
        /// grabbed point stays under the finger.
        /// </summary>
        private Vector3 mHitPointPos = Vector3.zero;
        private Vector3 mHitPointOffset = Vector3.zero;
        /// <summary>
        /// Main character transform from dressController; drags rotate it and OnUnRegister restores
        /// its scale and rotation.
        /// </summary>
        private Transform mCharacterTrans;
        /// <summary>
        /// Object found by the name "Canvas_SceneBg_Texture" in Start, moved under the scene root
        /// once the clothes load, and destroyed in OnUnRegister.
        /// </summary>
        private Transform mBgTextureTrans;

        private GameCharacterController characterController;

        /// <summary>
        /// Far (zoomed-out) camera position; ResetCameraPos tweens back to it and the pinch clamp
        /// uses it as one end.
        /// </summary>
        private Vector3 mCameraFarPos;
        /// <summary>
        /// Vector from the near point to the far point; pinching moves the camera along its
        /// normalized direction.
        /// </summary>
        private Vector3 mCameraMoveDir;
        /// <summary>
        /// Z distance from the far to the near point: 28.01 - 13.65 = 14.36, used to scale the drag
        /// height limits by how far the camera has zoomed in.
        /// </summary>
        private float mCameraPosOffSet;
        /// <summary>
        /// Vertical limits for dragging the scene root, recomputed at each drag start; y is clamped
        /// to the range from minus mYLimitUp to mYLimitDown.
        /// </summary>
        private float mYLimitUp;
        private float mYLimitDown;
        /// <summary>
        /// Character scale before InitCharacter enlarges it tenfold, restored in OnUnRegister
        /// because the character object outlives this scene.
        /// </summary>
        private Vector3 mRecordScale;

        private bool isPlaying = false;
        /// <summary>
        /// Copy of mainController.IsUGUITouched taken at gesture start; while true, the gesture's
        /// updates are ignored so touches that begin on UI do not move the view.
        /// </summary>
        private bool isUGUITouched = false;

        public RuntimeAnimatorController targetAnimatorController;

        public GameObject nextButton;
        private int recordAnimIndex;
        private bool animChanged = false;
        private float animDuration;
        /// <summary>
        /// Seconds spent in the Idle state since the last wave or dress animation. A wave fires
        /// once it reaches randomTime, which is drawn once in Start between 3 and 5 seconds.
        /// </summary>
        private float currentTime;
        private float randomTime;
        /// <summary>
        /// Value last written to the animator's "RandomWave" or "Blend" float.
        /// </summary>
        private float blendValue;

        public GameObject mirrorModel;
        public GameObject bubbleButton;
        public Image bubbleIcon;
        public Sprite[] sceneIcons;

        /// <summary>
        /// Inactivity countdown in seconds: while zoomed in with no tap, curshowTime runs down from
        /// showInterval and at zero the camera is reset.
        /// </summary>
        private float showInterval = 10;
        private float curshowTime = 10;
        /// <summary>
        /// Back-to-map button, shown by Start only when the guide is over.
        /// </summary>
        [SerializeField]
        private GameObject BackMapButton;

        //for auto back to original cam pos
        private bool isResetCam = false;
        /// <summary>
        /// Set by the first ResetCameraPos that gets past its finger check; until then LateUpdate
        /// does nothing.
        /// </summary>
        private bool haveFinishScene = false;
        private TallenorUICategoryData mCurCateforyData;
        /// <summary>
        /// Set by any tap and cleared by LateUpdate, which restarts the inactivity countdown.
        /// </summary>
        private bool havetapSomething = false;
        /// <summary>
        /// True between a drag or pinch's Started and Ended phases; ResetCameraPos does nothing
        /// then, so a tween does not fight the finger.
        /// </summary>
        private bool useFingerGesture = false;
        /// <summary>
        /// True only while a drag that began on the object named "MainCharacter" is in progress.
        /// </summary>
        private bool isOperateCharacter = false;

        public Camera avatarCamera;

        /// <summary>
        /// Guard so ProcessLoadLevelEvent starts the avatar capture only once.
        /// </summary>
        private bool isEndHomeScene = false;
        /// <summary>
        /// curStarNum is fixed at the first onShowBubbleEvent call to currentStar + 1, and later
        /// calls reuse it.
        /// </summary>
        private bool bubbleShowed = false;
        private int curStarNum = 0;


        // Handle Gesture Signal
        [Inject] public DragGestureSignal               dragGestureSignal { get; set; }
        [Inject] public PinchGestureSignal              pinchGestureSignal { get; set; }
        [Inject] public TapGestureSignal                tapGestureSignal { get; set; }

        [Inject] public GamePlayerDressController       dressController { get; set; }
        [Inject] public GameData                        gameData { get; set; }
        [Inject] public GameMainController              mainController { get; set; }
        [Inject] public CreateUICategorySignal          createDressupCategorySignal { get; set; }
        [Inject] public GameRequestGiftSignal           gameRequestGiftSignal { get; set; }
        [Inject] public InitUICategoryButtonSignal      initCategoryButtonSignal { get; set; }
        [Inject] public UICategoryButtonSelectSignal    categoryButtonSelectSignal { get; set; }
        [Inject] public InitUICategoryItemButtonSignal  initCategoryItemsSignal { get; set; }
        [Inject] public TallenorAssetsManager               tallenorAssetsManager { get; set; }
        /// <summary>
        /// Overwritten with the current category by OnDressupItemsCreateEvent.
        /// </summary>
        [Inject] public TallenorUICategoryData              dressCategoryData { get; set; }
        [Inject] public GameDelayLoadLevelSignal        delayLoadLevelSignal { get; set; }
        [Inject] public RequestPlayAnimSignal           requestAnimSignal { get; set; }
        [Inject] public DressAniPlaySignal              dressAniPlaySignal { get; set; }
        [Inject] public SoundManager soundManager { get; set; }
        [Inject] public GameRecordStateModel            recordStateModel { get; set; }
        [Inject] public GamePluginManager               pluginManager { get; set; }
        [Inject] public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }
        [Inject] public GameLoadLevelSignal loadLevelSignal { get; set; }

        /// <summary>
        /// Puts the camera at the far position and derives the pinch direction and the drag-limit
        /// scale from it, then starts InitCharacter; the gesture handlers read these fields.
        /// </summary>
        protected override void Start()
        {
            base.Start();      
            randomTime = Random.Range(3f, 5f);
            mCameraFarPos = new Vector3(-0.81f, 11.65f, 28.01f);
            mMainCamera = Camera.main;
            mMainCamera.transform.localPosition = mCameraFarPos;
            mMainCamera.transform.localEulerAngles = new Vector3(10.0f, -176.751f, 0.5638907f);
            mMainCamera.transform.localScale = Vector3.one;

            mCameraMoveDir = mCameraFarPos - new Vector3(0.96f , 11.65f, 13.65f);
            mCameraPosOffSet = mCameraFarPos.z - 13.65f;

            if (!mainController.GuideOver)
            {
                BackMapButton.SetActive(false);
            }
            else
            {
                BackMapButton.SetActive(true);
            }
            avatarCamera.gameObject.SetActive(false);//暂时为3月6号版本加的
            mBgTextureTrans = GameObject.Find("Canvas_SceneBg_Texture").transform;
            StartCoroutine(InitCharacter());
        }


		/// <summary>
		/// Wave timer: it counts only while layer 0 is in "Idle", so time spent in other animations
		/// is not added, and RandomWave resets it.
		/// </summary>
		private void Update(){
			if (characterAni == null) {
				return;
			}
			if (characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				if (currentTime < randomTime) {
					currentTime += Time.deltaTime;
				} else {
					RandomWave ();
				}
			}
		}

		/// <summary>
		/// Switches the music to the room loop, subscribes the scene's handlers, and resets the
		/// dress controller's change lists and sets its current category to "Dressup_Leotards".
		/// delayLoadLevelSignal gets true here and false from InitCharacter once every cloth is
		/// ready.
		/// </summary>
		protected override void OnRegister () {
			base.OnRegister ();

            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

            delayLoadLevelSignal.Dispatch(true);

            //scene signal
            loadLevelSignal.AddListener(ProcessLoadLevelEvent);
            //dress signal
            tapGestureSignal.AddListener(ProcessTapGesture);
            dragGestureSignal.AddListener(ProcessDragGesture);
            pinchGestureSignal.AddListener(ProcessPinchGesture);
            giftGoldMoveFinishSignal.AddListener(DressupTimeAdd);
            categoryButtonSelectSignal.AddListener(ProcessCategorySelectEvent);
            gameData.playAnimSignal.AddListener(ProcessPlayAnimEvent);
            gameData.OpenBubbleAni.AddListener(onShowBubbleEvent);
            gameRequestGiftSignal.AddListener(ResetCameraPos);
            StartCoroutine(StartFlurryEvent());
            dressAniPlaySignal.AddListener(PlayAni);
            nextButton.SetActive(false);
            dressController.changedCategory = new List<string>();
            dressController.changedDress = new List<string>();
            dressController.currentCategory = "Dressup_Leotards";
            gameData.endSceneSignal.AddListener(PlayEnd);
        }

        /// <summary>
        /// Unparents the mirror from the scene root at scene end, then unsubscribes itself so it
        /// runs at most once.
        /// </summary>
        void PlayEnd(GameSceneID pSceneId)
        {
            mirrorModel.transform.SetParent(null);
            gameData.endSceneSignal.RemoveListener(PlayEnd);
        }

        /// <summary>
        /// Losing focus and quitting both report the close with the lock state and the scene id.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
				pluginManager.StartAppCloseFlurry (StoreData.Instance.IsCurSceneLock,mCurSceneId);
            }
        }

        void OnApplicationQuit()
        {
			pluginManager.StartAppCloseFlurry (StoreData.Instance.IsCurSceneLock,mCurSceneId);
        }

        /// <summary>
        /// Tweens the camera back to the far position over 0.3 seconds and lowers the character's
        /// parent to local y 0; isResetCam blocks drag and pinch until the tween completes. It also
        /// sets haveFinishScene, which turns on the LateUpdate zoom logic, and refreshes the bubble
        /// and next button.
        /// </summary>
        void ResetCameraPos(GameSceneID id)
        {
            if (useFingerGesture)
            {
                return;
            }

            isResetCam = true;
            LeanTween.moveLocal(mMainCamera.gameObject, mCameraFarPos, 0.3f).setOnComplete(()=> {
                isResetCam = false;
            });
            haveFinishScene = true;
            LeanTween.moveLocalY(mCharacterTrans.parent.gameObject, 0, 0.3f);
            onShowBubbleEvent();
        }

        /// <summary>
        /// Waits for the scene transition before recording the entry. A locked scene starts
        /// duration tracking with true and then waits for unlock; waitSceneUnlock is started by
        /// name so OnUnRegister can stop it with StopCoroutine(string), which only stops coroutines
        /// started by name.
        /// </summary>
        IEnumerator StartFlurryEvent()
        {
            while (!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            //log in gift button
            pluginManager.SceneEntryRecord(mCurSceneId, StoreData.Instance.IsCurSceneLock);
			pluginManager.StartSceneEntryFlurry (StoreData.Instance.IsCurSceneLock,mCurSceneId);
			if (StoreData.Instance.IsCurSceneLock){
				pluginManager.StartCurSceneDurationFlurry (mCurSceneId,true);
				StartCoroutine ("waitSceneUnlock");
			}
			else {
				pluginManager.StartCurSceneDurationFlurry (mCurSceneId,false);
			}
        }

		/// <summary>
		/// Polls at each end of frame until the scene unlocks, then switches the duration tracking
		/// over.
		/// </summary>
		IEnumerator waitSceneUnlock(){
			while (StoreData.Instance.IsCurSceneLock) {
				yield return new WaitForEndOfFrame ();
			}
			pluginManager.ChangeCurSceneDurationFlurry ();
		}
		

        /// <summary>
        /// Saves the cloth record first, while the character is still set up, then unsubscribes and
        /// restores the shared objects: the scene root goes to the origin with zero rotation, and
        /// the character to its recorded scale with zero rotation. The background is destroyed
        /// because it was moved under the scene root. The animator returns to Idle and its
        /// controller is cleared so UnloadUnusedAssets can release it. Every reference used here is
        /// set by InitCharacter, so that must have run first.
        /// </summary>
        protected override void OnUnRegister() {
            gameData.endSceneSignal.RemoveListener(PlayEnd);
            characterController.SaveClothRecord();
            //scene signal
            loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);
            //dress signal
            tapGestureSignal.RemoveListener(ProcessTapGesture);
            dragGestureSignal.RemoveListener(ProcessDragGesture);
            pinchGestureSignal.RemoveListener(ProcessPinchGesture);
            gameData.OpenBubbleAni.RemoveListener(onShowBubbleEvent);
            giftGoldMoveFinishSignal.RemoveListener(DressupTimeAdd);
            categoryButtonSelectSignal.RemoveListener(ProcessCategorySelectEvent);
            gameData.playAnimSignal.RemoveListener(ProcessPlayAnimEvent);
            gameRequestGiftSignal.RemoveListener(ResetCameraPos);

            mSceneRootTrans.localPosition = Vector3.zero;
            mCharacterTrans.localScale = mRecordScale;
            gameData.lastSceneUICategoryData  = null;

            Destroy(mBgTextureTrans.gameObject);

			if (StoreData.Instance.IsCurSceneLock){
				StopCoroutine ("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry (mCurSceneId,true);
			}
			else{
				Debug.LogWarning ("test end test end");
				pluginManager.EndCurSceneDurationFlurry (mCurSceneId,false);
			}

            dressAniPlaySignal.RemoveListener(PlayAni);
            gameData.SetSceneValue(mSceneId, 0);
            mCharacterTrans.localEulerAngles = Vector3.zero;
            mSceneRootTrans.localEulerAngles = Vector3.zero;

            //将人物动画设置到默认状态


            characterAni.Play("Idle", 0, 0);
            characterAni.runtimeAnimatorController = null;
            targetAnimatorController = null;

            Resources.UnloadUnusedAssets();

			base.OnUnRegister();

            characterAni.runtimeAnimatorController = null;
		}

        void InitDressupCategories()
        {
            createDressupCategorySignal.Dispatch(mSceneId);

        }

        /// <summary>
        /// Creates the main character and enlarges it tenfold at a fixed spot facing the camera,
        /// then builds the category buttons. It waits each frame until every cloth is ready, then
        /// parents the mirror and background under the scene root and releases the delayed level
        /// load.
        /// </summary>
        IEnumerator InitCharacter()
        {
            characterController = dressController.CreateMainCharacter(true);
            mCharacterTrans = dressController.mCharacterTrans;
            mRecordScale = mCharacterTrans.localScale;
            mCharacterTrans.localScale = Vector3.one * 10;
            mCharacterTrans.localPosition = new Vector3(2.4f, 0.0f, 0.89f);
            characterAni = mCharacterTrans.gameObject.GetComponent<Animator>();
            //同一个容器里的animatorComponent共享一份animator controller
            characterAni.runtimeAnimatorController = targetAnimatorController;
            characterController.MakeCharacterFaceToCamera(mMainCamera.transform, null);
            mSceneRootTrans = dressController.mCharacterRootTrans;
            mSceneRootTrans.position = Vector3.zero;
            InitDressupCategoriesUI();
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            mirrorModel.transform.SetParent(mSceneRootTrans);
            mBgTextureTrans.SetParent(mSceneRootTrans);

            delayLoadLevelSignal.Dispatch(false);

            // First entry into this scene: sets the guide step to 1, records the scene, adds one
            // star, marks the scene complete and clears the first-entry flag so later entries skip
            // this block.
            if(recordStateModel.firstEnterScene(mSceneId))
            {
                recordStateModel.curGuideIndex = 1;

                gameData.sceneIdList.Add(mSceneId);

                recordStateModel.currentStar++;
				gameData.AddCompleteScene(mSceneId);
				recordStateModel.SetFirstEnteredScene(mSceneId, false);

                int diffDressUpEnter = 0;
                GameSceneID[] checkSceneIds = new GameSceneID[]{ GameSceneID.Dress, GameSceneID.Clinic, GameSceneID.Restaurant};
                foreach (GameSceneID pId in checkSceneIds)
                {
                    if (!recordStateModel.firstEnterScene(pId))
                    {
                        diffDressUpEnter ++;
                    }
                }

				pluginManager.LogEvent("First_Time_Flow_16_start_play_scene_for_1st_star", "scene", "DU");
            }
            // The tutorial tip waits for the scene transition so it shows over the new scene.
            while (!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
            {
                mainController.ShowTipDialogUI(GameLocalization.Get("txt_tutorial_3_1_mentor"), 0);
                
            }

        }

        /// <summary>
        /// Turns the character to face the camera again. For a non-null category it then stores the
        /// category and tweens the camera and scene root to that category's positions over 0.5
        /// seconds.
        /// </summary>
        void OnDressupItemsCreateEvent(TallenorUICategoryData pTargetData)
        {
            if (characterController != null)
            {
                characterController.MakeCharacterFaceToCamera(mMainCamera.transform, null);
            }
            
            if (pTargetData == null)
            {
                return;
            }
            dressCategoryData = pTargetData;
            LeanTween.moveLocal(mMainCamera.gameObject, pTargetData.cameraPos, 0.5f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.moveLocal(mSceneRootTrans.gameObject, pTargetData.characterPos, 0.5f).setEase(LeanTweenType.easeOutQuad);
        }

        /// <summary>
        /// Restarts the named state from time 0 on layer 0; ignored until the animator exists.
        /// </summary>
        void ProcessPlayAnimEvent(string pAnimState)
        {
            if (characterAni == null)
            {
                return;
            }

            Debug.LogError("pAnimState is : " + pAnimState);
            characterAni.Play(pAnimState, 0, 0);
        }

        /// <summary>
        /// Renders pCamera once into a temporary render texture with a 24-bit depth buffer and 4x
        /// antialiasing, cleared to pCameraBGColor, then reads pRect from it into a new ARGB32
        /// texture. The camera target and the active render texture are reset so later rendering
        /// goes to the screen; the caller owns the returned texture.
        /// </summary>
        private Texture2D CaptureScreenBySize(Camera pCamera, Rect pRect, Color pCameraBGColor)
        {
            var cameraFlags = pCamera.clearFlags;
            pCamera.clearFlags = CameraClearFlags.SolidColor;

            var finalCapture = new Texture2D((int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false);
            var tempRender = new RenderTexture((int)pRect.width, (int)pRect.height, 24);
            tempRender.antiAliasing = 4;

            pCamera.backgroundColor = pCameraBGColor;
            pCamera.targetTexture = tempRender;
            pCamera.Render();

            // ReadPixels reads from RenderTexture.active, so that must point at the render target
            // before the read.
            RenderTexture.active = tempRender;
            finalCapture.ReadPixels(pRect, 0, 0);

            pCamera.targetTexture = null;
            RenderTexture.active = null;
            GameObject.Destroy(tempRender);

            tempRender.Release();
            tempRender = null;

            finalCapture.Apply();
            pCamera.clearFlags = CameraClearFlags.Depth;

            return finalCapture;
        }

        /// <summary>
        /// Recovers transparency by rendering twice, once on black and once on white; how much a
        /// pixel differs between the two shows how much background showed through. The white
        /// capture is rewritten in place and returned, and the black one is destroyed.
        /// </summary>
        private Texture2D CaptureAlphaScreenBySize(Camera pCamera, Rect pRect)
        {
            Texture2D finalCapture;

            Texture2D blackBgCapture = CaptureScreenBySize(pCamera, pRect, Color.black);
            Texture2D whiteBgCapture = CaptureScreenBySize(pCamera, pRect, Color.white);

            for (int w = 0; w < whiteBgCapture.width; w++)
            {
                for (int h = 0; h < whiteBgCapture.height; h++)
                {
                    Color colorWhenBlack = blackBgCapture.GetPixel(w, h);
                    Color colorWhenWhite = whiteBgCapture.GetPixel(w, h);
                    // Pixels that are fully clear on the black capture keep the white capture's
                    // value.
                    if (colorWhenBlack != Color.clear)
                    {
                        whiteBgCapture.SetPixel(w, h, getColor(colorWhenBlack, colorWhenWhite));
                    }

                }
            }

            whiteBgCapture.Apply();
            finalCapture = whiteBgCapture;

            Object.DestroyImmediate(blackBgCapture);

            return finalCapture;
        }

        /// <summary>
        /// Divides the black-background colour by the derived alpha. Example: half-transparent red
        /// 0.5 reads 0.25 on black and 0.75 on white, so alpha is 0.5 and red is 0.25 / 0.5 = 0.5.
        /// </summary>
        private static Color getColor(Color pColorWhenBlack, Color pColorWhenWhite)
        {
            float alpha = getAlpha(pColorWhenBlack.r, pColorWhenWhite.r);
            Color res = new Color(pColorWhenBlack.r / alpha, pColorWhenBlack.g / alpha, pColorWhenBlack.b / alpha, alpha);
            return res;
        }

        /// <summary>
        /// Alpha from one channel is 1 + black - white. An opaque pixel reads the same on both
        /// backgrounds (alpha 1); a fully transparent one reads 0 on black and 1 on white (alpha
        /// 0).
        /// </summary>
        private static float getAlpha(float pColorWhenZero, float pColorWhenOne)
        {
            return 1 + pColorWhenZero - pColorWhenOne;
        }


        /// <summary>
        /// Rebuilds the big-category buttons for this scene. It keeps the categories whose
        /// targetSceneId matches, destroys the buttons already in the grid, adds one prefab per
        /// category and sizes the scroll content. Selecting the first category at the end is what
        /// triggers CreateCategoryItems. With no categories at all it returns before touching the
        /// grid.
        /// </summary>
        void InitDressupCategoriesUI()
        {
            List<TallenorUICategoryData> pLists = gameData.SceneUIBigCategoryGroup;
            if (pLists.Count == 0)
            {
                return;
            }
            List<TallenorUICategoryData> pTargetLists = new List<TallenorUICategoryData>();
            foreach (TallenorUICategoryData pData in pLists)
            {
                if (pData.targetSceneId == mSceneId)
                {
                    pTargetLists.Add(pData) ;
                }
                else
                {
                }
            }
            //exist pCategory Prefab destroy it
            GridLayoutGroup pGrid = GameObject.Find("Gride - BigCategory").GetComponent<GridLayoutGroup>();
            Button[] pCategoryButtons= pGrid.transform.GetComponentsInChildren<Button>();
            if (pCategoryButtons.Length != 0)
            {
                for (int i=0;i<pCategoryButtons.Length;i++)
                {
                    // A button nested inside a wrapper is removed by destroying the wrapper, which
                    // is the grid's direct child.
                    if (pCategoryButtons[i].transform.parent != pGrid.transform)
                    {
                        Destroy(pCategoryButtons[i].transform.parent.gameObject);
                    }
                    else
                    {
                        Destroy(pCategoryButtons[i].gameObject);
                    }
                }
            }
            foreach (TallenorUICategoryData pData in pTargetLists)
            {
                GameObject pCategory = Resources.Load(pData.categoryPrefabName, typeof(GameObject)) as GameObject;

                GameObject pChild = Instantiate(pCategory);
                pChild.transform.SetParent(pGrid.transform);
                pChild.transform.localScale = Vector3.one;
                pChild.name = pData.categoryName;
                initCategoryButtonSignal.Dispatch(pData);
            }
            RectTransform pContent = pGrid.GetComponent<RectTransform>();
            // Height counts each category as a row: rows × cell height + gaps + 20. Example: 5
            // categories, cell height 150, spacing 10 give 750 + 40 + 20 = 810, which is above
            // 700, so the height is 810 and y is -1215; smaller totals use the 700 minimum.
            float pContainH = pTargetLists.Count * pGrid.cellSize.y + (pTargetLists.Count - 1) * pGrid.spacing.y + 20;
            Debug.LogWarning("----------" + pContainH);
            if (pContainH > 700)
            {
                pContent.SetHeight(pContainH);
                Vector3 pPos = Vector3.down * pContent.GetHeight() * 1.5f;
                pContent.localPosition = pPos;
            }
            else
            {
                ScrollRect pRect = pGrid.GetComponentInParent<ScrollRect>();
                pContent.SetHeight(700);
            }
            if (pTargetLists.Count > 0)
            {
                categoryButtonSelectSignal.Dispatch(pTargetLists[0]);
            }
        }

        /// <summary>
        /// Categories without an item prefab name neither rebuild the item grid nor move the
        /// camera.
        /// </summary>
        void ProcessCategorySelectEvent(TallenorUICategoryData pCategoryData)
        {
            if (string.IsNullOrEmpty(pCategoryData.itemPrefabName))
            {
                return;
            }
            StartCoroutine(CreateCategoryItems(pCategoryData));
        }

        /// <summary>
        /// Replaces the item grid with a category's items. The old items slide down in a temporary
        /// holder that is destroyed after 0.2 seconds, while the grid is detached from the scroll
        /// rect, parked at y -10000, filled, resized and reattached. No yield comes before the end,
        /// so the whole body runs within the StartCoroutine call.
        /// </summary>
        IEnumerator CreateCategoryItems(TallenorUICategoryData pCategoryData)
        {
            mCurCateforyData = pCategoryData;
            OnDressupItemsCreateEvent(pCategoryData);
            GridLayoutGroup pGrid = GameObject.Find("Gride_CategoryItems").GetComponent<GridLayoutGroup>();

            ScrollRect pScrollRect = pGrid.GetComponentInParent<ScrollRect>();
            // Detaching the content keeps the scroll rect from reacting while the grid is emptied
            // and resized.
            pScrollRect.content = null;
            RectTransform pContentOld = pGrid.GetComponent<RectTransform>();
            List<Transform> pOldChilds = pGrid.transform.GetChildren().ToList();
            if (pOldChilds.Count != 0)
            {
                // The holder takes the old content's parent, layer and position, so the old items
                // stay in place until the tween moves them down by 1.5 times the content height.
                GameObject pClone = new GameObject("OldItems_" + pOldChilds.Count);
                pClone.transform.SetParent(pContentOld.parent);
                pClone.layer = pContentOld.gameObject.layer;
                pClone.transform.localPosition = pContentOld.localPosition;
                for (int i=0; i < pOldChilds.Count;i++)
                {
                    pOldChilds[i].transform.SetParent(pClone.transform);
                }
                float pMoveY = -pContentOld.GetHeight() * 1.5f;
                LeanTween.moveLocalY(pClone, pMoveY, 0.2f);
                Destroy(pClone, 0.2f);
            }

            pContentOld.SetHeight(0);


            Vector3 pNewPos = pGrid.transform.localPosition;
            pNewPos.y = -10000;
            pGrid.transform.localPosition = pNewPos;
            int pCounterAmount = 0;
            foreach (AssetCategoryType pAssetCategoryType in pCategoryData.assetCategoryTypes)
            {
                List<TallenorAssetsHolder> pAssetsHoldersList = new List<TallenorAssetsHolder>();

				// MakeUp categories list every holder of the asset type; other scenes list only
				// holders whose scene string equals targetSceneId.ToString(). Both are sorted by
				// index, and nothing is added until the asset manager's global config is
				// initialised.
				switch(pCategoryData.targetSceneId)
				{

					case GameSceneID.MakeUp:
					if(tallenorAssetsManager.GlobalConfigInit)
					{
						TallenorDressCategoryConfigHolder pHolder = tallenorAssetsManager.GetTargetCategoryHolder(pAssetCategoryType);
						if (pHolder != null)
						{
							pAssetsHoldersList = pHolder.assetsHolderList.OrderBy(item => item.index).ToList();
						}
					}
					break;
					default:
					if(tallenorAssetsManager.GlobalConfigInit)
					{
						TallenorDressCategoryConfigHolder pHolder = tallenorAssetsManager.GetTargetCategoryHolder(pAssetCategoryType);
						if (pHolder != null)
						{
							pAssetsHoldersList = pHolder.assetsHolderList.Where(item => item.scene == pCategoryData.targetSceneId.ToString()).OrderBy(item => item.index).ToList();
						}
					}
					break;
				}

                GameObject pPrefab = Resources.Load(pCategoryData.itemPrefabName, typeof(GameObject)) as GameObject;


                foreach (TallenorAssetsHolder pAssetHolder in pAssetsHoldersList)
                {
                    pCounterAmount++;
                    GameObject pChild = Instantiate(pPrefab);
                    pChild.transform.SetParent(pGrid.transform);
                    pChild.transform.localScale = Vector3.one;
                    pChild.name = pAssetHolder.id;
                    TallenorAssetData pTallenorItemData = new TallenorAssetData();
                    pTallenorItemData.InitAssetData(pAssetHolder);

                    initCategoryItemsSignal.Dispatch(pTallenorItemData);
                }
            }
            pGrid.cellSize = Vector2.zero;

            //reset pGrid
            gameData.processNewCategoryItem = false;
            if (pScrollRect != null && pGrid != null && pContentOld != null)
            {
                pGrid.cellSize = pCategoryData.itemGrideCellVec;
                pGrid.spacing = pCategoryData.itemGrideSpace;

                Vector3 pPos1 = pGrid.transform.localPosition;
                pPos1.x = pCategoryData.itemGrideX;
                pGrid.transform.localPosition = pPos1;

                // Rows round up: 7 items with a constraint count of 3 give 3 rows, and with cell
                // height 200 and spacing 20 that is 600 + 40 + 20 = 660, so the 700 minimum
                // applies. With no items the formula gives 20 minus one spacing, so 700 is used
                // too.
                int pRow = Mathf.CeilToInt((float)pCounterAmount / pGrid.constraintCount);
                float pContainH = pRow * (pGrid.cellSize.y) + (pRow - 1) * (pGrid.spacing.y) + 20;       
                if (pContainH > 700)
                {
                    pContentOld.SetHeight(pContainH);
                    Vector3 pPos = pContentOld.localPosition;
                    pPos.y = -pContentOld.GetHeight() * 1.5f;
                    pContentOld.localPosition = pPos;

                }
                else
                {
                    pContentOld.SetHeight(700);
                }

                // When old items existed, the new content also starts 1.5 heights below, the same
                // offset used in the tall case.
                if (pOldChilds.Count != 0)
                {
                    Vector3 pPos = pContentOld.localPosition;
                    pPos.y = -pContentOld.GetHeight() * 1.5f;
                    pContentOld.localPosition = pPos;

                }

                
                pScrollRect.content = pContentOld;
            }
            yield break;
        }


		/// <summary>
		/// Intersects the camera ray through a screen point with the plane z = pZ; the distance
		/// along the ray is (pZ - origin.z) / direction.z.
		/// </summary>
		Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pZ)
        {
            Ray ray = pCamera.ScreenPointToRay(pScreenPos);
            float sz = (pZ - ray.origin.z) / ray.direction.z;
            Vector3 ret = ray.GetPoint(sz);
            return ret;
        }

        /// <summary>
        /// After the first camera reset, a camera closer than z 27 hides the bubble and runs the
        /// inactivity countdown: 10 seconds without a tap pull the camera back to the far position
        /// and restart the count, and a tap restarts it at once. While zoomed out, the bubble is
        /// re-shown each frame.
        /// </summary>
        void LateUpdate()
        {
            if (haveFinishScene)
            {
                if (isCameraZoom())
                {
                    gameData.HideBubbleSignal.Dispatch();

                    if (!havetapSomething)
                    {

                        if (curshowTime > 0)
                        {
                            curshowTime -= Time.smoothDeltaTime;
                            if (curshowTime <= 0)
                            {
                                ResetCameraPos(GameSceneID.Dress);
                                curshowTime = showInterval;
                            }
                        }
                    }
                    else
                    {
                        curshowTime = showInterval;
                        havetapSomething = false;
                    }
                }
                else
                {
                    gameData.ReshowBubbleSignal.Dispatch();
                }
            }
        }

        /// <summary>
        /// Only marks a tap for LateUpdate.
        /// </summary>
        void ProcessTapGesture(TapGesture pTapGesture) { havetapSomething = true; }

        /// <summary>
        /// Drags are ignored during the reset tween. A drag acts only if it starts on
        /// "MainCharacter" and not on UI, and its first movement chooses rotating (mostly
        /// horizontal) or vertical moving (otherwise) for the rest of the drag.
        /// </summary>
        void ProcessDragGesture(DragGesture pDragGesture)
        {
            if (isResetCam)
            {
                return;
            }
            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    //初始状态下设置drag状态
                    useFingerGesture = true;
                    isUGUITouched = mainController.IsUGUITouched;
                    Ray pStartRay = Camera.main.ScreenPointToRay(pDragGesture.Position);
                    RaycastHit pStartHitInfo;
                    if (Physics.Raycast(pStartRay, out pStartHitInfo))
                    {
                        Debug.Log(pStartHitInfo.transform.name);
                        if (pStartHitInfo.transform.name == "MainCharacter")
                        {
                            isOperateCharacter = true;
                            if (gameData.dressCanDrag)
                            {
                                // Ties between x and y go to moving, not rotating.
                                mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
                                if (!mIsDragRotating)
                                {
                                    mHitPointPos = GetWorldPos(mMainCamera, pDragGesture.Position, mCharacterTrans.position.z);
                                    mHitPointPos.x = mCharacterTrans.position.x;
                                    mHitPointOffset = mHitPointPos - mCharacterTrans.position;

                                    // The height limits grow with zoom. At the far position the
                                    // offset is 0, so the character cannot move vertically; at z
                                    // 13.65 the offset is 14.36, a ratio of 1, giving the range
                                    // -0.8 to 7.0.
                                    float pOffsetZ = mCameraFarPos.z - mMainCamera.transform.localPosition.z;
                                    mYLimitUp = Mathf.Abs(pOffsetZ) / Mathf.Abs(mCameraPosOffSet) * 0.8f;
                                    mYLimitDown = Mathf.Abs(pOffsetZ) / Mathf.Abs(mCameraPosOffSet) * 7.0f;
                                }
                            }
                        }
                    }

                    break;
                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        if (gameData.dressCanDrag && isOperateCharacter)
                        {
                            if (mIsDragRotating)
                            {
                                // Half a degree per unit of horizontal movement: a delta of 40
                                // turns the character -20 degrees about Y.
                                mCharacterTrans.Rotate(0, -(pDragGesture.DeltaMove.x * 0.5f), 0);
                            }
                            else
                            {
                                // Subtracting the grab offset keeps the grabbed point under the
                                // finger; x is held, y is clamped to the drag limits, and z is
                                // forced to 0.
                                Vector3 pDest = GetWorldPos(mMainCamera, pDragGesture.Position, mHitPointPos.z) - mHitPointOffset;
                                pDest.x = mSceneRootTrans.position.x;
                                pDest.y = Mathf.Clamp(pDest.y, -mYLimitUp, mYLimitDown);
                                pDest.z = 0;
                                mSceneRootTrans.position = pDest;
                            }
                        }
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    isUGUITouched = false;
                    isOperateCharacter = false;
                    useFingerGesture = false;
                    break;
            }
        }

        /// <summary>
        /// Pinch moves the camera along the far-near line, scaled by frame time and clamped between
        /// the two points; a positive Delta moves it toward the near point. A negative Delta also
        /// eases the scene root back toward the origin by a fraction of -Delta × deltaTime × 1.7
        /// each update.
        /// </summary>
        void ProcessPinchGesture(PinchGesture pPinchGesture)
        {
            if (isResetCam)
            {
                return;
            }
            switch (pPinchGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    isUGUITouched = mainController.IsUGUITouched;
                    useFingerGesture = true;
                    break;
                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        Vector3 pPos = mMainCamera.transform.localPosition;
                        pPos -= (mCameraMoveDir.normalized * pPinchGesture.Delta * Time.deltaTime * 0.8f);
                        pPos.x = Mathf.Clamp(pPos.x, -0.81f, 0.96f);
                        pPos.z = Mathf.Clamp(pPos.z, 13.65f, 28.01f);
                        mMainCamera.transform.localPosition = pPos;
                        if (pPinchGesture.Delta < 0)
                        {
                            mSceneRootTrans.localPosition = Vector3.Lerp(mSceneRootTrans.localPosition, Vector3.zero, -pPinchGesture.Delta * Time.deltaTime * 1.7f);
                        }
                    }

                    break;
                case ContinuousGesturePhase.Ended:
                    isUGUITouched = false;
                    useFingerGesture = false;
                    break;
            }
        }

        /// <summary>
        /// The far position's z is 28.01, so the camera counts as zoomed once it is more than 1.01
        /// closer in z.
        /// </summary>
        private bool isCameraZoom()
        {
            return mMainCamera.transform.localPosition.z < 27;
        }

		/// <summary>
		/// Entry point for dressAniPlaySignal.
		/// </summary>
		public void PlayAni(string currentCategory)
		{
            PlayDressAni(currentCategory);
		}

        //动作为随机坐标时人物会悬空，随机动作为离散值时，reLerp可以衔接两个动作
		private void PlayDressAni(string currentCategory)
		{

			// Dress changes animate only when layer 0 is in "Idle"; categories not listed leave
			// the animator untouched, and each listed case zeroes the wave timer.
			if (!characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				return;
			}
			switch (currentCategory) {
			case "Dressup_Leotards":
			case "Dressup_Top":
			case "Dressup_Earrings":
				currentTime = 0;
				PlayUpperDressAni ();
				break;
			case "Dressup_Bottom":
			case "Dressup_Shoes":
			case "Dressup_Tights":
				currentTime = 0;
				PlayLowerDressAni ();
				break;
			case "Dressup_Hairdeco":
				currentTime = 0;
				PlayHairAni ();
				break;
			}
		}


        //random wave with three action
		private void RandomWave()
		{
			// Random.Range with ints excludes 3, so each of the three waves has a one-in-three
			// chance and the blend value equals the drawn number.
			int random = Random.Range (0, 3);
			switch (random) {
			case 0:
				blendValue = 0.0f;
				break;
			case 1:
				blendValue = 1.0f;
				break;
			case 2:
				blendValue = 2.0f;
				break;
			}
			characterAni.SetFloat ("RandomWave", blendValue);
			characterAni.SetTrigger ("IsWave");
			currentTime = 0;
		}

		private void PlayUpperDressAni()
		{
			// Four draws with 0 and 1 both meaning blend 0 make that motion twice as likely (50%)
			// as 3 or 4 (25% each).
			int random = Random.Range (0, 4);

			switch (random) {
			case 0:
			case 1:
				blendValue = 0.0f;
				break;
			case 2:
				blendValue = 3.0f;
				break;
			case 3:
				blendValue = 4.0f;
				break;
			}
			characterAni.SetFloat ("Blend", blendValue);
			// From Idle or Wave the trigger enters the dress blend; if already in "Blend Tree",
			// the state is restarted from the beginning instead.
			if (characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Idle") || characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Wave")) {
				characterAni.SetTrigger ("IsDress");
			}
			if (characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Blend Tree")) {
				characterAni.Play ("Blend Tree", -1, 0.0f);	
			}

		}

        //upper body & lower body animation can't use same value, otherwise blend tree is missing
		private void PlayLowerDressAni()
		{
			// Same draw as the upper-body one, with blend 2 taking the 50% share.
			int random = Random.Range (0, 4);
			switch (random) {
			case 0:
			case 1:
				blendValue = 2.0f;
				break;
			case 2:
				blendValue = 3.0f;
				break;
			case 3:
				blendValue = 4.0f;
				break;
			}
			characterAni.SetFloat ("Blend", blendValue);
			if (characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Idle") || characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Wave")) {
			
				characterAni.SetTrigger ("IsDress");
			}
			if (characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Blend Tree")) {
				characterAni.Play ("Blend Tree", -1, 0.0f);		
			}

		}

		/// <summary>
		/// Hair items take blend 1 for the 50% share and 3 or 4 otherwise, with the same trigger
		/// and restart rules as the other dress animations.
		/// </summary>
		private void PlayHairAni()
		{
			int random = Random.Range (0, 4);
			switch (random) {
			case 0:
			case 1:
				blendValue = 1.0f;
				break;
			case 2:
				blendValue = 3.0f;
				break;
			case 3:
				blendValue = 4.0f;
				break;
			}
			characterAni.SetFloat ("Blend", blendValue);
			if (characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Idle") || characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Wave")) {
			
				characterAni.SetTrigger ("IsDress");
			}
			if (characterAni.GetCurrentAnimatorStateInfo (0).IsName ("Blend Tree")) {
				characterAni.Play ("Blend Tree", -1, 0.0f);		
			}
		}


        /// <summary>
        /// Runs once per giftGoldMoveFinishSignal dispatch.
        /// </summary>
        private void DressupTimeAdd()
        {
            recordStateModel.dressSceneTimes++;
        }

        /// <summary>
        /// Takes the saved avatar picture. It puts the character back to Idle at zero rotation and
        /// mounts avatarCamera on the character at a fixed offset turned 180 degrees, waiting a
        /// frame after each change so the pose and camera are in place before the 80 × 80 capture.
        /// Pixels where the AvatarMask texture is transparent become transparent, the result is
        /// saved along with the character name and cloth record, and the camera is switched off
        /// again.
        /// </summary>
        IEnumerator TakeCharacterAvatarImage()
        {
            mCharacterTrans.localEulerAngles = Vector3.zero;
            characterAni.Play("Idle", 0, 0);
            characterAni.SetBool("IsWave", false);
            characterAni.SetBool("IsDress", false);

            yield return new WaitForEndOfFrame();
            avatarCamera.gameObject.SetActive(true);
            avatarCamera.transform.SetParent(mCharacterTrans);

            avatarCamera.transform.localPosition = new Vector3(0, 1.06f, 0.56f);
            avatarCamera.transform.localEulerAngles = new Vector3(0, -180, 0);
            yield return new WaitForEndOfFrame();


            Texture2D pTex = pluginManager.TakeCameraScreenCapture(avatarCamera, 80, 80);

            Color[] pColors = pTex.GetPixels();
            Texture2D pMaskTex = Resources.Load("brush/AvatarMask",typeof(Texture)) as Texture2D;
            Color[] pMaskColors = pMaskTex.GetPixels();
            Texture2D pNewTex = new Texture2D(80, 80, TextureFormat.ARGB32, false);
            // pMaskColors is read with the capture's indices, so the mask must hold at least 80 ×
            // 80 pixels.
            for (int i = 0; i < pColors.Length; i++)
            {
                if (pMaskColors[i].a == 0)
                {
                    pColors[i].a = 0;
                }
            }
            pNewTex.SetPixels(pColors);
            pNewTex.Apply();
            pluginManager.SaveTextureToPersistentDataPath(pNewTex, pluginManager.characterAvatarImagePath);

            recordStateModel.SetData(gameData.characterNameKey, gameData.curCharacterName);

            dressController.SaveMainCharacterClothRecord();

            yield return new WaitForEndOfFrame();
            avatarCamera.gameObject.SetActive(false);//暂时为3月6号版本加的
        }

        /// <summary>
        /// Only the first load-level request in this scene starts the avatar capture; later ones
        /// are ignored.
        /// </summary>
        void ProcessLoadLevelEvent(GameSceneID pSceneID)
        {
            if (isEndHomeScene)
            {
                return;
            }
            isEndHomeScene = true;
            StartCoroutine(TakeCharacterAvatarImage());

           
        }

        /// <summary>
        /// Points the next button and the bubble at the following scene. Before the guide is over,
        /// the next button leads to MainScene and the bubble is hidden by scaling its parent to
        /// zero. Example: currentStar 2 and maxStar 3 at the first call give curStarNum 3, so the
        /// bubble leads to Show with sceneIcons[0]; below the max it leads to Dance with
        /// sceneIcons[1], so sceneIcons needs two entries.
        /// </summary>
        void onShowBubbleEvent()
        {
            if (!bubbleShowed)
            {
                bubbleShowed = true;
                curStarNum = recordStateModel.currentStar + 1;
            }
            if (gameData.isGuideOver(recordStateModel.curGuideIndex))
            {
                if(recordStateModel.currentStar >= recordStateModel.maxStar)
                {
                    nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.MainScene;
                }else{
                    nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Dance;
                }
            }
            else
            {
                nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.MainScene;
                bubbleButton.transform.parent.localScale = Vector3.zero;
            }
            if(curStarNum >= recordStateModel.maxStar)
            {
                bubbleButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Show;
                bubbleIcon.sprite = sceneIcons[0];
            }else{
                bubbleButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Dance;
                bubbleIcon.sprite = sceneIcons[1];
            }
            bubbleIcon.SetNativeSize();
        }
    }

}
