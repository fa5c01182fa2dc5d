/*
 * Runs the hair salon scene: it dresses the main character, steps the player through a fixed row
 * of salon tools, hands out stars when each tool is finished, and restores the character's look
 * when the scene ends. Start fills the per-tool tables and starts InitCharacter, which waits for
 * the character's clothes to load, swaps in the default hairstyle and then builds the color and
 * hair-type pickers. OnRegister subscribes the handlers to their signals and OnUnRegister removes
 * them. Tool changes go through the NextItem coroutine, guarded by processNextItem and IsMoving.
 * ChangeChangeNextItem and PlayCharacterAnimation link finishing a tool to the reward, the
 * reaction animation and the optional advance to the next tool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    #region Signal
    /// <summary>
    /// Signal carrying a string payload, declared here next to the salon scene.
    /// </summary>
    public class DressAniPlaySignal : strange.extensions.signal.impl.Signal<string> {}
    #endregion //Signal





   

    #region SalonScene
    /// <summary>
    /// Scene view that owns the salon's tool index, the character's hair state and the
    /// idle-animation loop, and is driven mostly through injected signals.
    /// </summary>
    public class GameHairSalonSceneManager : GameView
    {
        #region InjectionCode
       
        /// <summary>
        /// Injected with the same GameData type as gameData below, and the class reads through both
        /// names.
        /// </summary>
        [Inject]
        public GameData       gamedata { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public PayItemAnimationSignal mPayItemAnimationSignal { get; set; }

        [Inject]
        public GenerateStarSingal mGenerateStarSingal { get; set; }

        [Inject]
        public ChangeHairColorSignal mChageHairColorSignal { get; set; }

        [Inject]
        public PlayIdleAniSignal mPlayIdleAniSignal { get; set; }

        [Inject]
        public ChangeMaterialColorSignal mChangeMaterialColorSignal { get; set; }

        [Inject]
        public ChangeNextItemSignal mChangeNextItemSignal { get; set; }

        [Inject]
        public ChangeHairTypeSignal mChangeHairTypeSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public ChangePreviousItemSignal mChangePreviousItemSignal { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GameMainController gameMainController { get; set; }

        [Inject]
        public ChangeButtonSelectSignal mChangeButtonSelectSignal { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }

        [Inject]
        public StoreData storeData { get; set; }
        #endregion

        #region  Hair Data

        /// <summary>
        /// Number of stars dispatched when each tool is first completed, keyed by tool id.
        /// </summary>
        private Dictionary<GameSalonItemId, int> GameGenerateItemCount = new Dictionary<GameSalonItemId, int>();

        /// <summary>
        /// Value passed with those stars for each tool; only Comb differs (36 instead of 18).
        /// </summary>
        private Dictionary<GameSalonItemId, int> GameGenerateItemValue = new Dictionary<GameSalonItemId, int>();

        /// <summary>
        /// Marks tools that have already paid out stars, so repeated use of the same tool gives no
        /// further reward.
        /// </summary>
        private Dictionary<GameSalonItemId, bool> ItemCompleteState = new Dictionary<GameSalonItemId, bool>();

        #endregion

        public Animation allItemAnima;
        public Animation nextItemAnima;

        public GameObject[] plates;

        public GameObject[] SalonGameObjects;

        /// <summary>
        /// Position in SalonGameObjects and plates of the tool on display. It is also cast to
        /// GameSalonItemId for the dictionary lookups, so the array order must match the enum's
        /// numeric values.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Highest tool index reached so far; NextItem shows the guide hand only when this rises.
        /// </summary>
        private int haveShowIndex;
        /// <summary>
        /// True while a tool transition animation runs; the keyboard shortcuts and
        /// ChangeChangeNextItem check it before acting.
        /// </summary>
        public bool IsMoving;
        private Animator characterAnimator;
        public RuntimeAnimatorController targetAnimatorController;
        private Transform mSceneRootTrans;
        private Transform mCharacterTrans;
        private GameCharacterController characterController;
        /// <summary>
        /// Color used as the second key when ChangeHairType looks up a hair id; nothing in this
        /// class changes it.
        /// </summary>
        private AssetColorType hairColor = AssetColorType.Color_LightBrown;
        private HairType hairType;
        /// <summary>
        /// Scene root's local position before InitCharacter zeroes it, put back in OnUnRegister.
        /// </summary>
        private Vector3 initPos;
        private AnimatorStateInfo animatorInfo;
        public Material[] materials;
        public Image[] needChangeColorItem;
        private Transform hairDecoTrans;
        private Transform glassesTrans;
        public ParticleSystem BigPar;
        public ParticleSystem SmallPar;

        public GameObject ProgressBar;

        #region status
        /// <summary>
        /// Animator state paths passed to Animator.Play; they must match state names in
        /// targetAnimatorController.
        /// </summary>
        private string IdleAniName = "Base Layer.Stand_look"; 
        private string Mirror01AniName = "Base Layer.Mirror_01";
        private string Mirror02AniName = "Base Layer.Mirror_02";
        private string SmileAniName = "Base Layer.Smile";

        private string WinAniName = "Base Layer.Win";
        #endregion

        private AudioSource audioSource;
        /// <summary>
        /// Maps an animation state name to an audio resource name under Sounds/; only WinAniName is
        /// filled, in InitData.
        /// </summary>
        private Dictionary<string, string> dicCharacterAnimAudio;
        public Transform dropObj;
        public Transform hairMoveObj;
        public GameObject bubbleButton;
        public Image bubbleIcon;
        public Sprite[] sceneIcons;

        [SerializeField]
        public GameObject mColorGrid;
        [SerializeField]
        public GameObject mHairTypeGrid;
        [SerializeField]
        public GameObject allItemGrid;


        /// <summary>
        /// Id of the hairstyle to put back on when the scene ends. It starts as the hair the
        /// character arrived with and is replaced by any non-default style picked here.
        /// </summary>
        private string hairId=string.Empty;
        /// <summary>
        /// Color number parsed from the suffix of the arriving hair id; 0 leaves the stored color
        /// selection untouched in initHairitem.
        /// </summary>
        private int ColorIndex;

        public GameObject nextButton;

        /// <summary>
        /// Last child whose name contains "hair", found when the hair was hidden, so
        /// SetHairActive(true) can show it again.
        /// </summary>
        private Transform hairObj;

        /// <summary>
        /// Scene id reported to the analytics calls in this class.
        /// </summary>
        private GameSceneID mCurSceneId = GameSceneID.HairSalon;

        #region OverrideFunction
        /// <summary>
        /// InitData must run before any handler reads the item dictionaries, and the endSceneSignal
        /// listener lets ResetHair restore the hair before the scene closes.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            InitData();

            StartCoroutine(InitCharacter());
            gameData.endSceneSignal.AddListener(ResetHair);

            StartCoroutine(showGuideOnStart());
        }

        /// <summary>
        /// Holds the first guide tip until the scene transition reports finished, polling once per
        /// frame.
        /// </summary>
        private IEnumerator showGuideOnStart()
        {
            while (!gameMainController.SceneTranstionFinished)
                yield return new WaitForEndOfFrame();

            ShowGuideTip();

        }

        /// <summary>
        /// Runs as a coroutine because the dressing controller loads clothes asynchronously, and
        /// each change is followed by polling IsAllClothReady.
        /// </summary>
        IEnumerator InitCharacter()
        {
            characterController = dressController.CreateMainCharacter(true);

            mCharacterTrans = dressController.mCharacterTrans;
            mCharacterTrans.localPosition = Vector3.zero;
            mCharacterTrans.localEulerAngles = Vector3.zero;

            characterAnimator = mCharacterTrans.GetComponent<Animator>();
            characterAnimator.runtimeAnimatorController = targetAnimatorController;

            this.mSceneRootTrans = dressController.mCharacterRootTrans;

            // Keeps the root's original placement and moves the character to the scene origin for
            // the salon view.
            this.initPos = mSceneRootTrans.localPosition;
            mSceneRootTrans.localPosition = new Vector3(0f, 0f, 0f);

            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame(); ;
            }


            TallenorAssetData pData = characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);
            if (pData != null)
            {
                hairId = pData.targetAssetId;
                // The color is the text after the last underscore, e.g. "hair_003_2" gives 2. With
                // no underscore, LastIndexOf returns -1 and the whole id is parsed, and int.Parse
                // throws on any non-numeric text.
                ColorIndex = int.Parse(hairId.Substring( hairId.LastIndexOf("_")+1));
                if (pData.targetColorType != hairColor)
                {
                }
            }

            // Hides the headdress and glasses so they don't cover the hair during the salon.
            // UnRegisterChangeHair and OnUnRegister show them again.
            foreach (Transform trans in mCharacterTrans)
            {
                if (trans.name.Contains("headdress"))
                {
                    hairDecoTrans = trans;
                    hairDecoTrans.gameObject.SetActive(false);
                }
                if (trans.name.Contains("glasses"))
                {
                    glassesTrans = trans;
                    glassesTrans.gameObject.SetActive(false);
                }
            }

            var oldId = string.Empty;

            // Any styled hair is swapped for the default style "hair_001" in the same color. If
            // the character already wears a 001 style, oldId stays empty and the hair is kept.
            if (!hairId.Contains("001"))
            {
                oldId = "hair_001_"+ColorIndex;
                this.characterController.RequestNewClothByDesign(oldId, false);
                
            }
            // Sets hairType from the arriving hairId, not from the default style just requested.
            RestHairType();

            // Waits for the default hair to load before reading its material below.
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame(); ;
            }

            pData = characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);
            Material mat = pData.targetSMRs[0].material;
            // Copies the loaded hair material onto every material of the separate moving hair
            // model, so it matches the character's current hair color.
            Material[] mats = hairMoveObj.GetComponentInChildren<SkinnedMeshRenderer>().materials;
            foreach (Material material in mats)
            {
                material.CopyPropertiesFromMaterial(mat);
            }

            // Records the swap from the arriving hair to the default style; oldId is empty if no
            // swap was made.
            characterController.SaveHairRecord(oldId, hairId);

            this.audioSource = this.GetComponent<AudioSource>() == null ? this.gameObject.AddComponent<AudioSource>() : this.GetComponent<AudioSource>();
            this.audioSource.playOnAwake = false;
            this.audioSource.spread = 0;

            // Started by name so that StopCoroutine("PlayIdleAnima") elsewhere can cancel it.
            StartCoroutine("PlayIdleAnima");
            isPlaingIdle = true;

            initHairitem();
        }

        /// <summary>
        /// Builds one picker entry per color and per hair type from the salon data, in data order.
        /// Each view's Index is its position in the grid.
        /// </summary>
        void initHairitem()
        {
            List<SalonItemData> colors = gamedata.GetSalonItemDatas(SalonItemType.Color);
            // Clears the list of hair types tried in this visit; ChangeHair adds to it.
            gamedata.usedSalonItems = new List<string>();
            if (colors != null)
            {
                if (ColorIndex != 0)
                {
                    gamedata.mCurColorSelectData = gameData.GetSalonItemdataByColorIndex(ColorIndex);
                }

                int count = 0;
                foreach (var data in colors)
                {
                    GameObject obj = CCTool.AddChild(mColorGrid, Resources.Load("SalonColorItem") as GameObject);
                    GameSalonItemView itemView = obj.GetComponentInChildren<GameSalonItemView>();
                    itemView.Index = count;
                    itemView.Init(data);
                    count++;
                }
                // Sets the filled grid's local Y to -10000; the grid starts there until something
                // else moves it.
                CCPosition.SetLocal_Y(mColorGrid.transform, -10000);
            }


            colors = gamedata.GetSalonItemDatas(SalonItemType.HairType);
            if (colors != null)
            {
                // Makes hair_001 the starting hair-type selection, so ChangeHair builds ids like
                // "hair_001_<color>" until the player picks another type.
                SalonItemData selected = new SalonItemData();
                selected.iconName = "girl_hair_001";
                selected.prefabsName = string.Empty;
                selected.Islock = false;
                selected.modelName = "hair_001";
                selected.type = SalonItemType.HairType;
                gamedata.mCurHairTypeSelectdata = selected;

                int count = 0;
                foreach (var data in colors)
                {
                    GameObject obj = CCTool.AddChild(mHairTypeGrid, Resources.Load("SalonHairTypeItem") as GameObject);
                    GameSalonItemView itemView = obj.GetComponentInChildren<GameSalonItemView>();
                    itemView.Index = count;
                    itemView.Init(data);
                    count++;
                }
                CCPosition.SetLocal_Y(mHairTypeGrid.transform, -10000);
            }
            
        }

        /// <summary>
        /// Finds the style by testing the id for "001", "002" and so on in that order, and the
        /// first match wins. If none matches, hairType keeps its previous value.
        /// </summary>
        void RestHairType()
        {

            if (hairId.Contains("001"))
                hairType = HairType.Default;
            else
                if (hairId.Contains("002"))
                hairType = HairType.Hair_02;
            else
                    if (hairId.Contains("003"))
                hairType = HairType.Hair_03;
            else
                        if (hairId.Contains("004"))
                hairType = HairType.Hair_04;
            else
                            if (hairId.Contains("005"))
                hairType = HairType.Hair_05;
            else
                                if (hairId.Contains("006"))
                hairType = HairType.Hair_06;
            else
                                    if (hairId.Contains("007"))
                hairType = HairType.Hair_07;
            else
                                        if (hairId.Contains("008"))
                hairType = HairType.Hair_07;
        }


        /// <summary>
        /// Uses Dictionary.Add, so calling it a second time on the same instance would throw on the
        /// duplicate keys.
        /// </summary>
        void InitData()
        {
            GameGenerateItemCount.Add(GameSalonItemId.Shampo, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Shower, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Drier, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Bacteria_comb, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Dye, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Comb, 5);


            GameGenerateItemValue.Add(GameSalonItemId.Shampo, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Shower, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Drier, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Bacteria_comb, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Dye, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Comb, 36);

            ItemCompleteState.Add(GameSalonItemId.Shampo, false);
            ItemCompleteState.Add(GameSalonItemId.Shower, false);
            ItemCompleteState.Add(GameSalonItemId.Drier, false);
            ItemCompleteState.Add(GameSalonItemId.Bacteria_comb, false);
            ItemCompleteState.Add(GameSalonItemId.Dye, false);
            ItemCompleteState.Add(GameSalonItemId.Comb, false);
            
            dicCharacterAnimAudio = new Dictionary<string, string>();
            dicCharacterAnimAudio.Add(WinAniName, "2.09");
        }


        #region register/unregister
         /// <summary>
         /// Turns off multi-touch for the whole salon visit and starts the room music on the music
         /// layer. Every listener added here is removed in OnUnRegister.
         /// </summary>
         protected override void OnRegister()
        {
            base.OnRegister();
            Input.multiTouchEnabled = false;
            gameData.SetSceneValue(GameSceneID.HairSalon, 0);

            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

            currentIndex = 0;

            loadLevelSignal.AddListener(ProcessLoadLevelEvent);

            mPayItemAnimationSignal.AddListener(ChangeChangeNextItem);


            mChageHairColorSignal.AddListener(ChangeHairColor);

            mPlayIdleAniSignal.AddListener(PlayIdleAnim);

            mChangeMaterialColorSignal.AddListener(SetMaterialColor);

            mChangeNextItemSignal.AddListener(StartNext);

            mChangePreviousItemSignal.AddListener(StartPrevious);


            mChangeHairTypeSignal.AddListener(ChangeHairType);

            gamedata.SetHairState.AddListener(SetHairActive);

            gameData.OpenBubbleAni.AddListener(onShowBubbleEvent);
            gamedata.mSelectItemSignal.AddListener(ChangeHair);

            StartCoroutine(StartFlurryEvent());
        }

        /// <summary>
        /// Losing focus is reported as an app close, with the current lock state and scene id.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
                pluginManager.StartAppCloseFlurry(storeData.IsCurSceneLock, mCurSceneId);
        }

        private void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(storeData.IsCurSceneLock, mCurSceneId);
        }

        /// <summary>
        /// Waits for the scene transition, then records the scene entry and starts duration
        /// tracking, flagged as locked or unlocked.
        /// </summary>
        private IEnumerator StartFlurryEvent()
        {
            while (!gameMainController.SceneTranstionFinished)
                yield return new WaitForEndOfFrame();

            pluginManager.SceneEntryRecord(mCurSceneId, StoreData.Instance.IsCurSceneLock);
            pluginManager.StartSceneEntryFlurry(storeData.IsCurSceneLock, mCurSceneId);
            if (storeData.IsCurSceneLock)
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
                // Started by name so OnUnRegister can stop it if the scene is left while still
                // locked.
                StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
            }
            
        }

        /// <summary>
        /// Polls every frame until the scene is unlocked. It switches the duration tracking only if
        /// the game is still on this scene.
        /// </summary>
        IEnumerator waitSceneUnlock()
        {
            while (storeData.IsCurSceneLock)
            {
                yield return new WaitForEndOfFrame();
            }

            if (gamedata.CurSceneID != mCurSceneId)
                yield break;

            pluginManager.ChangeCurSceneDurationFlurry();
        }

        /// <summary>
        /// true re-shows the cached hair object, and does nothing if none was cached. false hides
        /// every child whose name contains "hair", and hairObj ends up as the last one found.
        /// </summary>
        void SetHairActive(bool active)
        {
            if (hairObj!=null&&active)
            {
                hairObj.gameObject.SetActive(true);
            }else if (!active)
            {
                foreach (Transform trans in mCharacterTrans)
                {
                    if (trans.name.Contains("hair"))
                    {
                        hairObj = trans;
                        hairObj.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets delayEndScene so the scene end waits while the saved hairstyle is put back on.
        /// </summary>
        void ResetHair(GameSceneID sceneId)
        {
            gameData.delayEndScene = true;
            SetHairActive(true);
            StartCoroutine("UnRegisterChangeHair");
        }

        /// <summary>
        /// Puts hairId back on, waits for it to load, then restores the headdress. It then clears
        /// the delay and unsubscribes so this runs once per scene end.
        /// </summary>
        IEnumerator UnRegisterChangeHair()
        {
          
            this.characterController.RequestNewClothByDesign(hairId, false);
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }

            if (hairDecoTrans != null)
            {
                hairDecoTrans.gameObject.SetActive(true);
                characterController.ChangeHair(true);
            }
            gameData.delayEndScene = false;
            this.gameData.endSceneSignal.RemoveListener(ResetHair);
        }

        /// <summary>
        /// Reverses OnRegister: it ends duration tracking, shows the glasses again, destroys the
        /// salon-only props, removes the signal listeners, puts the scene root back and stops the
        /// animation coroutines.
        /// </summary>
        protected override void OnUnRegister()
        {
            if (StoreData.Instance.IsCurSceneLock)
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
            {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            }


            gameData.endSceneSignal.RemoveListener(ResetHair);

            if (glassesTrans!=null)
            {
                glassesTrans.gameObject.SetActive(true);
            }

            if (dropObj!=null)
            {
                Destroy(dropObj.gameObject);
            }

            if (hairMoveObj!=null)
                Destroy(hairMoveObj.gameObject);
            gameData.OpenBubbleAni.RemoveListener(onShowBubbleEvent);
            gamedata.SetHairState.RemoveListener(SetHairActive);
            loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);
            mChangeNextItemSignal.RemoveListener(StartNext);
            mChangePreviousItemSignal.RemoveListener(StartPrevious);
            mSceneRootTrans.localPosition = initPos;
            currentIndex = 0;
            mPayItemAnimationSignal.RemoveListener(ChangeChangeNextItem);
            mChageHairColorSignal.RemoveListener(ChangeHairColor);
            mPlayIdleAniSignal.RemoveListener(PlayIdleAnim);
            mSceneRootTrans.localPosition = initPos;
            StopCoroutine("PlayCharacterAnimation");
            StopCoroutine("PlayIdleAnima");
            mChangeMaterialColorSignal.RemoveListener(SetMaterialColor);
            mChangeHairTypeSignal.RemoveListener(ChangeHairType);
            gamedata.mSelectItemSignal.RemoveListener(ChangeHair);

            // Detaches the salon animator controller from the character when the scene closes.
            characterAnimator.runtimeAnimatorController = null;
            targetAnimatorController = null;
            Input.multiTouchEnabled = true;
            base.OnUnRegister();
        }
#endregion
        /// <summary>
        /// S and W keys step to the next or previous tool, ignored while a transition is running.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                if (!IsMoving)
                {
                    StartCoroutine("NextItem", 1);
                }
            }

            if (Input.GetKeyDown(KeyCode.W))
            {
                if (!IsMoving)
                {
                    StartCoroutine("NextItem", -1);
                }
            }
        }

        #endregion


        //Handler
        void ChangeChangeNextItem(bool isChangeItem)
        {
            // The particle effect plays even when the rest of the handler returns because a
            // transition is running.
            PlayParicleEffect();

            if (IsMoving)
                return;

            // Pays out only once per tool, e.g. finishing Comb the first time dispatches 5 stars
            // of value 36, and later finishes dispatch nothing.
            if (!ItemCompleteState[(GameSalonItemId)currentIndex])
            {
                ItemCompleteState[(GameSalonItemId)currentIndex] = true;
                this.mGenerateStarSingal.Dispatch(GameGenerateItemCount[(GameSalonItemId)currentIndex],
                   GameGenerateItemValue[(GameSalonItemId)currentIndex]);
            }

            StartCoroutine("PlayCharacterAnimation", isChangeItem);
        }

        /// <summary>
        /// Every tool before the last plays the big burst, and the last tool plays the small one;
        /// both use the same sound.
        /// </summary>
        void PlayParicleEffect()
        {
            if (currentIndex < SalonGameObjects.Length-1)
            {
                soundManager.PlaySound(new List<string>() { "sound_mesh_particle_effect" }, SoundLayer.Main, false);
                BigPar.gameObject.SetActive(true);
                BigPar.GetComponent<ParticleSystem>().Stop();
                BigPar.GetComponent<ParticleSystem>().Play();

            }else
            {
                soundManager.PlaySound(new List<string>() { "sound_mesh_particle_effect" }, SoundLayer.Main, false);
                SmallPar.gameObject.SetActive(true);
                SmallPar.GetComponent<ParticleSystem>().Stop();
                SmallPar.GetComponent<ParticleSystem>().Play();
            }
        }

        void StartNext()
        {
            StartCoroutine("NextItem", 1);
        }

        void StartPrevious()
        {
            StartCoroutine("NextItem", -1);
        }
        /// <summary>
        /// Prevents overlapping NextItem runs, since they would fight over currentIndex and the
        /// tool animations.
        /// </summary>
        bool processNextItem;
        /// <summary>
        /// index is +1 or -1 in every call shown. Touch input is off for the whole transition and
        /// turned back on at the end, including when the step is out of range and nothing moves.
        /// </summary>
        IEnumerator NextItem(int index)
        {
            if (processNextItem) yield break;

            processNextItem = true;
            gameMainController.SetTouchEnable(false);
            // Steps back only from index 1 or more and forward only below the last index. With six
            // tools, a forward step at index 5 changes nothing.
            if ((index < 0 && currentIndex > 0) || (index > 0 && currentIndex < SalonGameObjects.Length - 1))
            {
                // Leaving tool 4 in either direction selects the Comb button.
                if (currentIndex == 4)
                    mChangeButtonSelectSignal.Dispatch(GameSalonItemId.Comb);

                IsMoving = true;
                allItemAnima.clip = allItemAnima.GetClip("Salon_ItemDown");
                allItemAnima.Play();

                yield return new WaitForSeconds(allItemAnima.clip.length);

                // The outgoing tool and its plate are hidden only after the down animation has
                // finished.
                SalonGameObjects[currentIndex].SetActive(false);
                plates[currentIndex].SetActive(false);
                if (index < 0)
                { 
                    currentIndex += index;
                }
                else
                {
                    if (currentIndex == SalonGameObjects.Length - 1)
                    {
                        currentIndex = SalonGameObjects.Length - 1;
                    }
                    else
                    {
                        currentIndex += index;
                    }
                }
                // Tools 4 and 5 use the sliding item grid instead of the plate and up animation.
                // Their item is shown without a plate.
                if (currentIndex == 4 || currentIndex == 5)
                {
                    LeanTween.moveLocalX(allItemGrid, 0f, 0.15f);
                    yield return new WaitForSeconds(0.3f);

                    // Only on arriving at tool 4 from tool 3, and only if the side panel's local X
                    // is over 400: the panel is closed, and the camera, progress bar and particles
                    // are shifted.
                    if (currentIndex-1==3)
                    {
                        if (nextItemAnima.transform.localPosition.x>400)
                        {
                            nextItemAnima.Play("Salon_Panel_Close");
                            LeanTween.moveX(Camera.main.gameObject, 0.1f, 0.5f);
                            LeanTween.moveLocalX(ProgressBar, -170f, 0.5f);
                            CCPosition.SetLocal_X(BigPar.transform, -127);
                            CCPosition.SetLocal_X(SmallPar.transform, -127);

                            yield return new WaitForSeconds(0.5f);
                        }
                        
                    }


                        SalonGameObjects[currentIndex].SetActive(true);
                    // Re-applies the selected color to the hair-type items before the grid slides
                    // back to -227.
                    gamedata.mChangeHairTypeColorSignal.Dispatch(gamedata.mCurColorSelectData);
                    LeanTween.moveLocalX(allItemGrid, -227f, 0.15f);
                }
                else
                {
                    SalonGameObjects[currentIndex].SetActive(true);
                    plates[currentIndex].SetActive(true);
                    allItemAnima.clip = allItemAnima.GetClip("Salon_ItemUp");

                    this.allItemAnima.Play();
                }

                // For tools 4 and 5 the clip is still Salon_ItemDown, so this waits that clip's
                // length again.
                yield return new WaitForSeconds(allItemAnima.clip.length);

                IsMoving = false;

                // haveShowIndex only grows, so the guide appears the first time each higher tool
                // is reached and not when coming back.
                if (haveShowIndex < currentIndex)
                {
                    haveShowIndex = currentIndex;
                    ShowGuideTip();
                }
            }

            gameMainController.SetTouchEnable(true);
            processNextItem = false;
        }

        /// <summary>
        /// Tools 4 and 5 get a single point 4 units above the tool with false as the second
        /// argument. The others get a two-point path from the stored guide position for that index
        /// to the origin, with true.
        /// </summary>
        private void ShowGuideTip()
        {
            Vector3[] path = null;
            if (currentIndex == 4 || currentIndex == 5)
            {
                path = new Vector3[1];
                path[0] = SalonGameObjects[currentIndex].transform.position + Vector3.up * 4f;
                gamedata.showFeedTipHandSignal.Dispatch(1, false, path);
            }
            else
            {
                path = new Vector3[2];
                path[0] = gamedata.mGuidePosData[currentIndex];
                path[1] = Vector3.zero;
                gamedata.showFeedTipHandSignal.Dispatch(1, true, path);
            }
        }

        /// <summary>
        /// Stops the audio source when the music layer is muted, when the animation has no mapped
        /// sound, or when the clip is missing from Resources/Sounds. Otherwise it plays the clip.
        /// </summary>
        private void PlayAnimAudio(string name)
        {

            if (this.soundManager.IsLayerMuted(SoundLayer.Music))
            {
                this.audioSource.Stop();
                return;
            }

            string lAudioName = this.GetCharacterAnimAudio(name);
            if (string.IsNullOrEmpty(lAudioName))
            {
                this.audioSource.Stop();
                return;
            }
            var lClip = Resources.Load("Sounds/" + lAudioName, typeof(AudioClip)) as AudioClip;
            if (lClip == null)
            {
                this.audioSource.Stop();
                return;
            }

            this.audioSource.clip = lClip;
            this.audioSource.Play();
        }

        /// <summary>
        /// Returns an empty string for any animation without a mapped sound.
        /// </summary>
        public string GetCharacterAnimAudio(string pTargetAnimName)
        {
            return this.dicCharacterAnimAudio.ContainsKey(pTargetAnimName) ? this.dicCharacterAnimAudio[pTargetAnimName] : string.Empty;
        }

        void ChangeHairColor(AssetColorType color)
        {
        }

        /// <summary>
        /// Saves the hair record only after the requested hair has loaded; id comes first and the
        /// kept hairId second.
        /// </summary>
        IEnumerator changeColor(string id)
        {
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }

            characterController.SaveHairRecord(id, hairId);
        }

        /// <summary>
        /// The id comes from the table indexed by type and hairColor, and a missing pair throws.
        /// Default changes hairId but leaves hairType as it was.
        /// </summary>
        void ChangeHairType(HairType type)
        {

            string id = gamedata.HairTypeID[type][hairColor];
           
            this.characterController.RequestNewClothByDesign(id, false);
            hairId = id;

            if (type == HairType.Default)
                return;

            hairType = type;
        }

        /// <summary>
        /// Builds the id from the selected type and color, e.g. model "hair_001" with color 3 gives
        /// "hair_001_3". Each type's icon name goes into usedSalonItems at most once.
        /// </summary>
        void ChangeHair()
        {
            
            if (!gamedata.usedSalonItems.Contains(gamedata.mCurHairTypeSelectdata.iconName))
            {
                gamedata.usedSalonItems.Add(gamedata.mCurHairTypeSelectdata.iconName);
            }

            string id = gamedata.mCurHairTypeSelectdata.modelName + "_"+ gamedata.mCurColorSelectData.colorIndex;
            
            this.characterController.RequestNewClothByDesign(id, false);

            // Only non-default styles become the hairstyle restored at scene end. A default-style
            // pick is just recorded once loaded.
            if (!id.Contains("001"))
            {
                hairId = id;
            }
            else
            {
                StartCoroutine(changeColor(id));
            }
                
        }

        /// <summary>
        /// True while the idle loop should keep running; the loop checks it after each wait because
        /// it may be cancelled during one.
        /// </summary>
        bool isPlaingIdle;
        /// <summary>
        /// true starts the idle loop only if it isn't already running. false plays the plain Idle
        /// state and stops the loop.
        /// </summary>
        void PlayIdleAnim(bool value)
        {
            if (value)
            {
                if (!isPlaingIdle)
                {
                    StartCoroutine("PlayIdleAnima");
                    isPlaingIdle = true;
                }
            }
            else
            {
                characterAnimator.Play("Base Layer.Idle");
                isPlaingIdle = false;
                StopCoroutine("PlayIdleAnima");
            }
        }

        /// <summary>
        /// Restarts the idle coroutine by name, so StopCoroutine("PlayIdleAnima") can still stop
        /// the next round.
        /// </summary>
        void PlayAni()
        {

            StartCoroutine("PlayIdleAnima");
        }

        IEnumerator PlayIdleAnima()
        {
            // Random.Range with int arguments excludes the upper bound, so the wait is 2 to 5
            // whole seconds before Stand_look plays.
            int random = UnityEngine.Random.Range(2, 6);
            yield return new WaitForSeconds(random);

            if (!isPlaingIdle)
                yield break;

            characterAnimator.Play(IdleAniName);
            yield return new WaitForSeconds(3f);

            if (!isPlaingIdle)
                yield break;

            
            // Each round starts the next one instead of looping in place.
            PlayAni();
        }

        /// <summary>
        /// Stops the idle loop, then plays a reaction by tool position. Tools 0–1 smile for 2 s.
        /// Middle tools play one of the two mirror states at random for 3.3 s or 3.6 s, then idle
        /// resumes. The last tool plays Win for 5 s, then idle resumes.
        /// </summary>
        IEnumerator PlayCharacterAnimation(bool isChangeItem)
        {
            isPlaingIdle = false;
            StopCoroutine("PlayIdleAnima");

            if (currentIndex <= 1)
            {
                characterAnimator.Play(SmileAniName, 0, 0);

                yield return new WaitForSeconds(2f);
            }
            else if (currentIndex < SalonGameObjects.Length - 1 && currentIndex > 1)
            {
                // The int overload returns 1 or 2, so each mirror animation has an equal chance.
                int randomMirrr = UnityEngine.Random.Range(1, 3);
                if (randomMirrr == 1)
                {
                    characterAnimator.Play(Mirror01AniName, 0, 0);
                    yield return new WaitForSeconds(3.3f);
                }
                else
                {
                    characterAnimator.Play(Mirror02AniName, 0, 0);
                    yield return new WaitForSeconds(3.6f);
                }


                PlayIdleAnim(true);



            }
            else if (currentIndex == SalonGameObjects.Length - 1)
            {
                characterAnimator.Play(WinAniName, 0, 0);
                yield return new WaitForSeconds(5f);
                PlayIdleAnim(true);

            }

            // Advances to the next tool only after the reaction has finished.
            if (isChangeItem)
                StartCoroutine("NextItem", 1);
        }
        /// <summary>
        /// Makes SetMaterialColor run once per scene instance; later color signals are ignored.
        /// </summary>
        bool HaveChange;
        /// <summary>
        /// Normal colors tint each image's material through its _Discolor property. Special colors
        /// swap in a material loaded from Resources whose name is the current name plus "_" plus
        /// the color index, e.g. M with index 2 loads M_2.
        /// </summary>
        private void SetMaterialColor()
        {
            if (HaveChange)
                return;

            HaveChange = true;
            
            SalonItemData materialData = gamedata.mCurColorSelectData;
            if (!materialData.ChangeColorSpecial)
            {
                foreach (Image image in needChangeColorItem)
                {
                    image.material.SetColor("_Discolor", materialData.color);
                }
            }
            else
            {

                foreach (Image image in needChangeColorItem)
                {
                    string materialColorKey = image.material.name + "_" + materialData.colorIndex;
                    if (!image.material.name.Equals(materialColorKey))
                    {
                        Material material = Instantiate(Resources.Load(materialColorKey)) as Material;
                        material.name = materialColorKey;
                        image.material = material;
                    }
                }
            }


        }

        private void ProcessLoadLevelEvent(GameSceneID pSceneID)
        {
            if (!ItemCompleteState[GameSalonItemId.Comb])
                return;
        }

        /// <summary>
        /// With the star count at or above the maximum, the next button goes to MainScene and the
        /// bubble goes to Show with the first icon. Otherwise both go to Spa and the bubble shows
        /// the second icon.
        /// </summary>
        private void onShowBubbleEvent()
        {
            if (recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                this.nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.MainScene;
            }
            else
            {
                this.nextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Spa;
            }
            if (recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                this.bubbleButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Show;
                this.bubbleIcon.sprite = this.sceneIcons[0];
            }
            else
            {
                this.bubbleButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Spa;
                this.bubbleIcon.sprite = this.sceneIcons[1];
            }
            // Resizes the bubble image to its new sprite's native size.
            this.bubbleIcon.SetNativeSize();
        }
    }
    #endregion

    #region Signals

    //Hair

    public class PayItemAnimationSignal : strange.extensions.signal.impl.Signal<bool> { }

   /// <summary>
   /// Carries an asset color type to ChangeHairColor.
   /// </summary>
   public class ChangeHairColorSignal : strange.extensions.signal.impl.Signal<AssetColorType>
    {
    }

    /// <summary>
    /// true resumes the character's idle loop and false stops it and plays plain Idle.
    /// </summary>
    public class PlayIdleAniSignal : strange.extensions.signal.impl.Signal<bool>
    {
    }
    #endregion

    /// <summary>
    /// Tells the salon to step to the next tool.
    /// </summary>
    public class ChangeNextItemSignal : strange.extensions.signal.impl.Signal
    {
    }

    /// <summary>
    /// Carries the hair style that ChangeHairType should put on.
    /// </summary>
    public class ChangeHairTypeSignal : strange.extensions.signal.impl.Signal<HairType>
    {
    }

    /// <summary>
    /// Tells the salon to step back to the previous tool.
    /// </summary>
    public class ChangePreviousItemSignal : strange.extensions.signal.impl.Signal { }
}
