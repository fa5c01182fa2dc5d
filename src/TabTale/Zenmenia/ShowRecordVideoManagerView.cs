/*
 * Replays a saved or randomly generated dance show in a temporary 3D set built on top of the main
 * scene. A play request arrives through playRecordVideoSignal. StartInitVideoData then picks the
 * RecordVideoData and builds the camera, characters, makeup, scenery, dance order, effects and
 * face morphs under one environmentParent. After that it starts StartPlayDance. That coroutine
 * waits for music and clothes, then runs the intro, the dance steps and the ending pose, and
 * finally requests "VideoBack". StopVideoAndBack tears everything down and returns to the main
 * scene. The flags animIsPlaying, isCameraAnimPlaying and closeVideo coordinate the effect-timer,
 * camera and dance coroutines. Music comes either from a picked song through musicManager or from
 * the AudioSource inside the scene model whose name contains "music".
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TabTale.Plugins.Ads;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.Audio;

#endregion

namespace TabTale.Zenmenia
{
    /// <summary>
    /// View that listens for video play requests and name-button events, and registers itself as a
    /// back-button listener for as long as it is registered.
    /// </summary>
    public class ShowRecordVideoManagerView : GameView, IBackButtonListener
    {
        //some outer use properties
        public GameObject hideTargetParent;
        /// <summary>
        /// Scaled to one while the replay set is being built, and back to zero once the dance
        /// becomes visible.
        /// </summary>
        public GameObject transitionParent;
        /// <summary>
        /// Shown (scale one) when the dance starts and hidden (scale zero) on exit; the view
        /// toggles visibility by scale rather than by activating objects.
        /// </summary>
        public GameObject showTargetParent;
        public GameObject recordUITip;
        /// <summary>
        /// Hidden while a video plays and restored on exit; null is tolerated everywhere it is
        /// used.
        /// </summary>
        public GameObject grayBg;
        /// <summary>
        /// Scaled to zero on register and on exit, and to one for the whole time a video is being
        /// prepared or played.
        /// </summary>
        public GameObject shieldBg;
        public GameObject backUIButton;

        /// <summary>
        /// Properties marked [Inject] are set by injection; OnRegister already uses gameData,
        /// nameButtonSignal and backButtonService, so these must be filled before it runs.
        /// </summary>
        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public IBackButtonService backButtonService { get; set; }

        [Inject]
        public HandleCommonNameButtonSignal handleNameButtonSignal { get; set; }

        [Inject]
        public TallenorAssetsManager tallenorAssetsManager { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }

        /// <summary>
        /// Plays, pauses and stops picked songs; the default soundtrack goes through an AudioSource
        /// instead.
        /// </summary>
        [Inject]
        public MusicManager musicManager { get; set; }

        private GameCharacterController[] allCharacters;

        /// <summary>
        /// True from the moment the dance is shown until just before the exit request; while it is
        /// false, the back button does nothing during a replay.
        /// </summary>
        private bool isPlayingVideo;

        /// <summary>
        /// Video being replayed; set in StartInitVideoData and set to null in StopVideoAndBack.
        /// Most Init methods return early when it is null.
        /// </summary>
        private RecordVideoData recordVideoData;

        /// <summary>
        /// Root of every object created for a replay; destroying it in StopVideoAndBack removes the
        /// camera, characters, scenery and effects together.
        /// </summary>
        private GameObject environmentParent;
        private Camera mainCamera;
        private GameObject cameraAnimParent;

        /// <summary>
        /// Three slots each: index 0 is the main character, 1 and 2 are crew members and stay null
        /// when no crew group is loaded.
        /// </summary>
        private GameCharacterController[] characterControllers;
        private GamePlayerShadowController[] shadowControllers;
        private Animator[] characterAnimators;
        private Transform mCharacterTrans;
        /// <summary>
        /// Chosen through rolesPosIndex in InitCharacterData. The left and right animators are only
        /// set when rolesPosIndex has more than two entries. The center animator sets the pace of
        /// every dance step.
        /// </summary>
        private Animator centerCharacterAnimator;
        private Animator leftCharacterAnimator;
        private Animator rightCharacterAnimator;
        /// <summary>
        /// Kept so ClearVideoData can unload the asset after the replay.
        /// </summary>
        private RuntimeAnimatorController animatorControllerGirl;
        private string girlAnimatorControllerName = "Show/ShowAnimController_girl";
        private string boyAnimatorControllerName = "Show/ShowAnimController_boy";

        /// <summary>
        /// Scene model instances whose names contain "curtain" or "music"; the music one holds the
        /// AudioSource used as the default soundtrack.
        /// </summary>
        private GameObject curCurtainParent;
        private GameObject curMusicParent;
        /// <summary>
        /// Blend values for the dance steps in play order, with negative entries dropped; never
        /// null after InitAnimData.
        /// </summary>
        private List<int> animIndexList;

        /// <summary>
        /// Effects consumed from the front by StartPlayDanceEffect, so entries must be in ascending
        /// timeIndex order or later ones are blocked.
        /// </summary>
        private List<RecordEffectData> effectDataList;
        private Transform roseParticle;
        /// <summary>
        /// Face morph value for each step; a later entry for the same step overrides an earlier
        /// one.
        /// </summary>
        private Dictionary<DesignFaceStep, int> morphDataDic;
        private List<TallenorAssetData> makeupDataList;

        private bool votingFinished = true;
        /// <summary>
        /// Toggled by "VideoPause"; drives Time.timeScale between 0 and 1.
        /// </summary>
        private bool paused;
        /// <summary>
        /// Guards the teardown so repeated "VideoBack" events start StopVideoAndBack only once;
        /// reset at the end of the teardown.
        /// </summary>
        private bool closeVideo;
        /// <summary>
        /// Keeps the StartPlayDanceEffect loop alive; cleared before the ending pose and on
        /// teardown.
        /// </summary>
        private bool animIsPlaying;
        private Coroutine playDanceCoro;
        /// <summary>
        /// Each StartPlayCameraAnim loop runs while this is true; StartPlayDance drops it to end
        /// one camera coroutine before starting the next.
        /// </summary>
        private bool isCameraAnimPlaying;

        /// <summary>
        /// Number of 0.1 s ticks since the dance started, compared against effect timeIndex values
        /// and cheerAudioList entries; reset to 0 on teardown.
        /// </summary>
        private int timeRecord;

        private Coroutine playDanceEffectCoro;

        /// <summary>
        /// Set after the picked song is stopped, so unpausing does not start it again.
        /// </summary>
        private bool m_MusicIsStopped;
        /// <summary>
        /// True while a song flagged IsSongFromAppleMusic awaits its prepared signal;
        /// StartPlayDance does not begin until it clears.
        /// </summary>
        private bool m_MusicIsPreparing;
        /// <summary>
        /// Whether the picked song can be used; false sends every music call to the default
        /// AudioSource.
        /// </summary>
        private bool m_MusicIsPreparedToPlay;

        /// <summary>
        /// Hooks up the play-request and name-button listeners and the back button, and starts with
        /// the shield hidden.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.playRecordVideoSignal.AddListener(StartInitVideoData);
            nameButtonSignal.AddListener(ProcessNameButtonClickEvent);

            SubscribeToBackButtonEvent();

            if (shieldBg != null)
            {
                shieldBg.transform.localScale = Vector3.zero;
            }
        }

        /// <summary>
        /// Detaches everything OnRegister attached and clears curRandomVideoData, so the next
        /// random request builds a new video instead of reusing this one.
        /// </summary>
        protected override void OnUnRegister()
        {
            hideTargetParent = null;
            transitionParent = null;
            showTargetParent = null;
            recordUITip = null;
            grayBg = null;

            gameData.curRandomVideoData = null;

            UnSubscribeFromBackButtonEvent();

            gameData.playRecordVideoSignal.RemoveListener(StartInitVideoData);
            nameButtonSignal.RemoveListener(ProcessNameButtonClickEvent);

            // Frees assets loaded for replays once the view references are dropped.
            Resources.UnloadUnusedAssets();
            GC.Collect();

            base.OnUnRegister();
        }


        public void SubscribeToBackButtonEvent()
        {
            backButtonService.AddListener(this);
        }


        public void UnSubscribeFromBackButtonEvent()
        {
            backButtonService.RemoveListener(this);
        }


        /// <summary>
        /// During a replay, back only toggles pause, and only after the dance is visible. Outside a
        /// replay it requests "VideoExit". It returns true in every case.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            if (gameData.isPlayingRecord)
            {
                if (isPlayingVideo)
                {
                    handleNameButtonSignal.Dispatch("VideoPause");
                }
            }
            else
            {
                handleNameButtonSignal.Dispatch("VideoExit");
            }
            return true;
        }

        /// <summary>
        /// Entry point for a play request: pName selects a stored video by showName unless
        /// isRandomVideo is set. The Init steps must run after environmentParent exists, since each
        /// one parents its objects to it. InitSceneModels may mark a picked song as preparing
        /// before StartPlayDance waits on that flag.
        /// </summary>
        private void StartInitVideoData(string pName, bool isRandomVideo)
        {
            // A second request while a video is playing is ignored; isPlayingRecord is cleared
            // again only at the end of StopVideoAndBack.
            if (gameData.isPlayingRecord) { return; }
            if (shieldBg != null)
            {
                shieldBg.transform.localScale = Vector3.one;
            }

            //set show record play spam
            pluginManager.ShowSceneStartDurationFlurry("MyDances_Videos_Watch", false);
            pluginManager.SceneEntryRecord("MyDances_Videos_Watch", false);

            gameData.ChangeMainSceneIdSignal.Dispatch(GameSceneID.Playing_Saved_Video);
            gameData.processRecordVideoSignal.Dispatch(true);
            // This flag also switches HandleBackButtonPress from "VideoExit" to pause handling.
            gameData.isPlayingRecord = true;

            // Hides the regular dress-up character so only the replay characters are visible; it
            // is shown again on teardown.
            if (dressController.mCharacterRootTrans != null)
            {
                dressController.mCharacterRootTrans.gameObject.SetActive(false);
            }

            // The music layer stays paused for the whole replay and is unpaused in
            // StopVideoAndBack.
            soundManager.PauseSoundLayer(SoundLayer.Music);

            if (isRandomVideo)
            {
                CreateRandomVideoData();
            }
            else
            {
                //play selected video
                for (int i = 0; i < recordStateModel.ShowRecordList.Count; i++)
                {
                    // Each stored entry is JSON; the first one whose showName equals pName is
                    // used, and if none matches recordVideoData is left unchanged.
                    string curJsonStr = recordStateModel.ShowRecordList[i];
                    if (string.IsNullOrEmpty(curJsonStr)) { continue; }
                    RecordVideoData tData = JsonMapper.ToObject<RecordVideoData>(curJsonStr);
                    string tShowName = tData.showName;
                    if (pName == tShowName)
                    {
                        recordVideoData = tData;
                        recordVideoData.isNew = false;//set the "isNew" to false
                        // Writes the entry back with isNew cleared, then assigns the list to the
                        // property itself so the model's setter runs with the updated list.
                        recordStateModel.ShowRecordList[i] = JsonMapper.ToJson(recordVideoData);
                        recordStateModel.ShowRecordList = recordStateModel.ShowRecordList;
                        break;
                    }
                }
            }

            // Transition UI covers the loading phase until StartPlayDance swaps it for
            // showTargetParent.
            transitionParent.transform.localScale = Vector3.one;
            if (hideTargetParent != null)
            {
                hideTargetParent.transform.localScale = Vector3.zero;
            }
            if (grayBg != null)
            {
                grayBg.transform.localScale = Vector3.zero;
            }

            // The set is built at the origin with identity transform so local positions below are
            // exact, then moved as a whole.
            environmentParent = new GameObject("environmentParent_New");
            environmentParent.transform.position = Vector3.zero;
            environmentParent.transform.rotation = Quaternion.identity;
            environmentParent.transform.localScale = Vector3.one;

            InitCameraData();

            InitCharacterData();

            InitMakeupData();

            InitSceneModels();

            InitAnimData();

            InitDanceEffectData();

            InitMorphData();

            // Shifts the finished set 1000 units along x, away from the origin, after every piece
            // has been parented and placed locally.
            environmentParent.transform.position = Vector3.right * 1000f;

            playDanceCoro = StartCoroutine(StartPlayDance());
        }

        /// <summary>
        /// Reuses gameData.curRandomVideoData when present, so repeated random plays show the same
        /// video until OnUnRegister clears it.
        /// </summary>
        private void CreateRandomVideoData()
        {
            if (gameData.curRandomVideoData != null)
            {
                recordVideoData = gameData.curRandomVideoData;
                return;
            }
            gameData.curRandomVideoData = mainController.CreateRandomVideoData();
            recordVideoData = gameData.curRandomVideoData;
        }

        /// <summary>
        /// Loads the replay camera (depth 89) and the animated camera rig under the set. When more
        /// than one Light exists in the scene, it turns off the light that came with the camera
        /// prefab.
        /// </summary>
        private void InitCameraData()
        {
            GameObject cameraGO = Resources.Load("Show/ShowRecordCamera", typeof(GameObject)) as GameObject;
            // If the camera prefab is missing, the rig is never loaded, so StartPlayCameraAnim
            // later logs an error and exits.
            if (cameraGO == null) { return; }
            GameObject mainCameraGO = Instantiate(cameraGO)as GameObject;
            mainCamera = mainCameraGO.GetComponentInChildren<Camera>();
            mainCamera.depth = 89;
            mainCameraGO.transform.SetParent(environmentParent.transform);

            GameObject tempCamAnim = Resources.Load("Show/ShowCameraAnimParent", typeof(GameObject)) as GameObject;
            if (tempCamAnim == null) { return; }
            cameraAnimParent = Instantiate(tempCamAnim)as GameObject;
            cameraAnimParent.transform.SetParent(environmentParent.transform);

            if (GameObject.FindObjectsOfType<Light>().Length > 1)
            {
                if (mainCameraGO.GetComponentInChildren<Light>() != null)
                {
                    mainCameraGO.GetComponentInChildren<Light>().enabled = false;
                }
            }
        }

        /// <summary>
        /// Builds the main character and, when a crew group is found, up to two crew members, each
        /// dressed, animated and parented under the set. Then it places them by rolesPosIndex.
        /// </summary>
        private void InitCharacterData()
        {
            if (recordVideoData == null) { return; }
            if (recordVideoData.allCloths == null || recordVideoData.allCloths.Count < 0) { return; }
            //create character
            characterControllers = new GameCharacterController[3];
            shadowControllers = new GamePlayerShadowController[3];
            characterAnimators = new Animator[3];
            //1.main character
            characterControllers[0] = dressController.CreateNewCharaterTrans("pNewCharacter_main", DressPersonType.tallenor, 0);
            mCharacterTrans = characterControllers[0].mCharacterTrans;
            // Empty entries and any cloth whose lower-cased id contains "helmet" are not put on
            // the main character.
            for (int i = 0; i < recordVideoData.allCloths.Count; i++)
            {
                if (string.IsNullOrEmpty(recordVideoData.allCloths[i])) { continue; }
                if (recordVideoData.allCloths[i].ToLower().Contains("helmet"))
                {
                    continue;
                }
                characterControllers[0].RequestNewClothByDesign(recordVideoData.allCloths[i], false);
            }
            characterControllers[0].mCharacterRootTrans.SetParent(environmentParent.transform);
            characterAnimators[0] = characterControllers[0].GetComponent<Animator>();
            shadowControllers[0] = mCharacterTrans.GetComponent<GamePlayerShadowController>();
            // The main character always uses the girl controller; the loaded asset is kept in
            // animatorControllerGirl for ClearVideoData.
            animatorControllerGirl = Resources.Load(girlAnimatorControllerName, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
            characterAnimators[0].runtimeAnimatorController = animatorControllerGirl;

            //2.friend character
            //get crew group
            if (recordVideoData.crewIndex < gameData.crewGroupsList.Count - 1)
            {
                List<CrewRoleData> tGroup = gameData.crewGroupsList[recordVideoData.crewIndex];
                for (int i = 0; i < tGroup.Count; i++)
                {
                    DressPersonType personType = tGroup[i].isGirl ? DressPersonType.playerGirl : DressPersonType.playerBoy;
                    characterControllers[i + 1] = dressController.CreateNewCharaterTrans("pNewCharacter_" + (i + 1), personType, 0);
                    characterControllers[i + 1].mCharacterRootTrans.SetParent(environmentParent.transform);
                    string[] tStrAry = tGroup[i].allCloths.ToArray();
                    for (int j = 0; j < tStrAry.Length; j++)
                    {
                        characterControllers[i + 1].RequestNewClothByDesign(tStrAry[j], false);
                    }
                    // Crew makeup goes through a GameCrewRoleController added to each crew member;
                    // the boy or girl controller matches isGirl.
                    GameCrewRoleController tSkinColorController = characterControllers[i + 1].gameObject.AddComponent<GameCrewRoleController>();
                    tStrAry = tGroup[i].allMakeupTools.ToArray();
                    for (int j = 0; j < tStrAry.Length; j++)
                    {
                        tSkinColorController.SetMakeupData(tStrAry[j]);
                    }
                    characterAnimators[i + 1] = characterControllers[i + 1].GetComponent<Animator>();
                    string tControllerName = tGroup[i].isGirl ? girlAnimatorControllerName : boyAnimatorControllerName;
                    characterAnimators[i + 1].runtimeAnimatorController = Resources.Load(tControllerName, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController; ;
                    shadowControllers[i + 1] = characterControllers[i + 1].GetComponent<GamePlayerShadowController>();
                }
            }

            //set position
            Vector3[] posAry = new Vector3[]
            {
                Vector3.zero,
                new Vector3(-1f, 0f, -0.9f),
                new Vector3(1f, 0f, -0.9f)
            };
            // rolesPosIndex[i] picks the slot for character i: 0 is center, 1 is left at (-1, 0,
            // -0.9), 2 is right at (1, 0, -0.9).
            for (int i = 0; i < recordVideoData.rolesPosIndex.Count; i++)
            {
                if (characterControllers.Length <= i) { continue; }
                characterControllers[i].mCharacterRootTrans.localPosition = posAry[recordVideoData.rolesPosIndex[i]];
            }
            {
                // Example with rolesPosIndex [1, 0, 2]: character 0 goes left, character 1 center
                // and character 2 right. The center, left and right animators then become
                // characterAnimators[1], [0] and [2].
                centerCharacterAnimator = characterAnimators[recordVideoData.rolesPosIndex[0]];
                if (recordVideoData.rolesPosIndex.Count > 2)
                {
                    leftCharacterAnimator = characterAnimators[recordVideoData.rolesPosIndex[1]];
                    rightCharacterAnimator = characterAnimators[recordVideoData.rolesPosIndex[2]];
                }
            }
        }

        /// <summary>
        /// Instantiates each scene model from "Show/" under the set at local z -0.3 and scale 9.
        /// Its VenueMaskMove objects and "Effect" child are removed first. The curtain and music
        /// instances are remembered by name.
        /// </summary>
        private void InitSceneModels()
        {
            if (recordVideoData == null) { return; }
            for (int i = 0; i < recordVideoData.sceneModels.Count; i++)
            {
                if (string.IsNullOrEmpty(recordVideoData.sceneModels[i])) { continue; }
                GameObject curModel = Resources.Load("Show/" + recordVideoData.sceneModels[i], typeof(GameObject)) as GameObject;
                // Missing prefabs and empty names are skipped.
                if (curModel == null) { continue; }
                GameObject curModelInst = Instantiate(curModel)as GameObject;

                VenueMaskMove[] masks = curModelInst.GetComponentsInChildren<VenueMaskMove>();
                for (int j = 0; j < masks.Length; j++)
                {
                    GameObject.Destroy(masks[j].gameObject);
                }

                Transform targetObj = curModelInst.transform.FindChild("Effect");
                if (targetObj != null)
                {
                    GameObject.Destroy(targetObj.gameObject);
                }

                curModelInst.transform.SetParent(environmentParent.transform);
                curModelInst.transform.localPosition = Vector3.back * 0.3f;
                curModelInst.transform.localScale = Vector3.one * 9f;
                // Instance names carry the prefab name, so these substring checks match on it.
                if (curModelInst.transform.name.ToLower().Contains("curtain"))
                {
                    curCurtainParent = curModelInst;
                }
                else if (curModelInst.transform.name.ToLower().Contains("music"))
                {
                    curMusicParent = curModelInst;
                    // The default soundtrack must not start on load; PlayAnimBgMusic starts it
                    // from time 0 when the dance begins.
                    AudioSource tSource = curMusicParent.GetComponentInChildren<AudioSource>();
                    if (tSource != null)
                    {
                        tSource.playOnAwake = false;
                        tSource.Stop();
                    }

                    // Routes the soundtrack into the first mixer group matching "Music" in
                    // TTMasterMixer.
                    var settings = Resources.Load<AudioMixer>("TTMasterMixer");
                    //set the music layer into show music clip
                    tSource.outputAudioMixerGroup = settings.FindMatchingGroups("Music")[0];

                    // The picked song request is started here, during setup, so its preparation
                    // can overlap the rest of the loading.
                    if (recordVideoData.isPickedSong)
                    {
                        PlayPickedSong();
                    }
                }
            }
        }

        /// <summary>
        /// The list is created before the null checks, so later readers always get a list; negative
        /// entries are dropped, e.g. [3, -1, 5] becomes [3, 5].
        /// </summary>
        private void InitAnimData()
        {
            animIndexList = new List<int>();

            if (recordVideoData == null) { return; }
            if (recordVideoData.animOrderIndex == null) { return; }
            for (int i = 0; i < recordVideoData.animOrderIndex.Count; i++)
            {
                if (recordVideoData.animOrderIndex[i] < 0) { continue; }
                animIndexList.Add(recordVideoData.animOrderIndex[i]);
            }
        }

        /// <summary>
        /// Creates the effect list first so it is never null, then loads the effects prefab and
        /// parses the entries. Each entry has the form "tick,name": "25,X" fires X 25 ticks (2.5 s
        /// of scaled time) after the dance starts. If the prefab is missing, no entries are parsed.
        /// </summary>
        private void InitDanceEffectData()
        {
            effectDataList = new List<RecordEffectData>();
            GameObject effectParent = Resources.Load("Show/ShowPlayDanceEffects", typeof(GameObject)) as GameObject;
            if (effectParent == null) { return; }

            GameObject effectParentInst = Instantiate(effectParent)as GameObject;
            effectParentInst.transform.SetParent(environmentParent.transform);
            effectParentInst.transform.localPosition = Vector3.back * 0.3f;
            roseParticle = effectParentInst.transform.FindChild("RosePartile");

            if (recordVideoData == null || recordVideoData.danceEffectData == null) { return; }
            for (int i = 0; i < recordVideoData.danceEffectData.Count; i++)
            {
                if (string.IsNullOrEmpty(recordVideoData.danceEffectData[i])) { continue; }
                string[] tStrAry = recordVideoData.danceEffectData[i].Split(new char[] { ',' });
                int tTimeIndex = -1;
                // Entries whose tick is not an integer are skipped.
                if (!Int32.TryParse(tStrAry[0], out tTimeIndex))
                {
                    continue;
                }
                effectDataList.Add(new RecordEffectData(tTimeIndex, tStrAry[1]));
            }
        }

        /// <summary>
        /// Parses entries of the form "StepName,value". The value is parsed first, so a non-integer
        /// value skips the entry before Enum.Parse runs. Enum.Parse throws on a name that is not a
        /// DesignFaceStep member. Two entries for the same step with values 3 then 5 leave 5.
        /// </summary>
        private void InitMorphData()
        {
            morphDataDic = new Dictionary<DesignFaceStep, int>();
            string curType = string.Empty;
            if (recordVideoData == null || recordVideoData.morphData == null) { return; }
            for (int i = 0; i < recordVideoData.morphData.Count; i++)
            {
                if (string.IsNullOrEmpty(recordVideoData.morphData[i])) { continue; }
                string[] tStrAry = recordVideoData.morphData[i].Split(new char[] { ',' });
                int tValue = 0;
                if (!Int32.TryParse(tStrAry[1], out tValue))
                {
                    continue;
                }
                DesignFaceStep stepType = (DesignFaceStep)Enum.Parse(typeof(DesignFaceStep), tStrAry[0]);
                if (morphDataDic.ContainsKey(stepType))
                {
                    morphDataDic.Remove(stepType);
                }
                morphDataDic.Add(stepType, tValue);
            }
        }

        /// <summary>
        /// Runs only after the clothes are ready. It gives each existing crew member a
        /// GameCrewRoleController with skin color from crewSkinIndex[0] or [1]. It makes sure the
        /// main character has a GameMorphController, then sends one morph signal per stored face
        /// step.
        /// </summary>
        private void ProcessMorphDataToCharacter()
        {
            //when play crew skin color should change to desire index
            if (characterControllers[1] != null)
            {
                GameCrewRoleController tCrewColorController = characterControllers[1].gameObject.AddComponent<GameCrewRoleController>();
                tCrewColorController.SetSkinColor(recordVideoData.crewSkinIndex[0]);
            }
            if (characterControllers[2] != null)
            {
                GameCrewRoleController tCrewColorController = characterControllers[2].gameObject.AddComponent<GameCrewRoleController>();
                tCrewColorController.SetSkinColor(recordVideoData.crewSkinIndex[1]);
            }

            GameMorphController curController = characterControllers[0].GetComponent<GameMorphController>();
            if (curController == null)
            {
                curController = characterControllers[0].gameObject.AddComponent<GameMorphController>();
            }
            foreach (DesignFaceStep stepType in morphDataDic.Keys)
            {
                gameData.setTargetMorphValueByIndexSignal.Dispatch(mCharacterTrans, stepType, morphDataDic[stepType]);
            }
        }

        /// <summary>
        /// Builds one TallenorAssetData per makeup id, each holding a private copy of its first
        /// material. Ids without materials and materials that fail to load are skipped.
        /// </summary>
        private void InitMakeupData()
        {
            makeupDataList = new List<TallenorAssetData>();
            if (recordVideoData == null || recordVideoData.allMakeupTools == null) { return; }

            //add 1 eyelash data if have not
            bool haveEyelashData = false;
            // The check is a case-sensitive substring match. It also keeps the eyelash from being
            // added twice when a cached random video is replayed, because the id is appended to
            // the video data itself.
            for (int i = 0; i < recordVideoData.allMakeupTools.Count; i++)
            {
                if (recordVideoData.allMakeupTools[i].Contains("eyelash"))
                {
                    haveEyelashData = true;
                }
            }
            if (!haveEyelashData)
            {
                recordVideoData.allMakeupTools.Add("eyelash_001_1");
            }

            for (int i = 0; i < recordVideoData.allMakeupTools.Count; i++)
            {
                if (string.IsNullOrEmpty(recordVideoData.allMakeupTools[i])) { continue; }
                TallenorAssetsHolder tHolder = tallenorAssetsManager.GetTallenorAssetsHolderById(recordVideoData.allMakeupTools[i]);
                if (tHolder.materialHolderList == null || tHolder.materialHolderList.Count < 1) { continue; }
                TallenorAssetData tData = new TallenorAssetData();
                tData.InitAssetData(tHolder);
                Material tMat = Resources.Load<Material>(tHolder.materialHolderList[0].materialPath);
                if (tMat == null) { continue; }
                tMat = Instantiate(tMat) as Material;
                tData.targetMats.Add(tMat);
                makeupDataList.Add(tData);
            }
        }

        /// <summary>
        /// For each makeup entry, the category selects a renderer on the main character by name
        /// fragment: lip, cheek and painting go to "head", eyeline and eyeshadow to "eyeshadow",
        /// eyelash to "eyelash"; other categories are skipped. A copy of Show/MakeupMat with the
        /// makeup texture is appended as an extra material slot.
        /// </summary>
        private void ProcessMakeupDataToCharacter()
        {
            foreach (TallenorAssetData tData in makeupDataList)
            {
                //find there do not use 'ApplyMaterialForType'
                string curResType = string.Empty;
                switch (tData.targetCategoryType)
                {
                    case AssetCategoryType.Makeup_Lipstick:
                    case AssetCategoryType.Makeup_Lipgloss:
                    case AssetCategoryType.Makeup_Cheek:
                    case AssetCategoryType.Makeup_Painting:
                        curResType = "head";
                        break;
                    case AssetCategoryType.Makeup_Eyeline:
                    case AssetCategoryType.Makeup_EyeShadow:
                        curResType = "eyeshadow";
                        break;
                    case AssetCategoryType.Makeup_Eyelash:
                        curResType = "eyelash";
                        break;
                }
                if (tData.targetMats[0] == null) { continue; }
                if (string.IsNullOrEmpty(curResType)) { continue; }
                SkinnedMeshRenderer tCurRes = GetTargetRenderByName(curResType);
                if (tCurRes == null) { continue; }
                Material tTargetMat = Resources.Load("Show/MakeupMat", typeof(Material)) as Material;
                Material tInstMat = Instantiate(tTargetMat) as Material;
                tInstMat.mainTexture = tData.targetMats[0].mainTexture;

                // Keeps the existing materials and adds one more, e.g. a head renderer with 2
                // materials plus lipstick and cheek ends with 4.
                List<Material> tTargetMats = new List<Material>();
                for (int i = 0; i < tCurRes.materials.Length; i++)
                {
                    tTargetMats.Add(tCurRes.materials[i]);
                }
                tTargetMats.Add(tInstMat);
                tCurRes.materials = tTargetMats.ToArray();
            }
        }

        /// <summary>
        /// Returns the first SkinnedMeshRenderer under the main character whose name contains pName
        /// (case-sensitive), in GetComponentsInChildren order, or null.
        /// </summary>
        private SkinnedMeshRenderer GetTargetRenderByName(string pName)
        {
            SkinnedMeshRenderer result = null;
            SkinnedMeshRenderer[] tAllRenders = mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < tAllRenders.Length; i++)
            {
                if (tAllRenders[i].name.Contains(pName))
                {
                    result = tAllRenders[i];
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Releases the makeup data and drops references to the replay objects; it clears only slot
        /// 0 of the character arrays. It requires InitCharacterData to have created those arrays.
        /// </summary>
        private void ClearVideoData()
        {
            if (makeupDataList != null)
            {
                for (int i = 0; i < makeupDataList.Count; i++)
                {
                    makeupDataList[i].CleanAll();
                }
            }
            makeupDataList = null;
            roseParticle = null;
            if (effectDataList != null)
            {
                for (int i = 0; i < effectDataList.Count; i++)
                {
                    effectDataList[i] = null;
                }
            }
            effectDataList = null;
            animIndexList = null;
            curCurtainParent = null;
            curMusicParent = null;

            mainCamera = null;
            cameraAnimParent = null;
            shadowControllers[0] = null;
            characterControllers[0] = null;
            mCharacterTrans = null;

            if (characterAnimators[0] != null)
            {
                characterAnimators[0].runtimeAnimatorController = null;
            }
            characterAnimators[0] = null;

            // Unloads the girl animator controller loaded in InitCharacterData, now that no
            // animator references it.
            Resources.UnloadAsset(animatorControllerGirl);
        }

        /// <summary>
        /// "VideoBack" starts the teardown once until closeVideo is reset. "VideoPause" toggles the
        /// pause, freezing scaled time, the Main sound layer and the music, and broadcasts the new
        /// state.
        /// </summary>
        private void ProcessNameButtonClickEvent(string pName)
        {
            switch (pName)
            {
                case "VideoBack":
                    if (!closeVideo)
                    {
                        closeVideo = true;
                        StartCoroutine(StopVideoAndBack());
                    }
                    break;
                case "VideoPause":
                    paused = !paused;
                    Time.timeScale = paused ? 0 : 1;
                    PauseAnimBgMusic(paused);
                    gameData.pauseGameSignal.Dispatch(paused);
                    break;
            }
        }

        /// <summary>
        /// Timeline of a replay: wait for the music, wait for the clothes, idle 1 s, start the
        /// dance with the intro camera for 7.6 s, then play each dance step with the dance camera.
        /// It then fades the music, shows the ending pose after 1 s, and requests "VideoBack" about
        /// 5.7 s later. All waits use scaled time, so a pause stretches them.
        /// </summary>
        private IEnumerator StartPlayDance()
        {
#region let's wait for music to prepare
            yield return WaitForSongPrepare();
#endregion
            // Ends the coroutine if the main character was not created.
            if (characterControllers[0] == null) { yield break; }
            while (!characterControllers[0].IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            // Cloth renderers are enabled only once every cloth is ready, and morph and makeup are
            // applied only after that point.
            gameData.enableMeshRenderCloth.Dispatch(true);

            ProcessMorphDataToCharacter();
            ProcessMakeupDataToCharacter();

            centerCharacterAnimator.Play("Idle", 0, 0.0f);
            if (leftCharacterAnimator != null)
            {
                leftCharacterAnimator.Play("Idle", 0, 0.0f);
            }
            if (rightCharacterAnimator != null)
            {
                rightCharacterAnimator.Play("Idle", 0, 0.0f);
            }

            yield return new WaitForSeconds(1.0f);

            // DanceStart0 and DanceStart1 are each drawn without replacement from {0, 1, 2}, so up
            // to three characters get different values. Example: the main character draws 1 and
            // leaves [0, 2], crew 1 draws 2, and crew 2 gets 0.
            List<int> curDanceStartRandom0 = new List<int> { 0, 1, 2 };
            List<int> curDanceStartRandom1 = new List<int> { 0, 1, 2 };

            int curPlayRandom = UnityEngine.Random.Range(0, curDanceStartRandom0.Count);
            characterAnimators[0].SetFloat("DanceStart0", curDanceStartRandom0[curPlayRandom]);
            curDanceStartRandom0.RemoveAt(curPlayRandom);
            curPlayRandom = UnityEngine.Random.Range(0, curDanceStartRandom1.Count);
            characterAnimators[0].SetFloat("DanceStart1", curDanceStartRandom1[curPlayRandom]);
            curDanceStartRandom1.RemoveAt(curPlayRandom);
            characterAnimators[0].Play("DanceStart", 0, 0.0f);
            if (characterAnimators[1] != null)
            {
                curPlayRandom = UnityEngine.Random.Range(0, curDanceStartRandom0.Count);
                characterAnimators[1].SetFloat("DanceStart0", curDanceStartRandom0[curPlayRandom]);
                curDanceStartRandom0.RemoveAt(curPlayRandom);
                curPlayRandom = UnityEngine.Random.Range(0, curDanceStartRandom1.Count);
                characterAnimators[1].SetFloat("DanceStart1", curDanceStartRandom1[curPlayRandom]);
                curDanceStartRandom1.RemoveAt(curPlayRandom);
                characterAnimators[1].Play("DanceStart", 0, 0f);
            }
            if (characterAnimators[2] != null)
            {
                curPlayRandom = UnityEngine.Random.Range(0, curDanceStartRandom0.Count);
                characterAnimators[2].SetFloat("DanceStart0", curDanceStartRandom0[curPlayRandom]);
                curDanceStartRandom0.RemoveAt(curPlayRandom);
                curPlayRandom = UnityEngine.Random.Range(0, curDanceStartRandom1.Count);
                characterAnimators[2].SetFloat("DanceStart1", curDanceStartRandom1[curPlayRandom]);
                curDanceStartRandom1.RemoveAt(curPlayRandom);
                characterAnimators[2].Play("DanceStart", 0, 0f);
            }
            for (int i = 0; i < shadowControllers.Length; i++)
            {
                if (shadowControllers[i] == null) { continue; }
                shadowControllers[i].offsetPos = Vector3.up * 0.01f;
            }

            animIsPlaying = true;

            // The effect timer starts with the dance, so effect ticks and cheer ticks count from
            // here.
            playDanceEffectCoro = StartCoroutine(StartPlayDanceEffect());

            transitionParent.transform.localScale = Vector3.zero;
            showTargetParent.transform.localScale = Vector3.one;
            isPlayingVideo = true;

            PlayAnimBgMusic();

            isCameraAnimPlaying = true;
            StartCoroutine(StartPlayCameraAnim(0));
            soundManager.PlaySound(CustomSoundMapping.Map.ShowBeforeCurtainOpen, SoundLayer.Main, false);

            gameData.canPlayDanceEffect = true;
            // Dropping the flag ends the intro camera loop on its next frame; the 0.1 s gap lets
            // it exit before the flag goes true again. Otherwise it could keep running next to the
            // dance camera.
            yield return new WaitForSeconds(7.6f);
            isCameraAnimPlaying = false;
            yield return new WaitForSeconds(0.1f);

            isCameraAnimPlaying = true;
            StartCoroutine(StartPlayCameraAnim(1));

            // Each step sets the center "Blend" to the step index; left and right may get a
            // remapped value from GetAnimatorAnimIndex. Example: [3, 5] plays blend 3 and then
            // blend 5.
            for (int i = 0; i < animIndexList.Count; i++)
            {
                Debug.LogWarning("index [" + i + "] target anim index is " + animIndexList[i]);
                if (animIndexList[i] < 0) { continue; }
                centerCharacterAnimator.SetFloat("Blend", animIndexList[i]);
                centerCharacterAnimator.Play("Blend Tree", 0, 0);
                if (leftCharacterAnimator != null)
                {
                    leftCharacterAnimator.SetFloat("Blend", GetAnimatorAnimIndex(animIndexList[i]));
                    leftCharacterAnimator.Play("Blend Tree", 0, 0);
                }
                if (rightCharacterAnimator != null)
                {
                    rightCharacterAnimator.SetFloat("Blend", GetAnimatorAnimIndex(animIndexList[i]));
                    rightCharacterAnimator.Play("Blend Tree", 0, 0);
                }
                // The frame wait lets the new state take effect. Without it, the check below could
                // still see the state left by the previous step and end this step at once.
                yield return new WaitForEndOfFrame();
                while (centerCharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Blend Tree"))
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // Fades out the default soundtrack, or stops a picked song.
            StopAnimBgMusic();
            yield return new WaitForSeconds(0.5f);
            isCameraAnimPlaying = false;

            // A teardown started meanwhile skips the ending pose entirely.
            if (closeVideo) { yield break; }
            yield return new WaitForSeconds(0.5f);
            if (closeVideo) { yield break; }
            isCameraAnimPlaying = true;
            soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, SoundLayer.Main, false);
            //play firreWork
            gameData.showEffectRoseSingal.Dispatch(0);
            animIsPlaying = false;
            List<int> pRandmWinAnim;
            if (UnityEngine.Random.value > 0.5f)
            {
                pRandmWinAnim = new List<int> { 0, 1, 2 };
            }
            else
            {
                pRandmWinAnim = new List<int> { 0, 1, 2};
            }
            // Ending Blend values are drawn without replacement from {0, 1, 2}, so each character
            // gets a different variant of the "End_0" state.
            int pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);
            characterAnimators[0].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
            pRandmWinAnim.RemoveAt(pRandomIndex);
            string pEndStateName = "End_0";
            characterAnimators[0].Play(pEndStateName, 0, 0);

            if (characterAnimators[1] != null)
            {
                pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);
                characterAnimators[1].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
                pRandmWinAnim.RemoveAt(pRandomIndex);
                characterAnimators[1].Play(pEndStateName, 0, 0);
            }
            if (characterAnimators[2] != null)
            {
                pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);
                characterAnimators[2].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
                pRandmWinAnim.RemoveAt(pRandomIndex);
                characterAnimators[2].Play(pEndStateName, 0, 0);
            }
            yield return new WaitForSeconds(4.7f);
            gameData.showEffectRoseSingal.Dispatch(1);
            yield return new WaitForSeconds(0.5f);
            gameData.canPlayDanceEffect = false;
            yield return new WaitForSeconds(0.5f);
            isPlayingVideo = false;
            isCameraAnimPlaying = false;

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            // Requests the exit flow by name after two extra frames.
            handleNameButtonSignal.Dispatch("VideoBack");
        }

        /// <summary>
        /// Plays one camera rig state: 0 is "StartEntry", 1 is "stage_dance_001" and 2 is "End";
        /// any other index ends at once. Then, each frame while isCameraAnimPlaying is true, it
        /// moves the camera's parent to the rig's "camera" child and aims the camera at
        /// "cameratarget".
        /// </summary>
        private IEnumerator StartPlayCameraAnim(int pIndex)
        {
            if (cameraAnimParent == null)
            {
                Debug.LogError("cameraAnimParent is null !");
                yield break;
            }
            Animator cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();
            if (cameraAnimator == null)
            {
                Debug.LogError("cameraAnimator is null !");
                yield break;
            }
            int pAnimCount = animIndexList.Count;
            string pStateName = string.Empty;
            switch (pIndex)
            {
                case 0:
                    pStateName = "StartEntry";
                    break;
                case 1:
                    pStateName = "stage_dance_001";
                    // The "Short" variant is chosen when there are exactly 8 dance steps: 8 sets
                    // true, 10 sets false.
                    if (pAnimCount == 8)
                    {
                        cameraAnimator.SetBool("Short", true);
                    }
                    else
                    {
                        cameraAnimator.SetBool("Short", false);
                    }
                    break;
                case 2:
                    pStateName = "End";
                    break;
            }
            if (string.IsNullOrEmpty(pStateName)) { yield break; }
            cameraAnimator.Play(pStateName, 0, 0f);
            Transform pFollowTrans = cameraAnimParent.transform.GetChild(0).FindChild("camera");
            Transform pFocusTrans = cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");
            while (isCameraAnimPlaying)
            {
                yield return new WaitForEndOfFrame();
                mainCamera.transform.parent.position = pFollowTrans.position;
                if (pIndex != 100)
                {
                    mainCamera.transform.LookAt(pFocusTrans);
                }
                else
                {
                    Vector3 pCharacterPos = centerCharacterAnimator.transform.GetChild(0).position;
                    pCharacterPos.y = 1.2f;
                    Vector3 pDir = pCharacterPos - mainCamera.transform.position;
                    Quaternion pRotation = Quaternion.LookRotation(pDir);
                    mainCamera.transform.rotation = pRotation;
                }
            }
        }

        /// <summary>
        /// Counts 0.1 s ticks while animIsPlaying holds and fires effects and cheers on their
        /// ticks. Effects are taken from the front of the list while the head's timeIndex equals
        /// the tick, e.g. [(3,a), (3,b), (7,c)] fires a and b at tick 3 and c at tick 7.
        /// </summary>
        private IEnumerator StartPlayDanceEffect()
        {
            int pCurIndex = 0;
            while (animIsPlaying)
            {
                yield return new WaitForSeconds(0.1f);
                timeRecord++;
                while (effectDataList.Count > 0)
                {
                    if (effectDataList[0].timeIndex == timeRecord)
                    {
                        gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, effectDataList[0].effectName);
                        effectDataList.RemoveAt(0);
                    }
                    else
                    {
                        break;
                    }
                }
                // At most one cheer sound per tick. The scan starts at the last matched index,
                // e.g. [10, 25] matches index 0 at tick 10, then resumes from 0 and matches index
                // 1 at tick 25.
                for (int i = pCurIndex; i < recordVideoData.cheerAudioList.Count; i++)
                {
                    if (recordVideoData.cheerAudioList[i] == timeRecord)
                    {
                        //1.playCheerAudio
                        soundManager.PlaySound(CustomSoundMapping.Map.ShowRandomCheer, SoundLayer.Main, false);
                        //2.record pCurIndex
                        pCurIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a dance index for the side characters through danceAnimIndexDic, keeping the index
        /// when the dictionary is null or lacks the key, e.g. {4: 7} gives 4 → 7 and 5 → 5.
        /// </summary>
        private int GetAnimatorAnimIndex(int pIndex)
        {
            if (gameData.danceAnimIndexDic == null)
            {
                return pIndex;
            }
            if (gameData.danceAnimIndexDic.ContainsKey(pIndex))
            {
                return gameData.danceAnimIndexDic[pIndex];
            }
            return pIndex;
        }

        /// <summary>
        /// Tears the replay down and restores the main scene. Its waits are end-of-frame waits,
        /// which do not depend on Time.timeScale, so it completes even while paused. It ends by
        /// clearing isPlayingRecord and closeVideo so the next play request is accepted.
        /// </summary>
        private IEnumerator StopVideoAndBack()
        {
            gameData.enableMeshRenderCloth.Dispatch(false);
            // The pause state is read before anything else so it can be toggled back by name after
            // the first frame.
            bool pPaused = paused;
            gameData.showEffectRoseSingal.Dispatch(2);
            animIsPlaying = false;
            isCameraAnimPlaying = false;
            // Both coroutines are stopped so neither keeps touching objects that are destroyed
            // below.
            if (playDanceCoro != null)
            {
                StopCoroutine(playDanceCoro);
            }
            if (playDanceEffectCoro != null)
            {
                StopCoroutine(playDanceEffectCoro);
            }
            dressController.RemoveCharacterController("pNewCharacter");
            dressController.mCurCharacterController = dressController.mCharacterController;
            soundManager.UnPauseSoundLayer(SoundLayer.Music);
            soundManager.StopSoundLayer(SoundLayer.Main);

            pluginManager.ShowSceneEndDurationFlurry("MyDances_Videos_Watch", false);
            yield return new WaitForEndOfFrame();
            if (pPaused)
            {
                handleNameButtonSignal.Dispatch("VideoPause");
            }
            gameData.processRecordVideoSignal.Dispatch(false);
            showTargetParent.transform.localScale = Vector3.zero;
            if (hideTargetParent != null)
            {
                hideTargetParent.transform.localScale = Vector3.one;
            }
            if (grayBg != null)
            {
                grayBg.transform.localScale = Vector3.one;
            }
            if (shieldBg != null)
            {
                shieldBg.transform.localScale = Vector3.zero;
            }
            // Destroys the whole replay set built under environmentParent.
            Destroy(environmentParent);
            gameData.isPlayingRecord = false;
            closeVideo = false;
            timeRecord = 0;
            paused = false;
            // Pause state and time scale are forced back regardless of what the "VideoPause"
            // dispatch did.
            Time.timeScale = 1;
            PauseAnimBgMusic(false);
            // Unpauses first so stopping works on a playing source; pAtOnece skips the 1 s fade.
            StopAnimBgMusic(true);
            soundManager.StopSoundLayer(SoundLayer.Main);
            if (dressController.mCharacterRootTrans != null)
            {
                dressController.mCharacterRootTrans.gameObject.SetActive(true);
            }

            // With the video data cleared, PickedSongAvailable turns false for any later music
            // call.
            recordVideoData = null;
            ClearVideoData();
            yield return new WaitForEndOfFrame();
            // Unloading happens a frame after Destroy, once the destroyed objects are gone.
            Resources.UnloadUnusedAssets();
            GC.Collect();

            gameData.ChangeMainSceneIdSignal.Dispatch(GameSceneID.MainScene);
        }

        /// <summary>
        /// Does nothing when the music layer is muted. A usable picked song is played through
        /// musicManager and marked as not stopped; otherwise the default AudioSource restarts from
        /// 0 at full volume.
        /// </summary>
        private void PlayAnimBgMusic()
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music)) { return; }

            if (PickedSongAvailable == true)
            {
                musicManager.MusicPlay();

                m_MusicIsStopped = false;
                return;
            }
            if (curMusicParent == null) { return; }
            AudioSource tMusicSource = curMusicParent.GetComponentInChildren<AudioSource>();
            if (tMusicSource == null) { return; }
            tMusicSource.volume = 1;
            tMusicSource.time = 0;
            tMusicSource.Play();
        }

        /// <summary>
        /// The Main sound layer follows the pause even when music is muted. A picked song is paused
        /// or resumed only if it has not been stopped, so unpausing after the dance does not
        /// restart it.
        /// </summary>
        private void PauseAnimBgMusic(bool pPause)
        {
            if (pPause)
            {
                soundManager.PauseSoundLayer(SoundLayer.Main);
            }
            else
            {
                soundManager.UnPauseSoundLayer(SoundLayer.Main);
            }

            if (soundManager.IsLayerMuted(SoundLayer.Music)) { return; }

            if(PickedSongAvailable == true && m_MusicIsStopped == false)
            {
                if(pPause)
                {
                    musicManager.MusicPause();
                }
                else
                {
                    musicManager.MusicPlay();
                }
                return;
            }
            if (curMusicParent == null) { return; }
            AudioSource tMusicSource = curMusicParent.GetComponentInChildren<AudioSource>();
            if (tMusicSource == null) { return; }
            if (pPause)
            {
                tMusicSource.Pause();
            }
            else
            {
                tMusicSource.Play();
            }
        }

        /// <summary>
        /// Default music fades from 1 to 0 over 1 s through ChangeAudioVolume unless pAtOnece is
        /// set, in which case it stops at once; a usable picked song is stopped through
        /// musicManager.
        /// </summary>
        private void StopAnimBgMusic(bool pAtOnece = false)
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music)) { return; }

            if (PickedSongAvailable == false && pAtOnece == false)
            {
                LeanTween.value(gameObject, 1.0F, 0.0F, 1.0F).setOnUpdate((float pValue) =>
                {
                    ChangeAudioVolume(pValue);
                });
            }
            else if (PickedSongAvailable == true)
            {
                musicManager.MusicStop();
                m_MusicIsStopped = true;
            }
            else
            {
                if (curMusicParent == null) { return; }
                AudioSource tMusicSource = curMusicParent.GetComponentInChildren<AudioSource>();
                if (tMusicSource == null) { return; }
                tMusicSource.Stop();
            }
        }

        /// <summary>
        /// Tween callback for the fade; ignored while a picked song is in use. The source stops
        /// when the value reaches exactly 0.
        /// </summary>
        private void ChangeAudioVolume(float pValue)
        {
            if (PickedSongAvailable == true) { return; }

            if (curMusicParent == null) { return; }
            AudioSource tMusicSource = curMusicParent.GetComponentInChildren<AudioSource>();
            if (tMusicSource == null) { return; }
            tMusicSource.volume = pValue;
            if (pValue == 0)
            {
                tMusicSource.Stop();
            }
        }

#region Picked Song
        [Inject]
        public MusicSongIsPreparedToPlaySignal songIsPreparedToPlaySignal { get; set; }

        /// <summary>
        /// Songs flagged IsSongFromAppleMusic must be prepared first: the listener and
        /// m_MusicIsPreparing hold StartPlayDance until the prepared signal arrives. Other songs
        /// count as ready immediately. The song is set to loop and then requested.
        /// </summary>
        private void PlayPickedSong()
        {
            Debug.LogError(GetType() + " -> PlayPickedSong : {" + recordVideoData.pickedSongInfo + "}");
            if (recordVideoData.pickedSongInfo.IsSongFromAppleMusic == true)
            {
                songIsPreparedToPlaySignal.AddListener(OnSongIsPreparedToPlayEvent);
                m_MusicIsPreparing = true;
                m_MusicIsPreparedToPlay = false;
            }
            else
            {
                m_MusicIsPreparing = false;
                m_MusicIsPreparedToPlay = true;
            }

            musicManager.MusicSetLoop(true);
            musicManager.MusicPlayBySongInfo(recordVideoData.pickedSongInfo);
        }

        /// <summary>
        /// One-shot handler: it removes itself and clears the preparing flag, which releases
        /// WaitForSongPrepare. On failure it stops the manager and loads a fallback clip into the
        /// default AudioSource, which PlayAnimBgMusic then uses because PickedSongAvailable is
        /// false.
        /// </summary>
        private void OnSongIsPreparedToPlayEvent(bool success)
        {
            Debug.LogError(GetType() + " -> OnSongIsPreparedToPlayEvent: " + success);
            songIsPreparedToPlaySignal.RemoveListener(OnSongIsPreparedToPlayEvent);

            m_MusicIsPreparing = false;
            m_MusicIsPreparedToPlay = success;

            //check we if play default music
            if (!m_MusicIsPreparedToPlay)
            {
                CCLog.ShowPopMsg("This song isn't available now. use default music!", 2.0f);

                musicManager.MusicStop();

                AudioSource tMusicSource = curMusicParent.GetComponentInChildren<AudioSource>();
                if (tMusicSource != null)
                {
                    tMusicSource.clip = Resources.Load<AudioClip>("Sounds/theatre_dance_music_01");
                }
            }
        }

        /// <summary>
        /// Returns right away when no song preparation is pending.
        /// </summary>
        private IEnumerator WaitForSongPrepare()
        {
            while (m_MusicIsPreparing == true)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// True only while a video is loaded, it uses a picked song, and that song was prepared
        /// successfully.
        /// </summary>
        private bool PickedSongAvailable
        {
            get 
            {
                if(recordVideoData != null)
                {
                    return recordVideoData.isPickedSong == true && m_MusicIsPreparedToPlay;
                }
                return false;
            }
        }
#endregion

#region show record data
        /// <summary>
        /// One parsed danceEffectData entry: the tick at which to fire, and the effect name sent
        /// with DanceStep.PlayDance.
        /// </summary>
        private class RecordEffectData
        {
            public int timeIndex;
            public string effectName;

            public RecordEffectData(int pIndex, string pName)
            {
                timeIndex = pIndex;
                effectName = pName;
            }
        }
#endregion
    }
}
