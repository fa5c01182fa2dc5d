/*
 * Runs the spa scene. On register it hides the dressing character, fixes the main camera pose,
 * builds the spa UI categories, resets the spa score, subscribes to drag, category-finished,
 * category-select and bubble signals, and starts two coroutines: one builds a fresh spa character
 * and the other records scene entry once the scene transition ends. Drag gestures either spin the
 * character or move a hit tool model through moveModelSignal. Update plays idle animations by
 * comparing the animator's current state with the hash recorded after setup. OnUnRegister reverses
 * the registration: it restores multi-touch, removes listeners, removes the spa character and
 * restores the dressing character's visibility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using strange.extensions.pool.api;
using strange.extensions.signal.impl;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Holds an effect name paired with a time value.
    /// </summary>
    public class AutoEffectData
    {
        public string effectname;
        public float time;

        public AutoEffectData(string name, float time)
        {
            effectname = name;
            this.time = time;
        }
    }

    /// <summary>
    /// Carries a finished category and an item id; CategoryOverEvent is its listener while this
    /// view is registered.
    /// </summary>
    public class SpaCategoryOverSignal : Signal<AssetCategoryType, string>
    {

    }
    public class GameSpaSceneManager : GameView
    {
        private Camera mMainCamera;
        private Transform mCharacterTrans;
        public RuntimeAnimatorController targetAnimController;
        private Animator characterAnimator;
        /// <summary>
        /// Full-path hash of the animator state captured in CreateCharacter after spa setup. Update
        /// treats that state as idle.
        /// </summary>
        private int recordAnimIndex = 0;
        /// <summary>
        /// Set when the animator leaves the idle state. The first idle deadline after returning
        /// only clears it, so no random animation is rolled straight after another one.
        /// </summary>
        private bool animChanged = false;
        /// <summary>
        /// Time.time deadline for the next idle roll, pushed 1 to 3 seconds ahead each time it
        /// passes.
        /// </summary>
        private float animDuration;
        private string categoryStr;
        /// <summary>
        /// Star count and score sent through mGenerateStarSignal the first time a category is
        /// finished.
        /// </summary>
        private int spaStarCount = 5;
        private int spaStarScore = 13;

        /// <summary>
        /// The dressing character's activeSelf, saved before it is hidden on register and restored
        /// on unregister.
        /// </summary>
        private bool characterActiveStatus;
        private bool initMakeupTargetCharacter;
        private AssetCategoryType targetCategoryType;

        public GameObject categoryOverEffectPrefab;
        public GameObject targetCategoryGridObj;
        public GameObject nozzle;
        public GameObject nextButton;
        public GameObject bubbleButton;
        public Image bubbleIcon;
        public Sprite[] sceneIcons;
        /// <summary>
        /// Passed to every plugin manager call. waitSceneUnlock also compares it with the current
        /// scene id.
        /// </summary>
        private GameSceneID mCurSceneId = GameSceneID.Spa;            
      
        [Inject]
        public GamePlayerDressController dressController { get; set; }
        [Inject]
        public GameMainController mainController { get; set; }
        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }
        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }
        [Inject]
        public CreateUICategorySignal createUICategorySignal { get; set; }
        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }
        [Inject]
        public CreateUICategoryItemsSignal createUICategoryItemsSignal { get; set; }
        [Inject]
        public GameSpaSetupSignal spaSetupSignal { get; set; }
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public GameMakeupController makeupController { get; set; }
        [Inject]
        public MoveModelByPosSignal moveModelSignal { get; set; }
        [Inject]
        public SpaCategoryOverSignal spaCategoryOverSignal {get; set;}    
        [Inject]
        public TallenorMakeupPaintKit makeupPaintKit{ get; set; }
        [Inject]
        public RequestPlayAnimSignal requestAnimSignal { get; set; }
        [Inject]
        public GameDesignSkinColorByTextureSignal designSkinSingal { get; set; }
        [Inject]
        public GenerateStarSingal mGenerateStarSignal { get; set; }
        [Inject]
        public UICategoryButtonSelectSignal buttonSelectSignal { get; set; }
        [Inject]
        public TallenorUICategoryData selfCategoryData { get; set; }     
        [Inject]
        public ShowOrHideToolTipSignal showToolTipSignal { get; set; }     		
		[Inject]
	    public SoundManager soundManager {get;set;}
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        [Inject]
        public StoreData storeData { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        /// <summary>
        /// StartCoroutine runs CreateCharacter up to its first yield at once, so this is assigned
        /// before OnRegister returns. Update, the drag handler and OnUnRegister all dereference it.
        /// </summary>
        private GameCharacterController characterController{ get; set; }

        /// <summary>
        /// Multi-touch setting saved on register and restored on unregister.
        /// </summary>
        bool multiTouchEnable;
        protected override void OnRegister()
        {
            base.OnRegister();
			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
            // Paired with the Dispatch(false) at the end of CreateCharacter, which runs once the
            // character is dressed and set up.
            delayLoadLevelSignal.Dispatch(true);
            spaCategoryOverSignal.AddListener(CategoryOverEvent);
            createUICategoryItemsSignal.AddListener(OnUICategoryItemsCreateEvent);
            if(dressController.mCharacterTrans != null)
            {
                characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
                dressController.mCharacterTrans.gameObject.SetActive(false);
            }
            mMainCamera = Camera.main;
            // Fixed spa camera pose. CreateCharacter turns the character toward this camera
            // transform, so the pose must be set before that coroutine starts.
            mMainCamera.transform.localPosition = new Vector3(0.026f, 1.1f, -0.67f);
            mMainCamera.transform.localEulerAngles = new Vector3(5, 0, 0);
            mMainCamera.transform.localScale = Vector3.one;
            createUICategorySignal.Dispatch(GameSceneID.Spa);
            gameData.InitSpaToolsData();
            gameData.SPAScore = 0;
            dragGestureSignal.AddListener(ProcessDragGesture);
            StartCoroutine(CreateCharacter());
            StartCoroutine(StartFlurryEvent());
            buttonSelectSignal.AddListener(GetCurrentCategory);
            nextButton.SetActive(false);
            gameData.OpenBubbleAni.AddListener(onShowBubbleEvent);

            multiTouchEnable = Input.multiTouchEnabled;
            // Disabled so drags come from a single finger while the scene is active.
            Input.multiTouchEnabled = false;
        }

        private void GetCurrentCategory(TallenorUICategoryData getCategory)
        {
            // Only the first category type of the selected button is kept. ProcessDragGesture
            // sends it with the hide-tooltip dispatch when a character drag starts.
            targetCategoryType = getCategory.assetCategoryTypes[0];
        }

        /// <summary>
        /// Polls once per frame until the store reports the scene unlocked. If the player is still
        /// in this scene, it then switches the duration tracking. It is started by name so that
        /// OnUnRegister can stop it with StopCoroutine by the same name.
        /// </summary>
        IEnumerator waitSceneUnlock()
        {
            while (storeData.IsCurSceneLock)
            {
                yield return new WaitForEndOfFrame();
            }
            if (GameData.Instance.CurSceneID != mCurSceneId)
            {
                yield break;
            }
            pluginManager.ChangeCurSceneDurationFlurry();
        }

        protected override void OnUnRegister()
        {
            Input.multiTouchEnabled = multiTouchEnable;
            characterAnimator = null;
            targetAnimController = null;
            dragHitObj = null;
            categoryOverEffectPrefab = null;
            gameData.OpenBubbleAni.RemoveListener(onShowBubbleEvent);
            createUICategoryItemsSignal.RemoveListener(OnUICategoryItemsCreateEvent);
            spaCategoryOverSignal.RemoveListener(CategoryOverEvent);
            dragGestureSignal.RemoveListener(ProcessDragGesture);
            gameData.lastSceneUICategoryData = null;
            makeupController.Clean(); 
            // Points the dress controller back at its main character controller before the spa
            // character is removed.
            dressController.mCurCharacterController = dressController.mCharacterController;
            dressController.RemoveCharacterController(characterController.selfCharacterName);
            if(dressController.mCharacterTrans != null)
            {
                dressController.mCharacterTrans.gameObject.SetActive(characterActiveStatus);
            }
            // The locked flag sent when ending duration tracking matches the one used when it
            // started. The unlock watcher is stopped only in the locked case, since it is only
            // started then.
            if (StoreData.Instance.IsCurSceneLock)
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
            {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            }
            gameData.SetSceneValue(GameSceneID.Spa, 0.0f);
            buttonSelectSignal.RemoveListener(GetCurrentCategory);
            base.OnUnRegister();
        }

        void Update()
        {
            // Nothing runs until CreateCharacter has assigned the animator.
            if(characterAnimator == null) { return; }
            if (gameData.isTipShow)
            {
                return;
            }
            // Idle handling. Suppose the animator is in the recorded state and the deadline has
            // passed. A new deadline 1 to 3 s ahead is set. If the character has just returned
            // from another state, the flag is cleared. Otherwise, when no spa drop item is in use,
            // there is a 40% chance of requesting animation 2.
            if (characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == recordAnimIndex)
            {
                if(animDuration < Time.time)
                {
                    animDuration = Time.time + UnityEngine.Random.Range(1.0f, 3.0f);
                    if (animChanged)
                    {
                        animChanged = false;
                    }
                    else
                    {
                        if (gameData.spaDropItemInUse == false && UnityEngine.Random.value < 0.4f)
                        {
                            requestAnimSignal.Dispatch(characterController.selfCharacterName, 2);
                        }
                    }
                }
            }
            else
            {
                // On leaving the idle state, animation -1 is requested once. animChanged then
                // blocks repeats until the character is back in idle.
                if(!animChanged)
                {
                    animChanged = true;
                    requestAnimSignal.Dispatch(characterController.selfCharacterName, -1);
                }
            }

            //Editor test code
            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                // Key shortcuts are handled only when the mouse was not pressed this frame.
                if(Input.GetMouseButtonDown(0))
                {
                    return;
                }
                if (Input.GetKeyDown(KeyCode.E))
                {
                    // E logs every tag of each design item for the character and requests
                    // animation 5.
                    string[] designArrays = gameData.GameDesignDressInfos(GameCharacterTypes.Ada);
                    foreach(string itemDesignId in designArrays)
                    {
                        IList<string> tags = itemConfigModel.GetAssetDataTags(itemDesignId);
                        foreach(string tag in tags)
                        {
                            Debug.LogWarning(itemDesignId + " --- " + tag);
                        }
                    }
                    requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, 5);
                }



                // W and R set the main makeup kit for painting with a loaded texture used as
                // brush, mask and pattern, at brush size 32. W sets pimple swab on canvas layer
                // 101. R sets lip gloss on layer 105.
                if (Input.GetKeyDown(KeyCode.W))
                {
                    makeupPaintKit = makeupController.mMainMakeupKit; 
                    Texture2D ImageTexture = Resources.Load("Spa/pimple_002", typeof(Texture)) as Texture2D;
                    Texture2D brush = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
                    makeupPaintKit.IsEraseMode = false;
                    makeupPaintKit.CurrentStepType = MakeupStepType.PimpleSwab;
                    makeupPaintKit.SetCurrentCanvasLayer(101);
                    makeupPaintKit.CurrentBrush = new TallenorMakeupBrush(ImageTexture); 
                    makeupPaintKit.CurrentPaintMask = new TallenorMakeupMask(ImageTexture);
                    makeupPaintKit.CurrentPattern = new TallenorMakeupPattern(ImageTexture, TallenorMakeupPattern.FillMode.BrushArea);
                    makeupPaintKit.CurrentBrush.Size = 32f;
                }

                if (Input.GetKeyDown(KeyCode.R))
                {
                    makeupPaintKit = makeupController.mMainMakeupKit; 
                    Texture2D ImageTexture = Resources.Load("Spa/pimple_003", typeof(Texture)) as Texture2D;
                    Texture2D brush = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
                    makeupPaintKit.IsEraseMode = false;
                    makeupPaintKit.CurrentStepType = MakeupStepType.LipGloss;
                    makeupPaintKit.SetCurrentCanvasLayer(105);
                    makeupPaintKit.CurrentBrush = new TallenorMakeupBrush(ImageTexture); 
                    makeupPaintKit.CurrentPaintMask = new TallenorMakeupMask(ImageTexture);
                    makeupPaintKit.CurrentPattern = new TallenorMakeupPattern(ImageTexture, TallenorMakeupPattern.FillMode.BrushArea);
                    makeupPaintKit.CurrentBrush.Size = 32f;
                }
            }
        }

        /// <summary>
        /// State for one drag gesture, set at Started and reset at Ended.
        /// </summary>
        private bool isUGUITouched;
        private GameObject dragHitObj;
        private bool isDragCharacter;

        /// <summary>
        /// Routes a drag either to character rotation or to moving the tool model under the finger.
        /// Started skips everything while a UI element is touched. A missed raycast counts as a
        /// character drag, so dragging empty space spins the character.
        /// </summary>
        private void ProcessDragGesture(DragGesture pDragGesture)
        {
            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    isUGUITouched = mainController.IsUGUITouched;
                    if (!isUGUITouched)
                    {
                        dragHitObj = RayCastHitObj((Vector3)pDragGesture.Position);
                        Debug.Log(dragHitObj + " " + mCharacterTrans.gameObject);
                        isDragCharacter = dragHitObj == null || dragHitObj == mCharacterTrans.gameObject;
                        if (isDragCharacter != true)
                        {
                            // Tilts the nozzle while a tool model is dragged. Ended levels it
                            // again.
                            nozzle.transform.localEulerAngles = new Vector3(0, -7, 0);
                        }
                        else
                        {
                            showToolTipSignal.Dispatch(targetCategoryType, false);
                        }
                    }
                    break;

                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        if (isDragCharacter)
                        {
                            if (characterController.IsFacingCamera == false)
                            {
                                if (gameData.spaDropItemInUse == false)
                                {
                                    // Rotation is half a degree per pixel of horizontal movement,
                                    // e.g. DeltaMove.x = 20 turns the character -10° about Y. It
                                    // is skipped while the character faces the camera or a drop
                                    // item is in use.
                                    mCharacterTrans.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
                                }
                            }
                        }
                        else
                        {
                            moveModelSignal.Dispatch(dragHitObj, (Vector3)pDragGesture.Position);
                        }
                    }
                    break;

                case ContinuousGesturePhase.Ended:
                    if (!isDragCharacter)
                    {
                        // Sends Vector3.back in place of a screen position for the released model.
                        moveModelSignal.Dispatch(dragHitObj, Vector3.back);
                        nozzle.transform.localEulerAngles = Vector3.zero;
                    }
                    isUGUITouched = false;
                    dragHitObj = null;
                    isDragCharacter = false;
                    break;
            }
        }

        /// <summary>
        /// Returns the object of the nearest collider under the screen point, or null when the ray
        /// hits nothing.
        /// </summary>
        private GameObject RayCastHitObj(Vector3 pScreenPos)
        {
            Ray pRay = mMainCamera.ScreenPointToRay(pScreenPos);
            RaycastHit pHit;
            if (Physics.Raycast(pRay, out pHit))
            {
                return pHit.transform.gameObject;
            }
            return null;
        }

        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                // Losing focus is recorded the same way as quitting, with the scene's lock state.
                pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
            }
        }

        private void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock,mCurSceneId);
        }

        /// <summary>
        /// Waits until the scene transition finishes, then records scene entry and starts duration
        /// tracking. If the scene is locked, it also starts the unlock watcher.
        /// </summary>
        IEnumerator StartFlurryEvent()
        {
            while (!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            pluginManager.SceneEntryRecord(mCurSceneId, StoreData.Instance.IsCurSceneLock);
            pluginManager.StartSceneEntryFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
            if (StoreData.Instance.IsCurSceneLock)
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
                StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
            }
        }
        /// <summary>
        /// Builds the spa character and makes it the dress controller's current character. It adds
        /// a morph controller if none exists and dresses a fixed spa outfit. The eye colour and
        /// eyebrow come from the role's dress record, with defaults otherwise. It then swaps in the
        /// spa animator controller and waits for every clothing item before running spa setup.
        /// </summary>
        private IEnumerator CreateCharacter()
        {
            characterController = dressController.CreateNewCharaterTrans("Stooge_0", DressPersonType.tallenor, 0);
            dressController.mCurCharacterController = characterController;
            mCharacterTrans = characterController.transform;
            GameMorphController pMorphController = characterController.GetComponent<GameMorphController>();
            if (pMorphController == null)
            {
                pMorphController = characterController.gameObject.AddComponent<GameMorphController>();
            }

            characterController.RequestNewClothByDesign("head_001",false);
            characterController.RequestNewClothByDesign("body_001",false);

            characterController.RequestNewClothByDesign("eyelash_002",false);
            characterController.RequestNewClothByDesign("eyeshadow_001_1",false);
            characterController.RequestNewClothByDesign("towel_001_1",false);
            string eyecolorID = string.Empty;
            string eyebrowID = string.Empty;
            string[] pTargetItemIds = gameData.GetCharacterDressRecord(gameData.curRole).ToArray();
            // Substring match, so the last id containing the word wins. With two eyecolor ids in
            // the record, the later one is used.
            foreach(string pId in pTargetItemIds)
            {
                if(pId.Contains("eyecolor"))
                {
                    eyecolorID = pId;
                }
                if(pId.Contains("eyebrow"))
                {
                    eyebrowID = pId;
                }
            }

            if(eyecolorID != string.Empty)
            {
                characterController.RequestNewClothByDesign(eyecolorID,false);
            }
            else
            {
                characterController.RequestNewClothByDesign("eyecolor_001_1",false);
            }
            if(eyebrowID != string.Empty)
            {
                characterController.RequestNewClothByDesign(eyebrowID,false);
            }
            else
            {
                characterController.RequestNewClothByDesign("eyebrow_001_1",false);
            }

            characterController.MakeCharacterFaceToCamera(mMainCamera.transform, mCharacterTrans);
            characterAnimator = mCharacterTrans.GetComponent<Animator>();
            characterAnimator.runtimeAnimatorController = targetAnimController;
            // The cloth-ready check starts only after one frame has passed.
            yield return new WaitForEndOfFrame();
            while(!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);

            characterController.GetComponent<GameAnimtorController>().isCrew = false;

            CapsuleCollider pCollider = mCharacterTrans.GetComponent<CapsuleCollider>();
            if (pCollider != null)
            {
                pCollider.radius = 0.11f;
            }
            // While the collider is disabled, drag raycasts pass through the character. It stays
            // off during spa setup and for 0.5 s after it.
            if (pCollider != null) { pCollider.enabled = false; }
            spaSetupSignal.Dispatch(mCharacterTrans);
            // Recorded after spa setup, so Update treats the state the animator is in at this
            // point as idle.
            recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            yield return new WaitForSeconds(0.5f);
            if (pCollider != null) { pCollider.enabled = true; }
            delayLoadLevelSignal.Dispatch(false);
            yield break;
        }

        /// <summary>
        /// Spawns the finish effect. For hair it does nothing else. For other categories it slides
        /// the category grid to y = 176 × multiple: -176 for cleanser, mask, nose strip, pimple and
        /// pimple swab, +176 for any other category. The first time a category finishes, it emits
        /// stars and adds 300 to the spa score, capped at 2400, which is reached after 8 such
        /// completions.
        /// </summary>
        private void CategoryOverEvent(AssetCategoryType pTargetCategoryType, string pId)
        {
            if (pTargetCategoryType == AssetCategoryType.Spa_Hair)
            {
                GameObject pG = GameObject.Instantiate(categoryOverEffectPrefab) as GameObject;
                return;
            }

            GameObject pObj1 = GameObject.Instantiate(categoryOverEffectPrefab) as GameObject;
            List<AssetCategoryType> linkingCategory = new List<AssetCategoryType>();
            float multiple = 1f;
            switch (pTargetCategoryType)
            {
                case AssetCategoryType.Spa_Cleanser:
                case AssetCategoryType.Spa_Mask:
                case AssetCategoryType.Spa_Nosestrip:
                    multiple = -1f;
                    break;
                case AssetCategoryType.Spa_Pimple:
                    multiple = -1f;
                    // Pimple and pimple swab mark each other as finished, so completing either one
                    // awards stars and score only once for the pair.
                    linkingCategory.Add(AssetCategoryType.Spa_PimpleSwab);
                    break;
                case AssetCategoryType.Spa_PimpleSwab:
                    multiple = -1f;
                    linkingCategory.Add(AssetCategoryType.Spa_Pimple);
                    break;
            }
            LeanTween.moveLocalY(targetCategoryGridObj, 176 * multiple, 0.2f).setEase(LeanTweenType.easeOutQuad);
            // The grid still moves on a repeat finish; only the rewards are skipped.
            if (gameData.listSpaOverCategory.Contains(pTargetCategoryType)) { return; }
            mGenerateStarSignal.Dispatch(spaStarCount, spaStarScore);

            foreach (AssetCategoryType linkC in linkingCategory)
            {
                gameData.listSpaOverCategory.Add(linkC);
            }
            gameData.SPAScore += 300;
            gameData.SPAScore = Mathf.Clamp(gameData.SPAScore, 0, 2400);
            gameData.listSpaOverCategory.Add(pTargetCategoryType);
        }

        private void OnUICategoryItemsCreateEvent(TallenorUICategoryData pTargetData)
        {

        }

       

        private void onShowBubbleEvent()
        {
            // With stars at or above the maximum, next leads to the main scene and the bubble
            // leads to the show with icon 0. Otherwise both lead to the training room and the
            // bubble shows icon 1.
            if (recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.MainScene;
            }
            else
            {
                nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.TrainingRoom;
            }
            if (recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                bubbleButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Show;
                bubbleIcon.sprite = sceneIcons[0];
            }
            else
            {
                bubbleButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.TrainingRoom;
                bubbleIcon.sprite = sceneIcons[1];
            }
            // Resizes the image to the new sprite's own pixel size.
            bubbleIcon.SetNativeSize();
        }
    }
}
