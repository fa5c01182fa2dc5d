/*
 * Runs the dance-design scene: on registration it places the main camera, subscribes to signals
 * and starts coroutines that build the main character and up to two crew characters, then
 * dispatches DanceStep.DesignDance. Name-button strings, the skill-select signal and the back
 * button feed handlers that play Blend-tree moves on every character, preview the designed dance
 * slot by slot with progress bars, open the music-pause and leave popups, and save the dance.
 * Pausing sets Time.timeScale to 0, pauses the scene music and raises a pause signal, and all
 * three are undone together. OnUnRegister restores input, shadow and transforms, removes crew
 * characters and listeners, and ends scene-duration tracking.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using TabTale.Coin;
using TabTale.SongSelector;
namespace TabTale.Zenmenia
{
	/// <summary>
	/// Lives on the same GameObject as a GameMusicControl, which MusicControl looks up when the
	/// serialized reference is empty.
	/// </summary>
	public class GameDanceSceneManager : GameView ,IBackButtonListener
	{
		/// <summary>
		/// InitCharacter gives this controller to the main character's Animator, and OnUnRegister
		/// clears it.
		/// </summary>
		public RuntimeAnimatorController   targetAnimController;

		/// <summary>
		/// Holds three slots: 0 is the main character and 1 and 2 are crew characters or null. The
		/// array is allocated only after InitCharacter's first end-of-frame wait, so handlers that
		/// can run earlier check it for null.
		/// </summary>
		private GameCharacterController[]  characterControllers;
        /// <summary>
        /// Holds the Animators matching characterControllers slot for slot, with the same null
        /// rules.
        /// </summary>
        private Animator                [] characterAnimators;
        /// <summary>
        /// Holds the camera's resting pose. OnRegister and the DesignDance step apply it, and
        /// during the guide the camera tweens to it.
        /// </summary>
        private Vector3 m_CameraTargetPos = new Vector3(0.02f, 1.28f, 4.98f);
        private Vector3 m_CameraTargetEulerAngles = new Vector3(5, 180, 0);
        private Camera mMainCamera;
        /// <summary>
        /// Identifies this scene in every entry, duration and close event sent through
        /// pluginManager.
        /// </summary>
        private GameSceneID mCurSceneId = GameSceneID.Dance;
        /// <summary>
        /// Holds the main character's shadow offset from before InitCharacter lifted it, so
        /// OnUnRegister can put it back.
        /// </summary>
        private Vector3 shadowPosRecord = Vector3.zero;
        private GamePlayerShadowController shadowController;
        public GameObject curMusicParent;
		public GameObject environmentParent;
		public GameObject animPlayProcessUI;
        public GameObject designDacneAudio;

        public GameObject homeButton;
        /// <summary>
        /// Holds a Time.time deadline for the story dialog on screen. While it lies in the future,
        /// a back-button press or a tap on bgButton zeroes it, which ends ShowDialogUI's wait loop.
        /// </summary>
        private float timeCount;
        /// <summary>
        /// Holds Input.multiTouchEnabled as it was on registration, so OnUnRegister can restore it
        /// after this scene turns multi-touch off.
        /// </summary>
        private bool multiTouchEnable;
		//-------------------INJECT-------------------
		[Inject]
		public GamePlayerDressController      dressController{ set; get; }
		[Inject]
		public GameMainController           mainController{ set; get; }
		[Inject]
		public GameData                     gameData{ set; get; }     
		[Inject]
		public GameDelayLoadLevelSignal     delayLoadLevelSignal{ set; get; }	
		[Inject]
		public GameRecordStateModel         recordStateModel{ set; get; }	
		[Inject]
		public SoundManager                 soundManager{ get; set; }	
		[Inject]
		public GamePluginManager                 pluginManager{ get; set; }
		[Inject]
		public ProcessDanceStepSignal       danceStepSignal { set; get; }
        [Inject]
        public GameCommonNameButtonSignal   nameButtonSignal{ get; set; }
		[Inject]
		public GameLoadLevelSignal   loadLevelSignal{ get; set; }
        [Inject]
        public IBackButtonService backButtonService { get; set; }
        //-------------------ON_REGISTER-------------------
        protected override void OnRegister ()
		{  
			base.OnRegister();
			// Stops the previous scene's music and raises the delayed-load signal. InitCharacter
			// lowers that signal again with false once the characters are ready.
			soundManager.StopSoundLayer(SoundLayer.Music);
            delayLoadLevelSignal.Dispatch(true);

            // Applies the camera pose at once, so the first frame already shows the dance framing.
            mMainCamera = Camera.main;
            mMainCamera.transform.localPosition = m_CameraTargetPos;
            mMainCamera.transform.localEulerAngles = m_CameraTargetEulerAngles;
            mMainCamera.transform.localScale = Vector3.one;

            // When the music layer is muted, the scene's own background music is stopped as well.
            // InitCharacter still calls PlayAllSceneSounds one frame later.
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                StopAllSceneSounds();
            }

            // Each listener added here is removed in OnUnRegister, except endSceneSignal, which
            // PlayEnd removes itself the first time it runs.
            danceSaveFinishSignal.AddListener(OnDanceSaveFinish);

            nameButtonSignal.AddListener(ProcessNameButtonClick);

			danceStepSignal.AddListener (ProcessDanceStepEvent);
			gameData.curDanceShowAnimSignal.AddListener (ProcessDanceSkillItemSelectEvent);
            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);
            gameData.checkDesignDanceOverSignal.AddListener(CheckDesignDanceOverEvent);
            gameData.endSceneSignal.AddListener(PlayEnd);
            SubscribeToBackButtonEvent();

            // Moves the dialogs off screen before ShowStoryForDesignDance can slide them in.
            InitDialogUIs();
            // InitCharacter builds the characters over several frames. StartFlurryEvent waits for
            // the scene transition to finish before recording the scene entry.
            StartCoroutine (InitCharacter ());
            StartCoroutine(StartFlurryEvent());

            // While the guide is not finished, the home button is hidden by scaling it to zero.
            if (!mainController.GuideOver)
            {
                homeButton.transform.localScale = Vector3.zero;
            }
            if (!mainController.GuideOver)
            {
                    pluginManager.LogEvent("First_Time_Flow_18_start_play_scene_for_2nd_star", "scene", "Dance");
            }

            // Records the star count at entry. OnDanceSaveFinish uses it so one save adds at most
            // one star over this value.
            m_OriginStarNum = recordStateModel.currentStar;
			multiTouchEnable = Input.multiTouchEnabled;
			Input.multiTouchEnabled = false;
        }

        [Inject]
        public DownEventSignal downGestureSignal { set; get; }
        //-------------------UN_REGISTER-------------------
        protected override void OnUnRegister ()
		{
			// Restores the multi-touch setting that OnRegister saved and switched off.
			Input.multiTouchEnabled = multiTouchEnable;
			// Removes every listener, including any AddOnce handler that ShowSkillItemTipAfterFTUE
			// registered but that never fired.
			downGestureSignal.RemoveAllListeners ();
			// The lines below undo registration-time state: the shared character controller
			// reference, the shadow offset, the animator controllers, the character transforms and
			// the crew characters.
			gameData.delayPlayVideo = false;
            gameData.enableMeshRenderCloth.Dispatch(false);

            // Points the dress controller's current character back at its own main controller.
            dressController.mCurCharacterController = dressController.mCharacterController;

            //recover the shadow pos
            if (shadowController != null)
                shadowController.offsetPos = shadowPosRecord;

            //this step should before removing character to avoid lookat error.
		    for(int i = 0; i<characterAnimators.Length;i++)
		    {
		        if (characterAnimators[i] != null)
		        {
		            characterAnimators[i].runtimeAnimatorController = null;
		        }
		    }
            //should destroy other generated Character controller.
		    if (characterControllers != null)
		    {

                // Resets the main character's root to an identity transform, undoing the y of -10
                // or 0 that HideRolesForChangePos and ShowRolesForChangePos set.
                if (characterControllers[0] != null)
		        {
                    characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
                    characterControllers[0].mCharacterRootTrans.localScale = Vector3.one;
                    characterControllers[0].mCharacterRootTrans.localEulerAngles = Vector3.zero;
		        }

		        // Crew characters are created only for this scene, so they are removed by name
		        // through the dress controller.
		        if (characterControllers[1] != null)
		        {
		            dressController.RemoveCharacterController(characterControllers[1].selfCharacterName);
		        }

		        if (characterControllers[2] != null)
		        {
                    dressController.RemoveCharacterController(characterControllers[2].selfCharacterName);
		        }
            }
            
            UnSubscribeFromBackButtonEvent();
            danceSaveFinishSignal.RemoveListener(OnDanceSaveFinish);
            nameButtonSignal.RemoveListener(ProcessNameButtonClick);
            danceStepSignal.RemoveListener(ProcessDanceStepEvent);
            gameData.curDanceShowAnimSignal.RemoveListener(ProcessDanceSkillItemSelectEvent);
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            gameData.checkDesignDanceOverSignal.RemoveListener(CheckDesignDanceOverEvent);

            // Clears the shared dance data only after every handler that reads it has been
            // unsubscribed.
            gameData.ResetDanceData();

			targetAnimController = null;
     		curMusicParent = null;
			environmentParent = null;
			animPlayProcessUI = null;
            designDacneAudio = null;
			
			base.OnUnRegister ();

            // Ends duration tracking with the current lock state. When the scene is locked, the
            // polling coroutine started by name in StartFlurryEvent is stopped first.
            if (StoreData.Instance.IsCurSceneLock)
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
            {
                Debug.LogWarning("test end test end");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            }
        }

        /// <summary>
        /// Reports an app-close event with the lock state whenever the app loses focus.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                var isLock = StoreData.Instance.IsCurSceneLock;
                pluginManager.StartAppCloseFlurry(isLock, mCurSceneId);
            }
        }

        void OnApplicationQuit()
        {
            var isLock = StoreData.Instance.IsCurSceneLock;
            pluginManager.StartAppCloseFlurry(isLock, mCurSceneId);
        }

        /// <summary>
        /// Offers editor-only shortcuts: on OSXEditor, the Y key and the U key raise the rose
        /// effect with 1 and 2. They work only once the main animator exists.
        /// </summary>
        void Update()
        {
            if (characterAnimators == null || characterAnimators[0] == null) return;

            if (Application.platform != RuntimePlatform.OSXEditor) return;

            if (Input.GetKeyDown(KeyCode.Y))
            {
                gameData.showEffectRoseSingal.Dispatch(1);
            }
            if (Input.GetKeyDown(KeyCode.U))
            {
                gameData.showEffectRoseSingal.Dispatch(2);
            }
        }

        /// <summary>
        /// Builds the cast over several frames. It waits one frame, creates and resets the main
        /// character, turns it toward the camera and gives it targetAnimController. It lowers the
        /// shadow to 0.01 above the character and, when a crew group applies, creates its members
        /// in slots 1 and up. It then parks everyone below the stage and waits for the main
        /// character's clothes before starting DesignDance.
        /// </summary>
        IEnumerator InitCharacter()
		{			
			yield return new WaitForEndOfFrame ();
            PlayAllSceneSounds();
            characterControllers = new GameCharacterController[3];
            characterAnimators = new Animator[3];

            characterControllers[0] = dressController.CreateMainCharacter(true);

            dressController.mCharacterRootTrans.localPosition = Vector3.zero;
            dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;

            dressController.mCharacterTrans.localScale = Vector3.one;
            dressController.mCharacterTrans.localPosition = Vector3.zero;
            dressController.mCharacterTrans.localEulerAngles = Vector3.zero;

            characterControllers[0].MakeCharacterFaceToCamera(mMainCamera.transform);
            characterAnimators[0] = characterControllers[0].GetComponent<Animator>();
            characterAnimators[0].runtimeAnimatorController = targetAnimController;
            shadowController = characterControllers[0].GetComponent<GamePlayerShadowController>();
            if (shadowController != null)
            {
                shadowPosRecord = shadowController.offsetPos;
                shadowController.offsetPos = Vector3.up * 0.01f;
            }
            #region Crew Character
            // Crew are created only when curCrewGroupIndex is below Count - 1, so the last group
            // in the list never gets crew. For example, with 4 groups, index 3 creates none and
            // index 1 does.
            if (recordStateModel.curCrewGroupIndex < gameData.crewGroupsList.Count - 1)
            {
                List<CrewRoleData> pCrewRoles = gameData.crewGroupsList[recordStateModel.curCrewGroupIndex];
                for (int i = 0; i < pCrewRoles.Count; i++)
                {
                    DressPersonType pTyp = pCrewRoles[i].isGirl ? DressPersonType.Girl : DressPersonType.Boy;
                    // Role i goes into slot 1 + i, under the name "TempRole_" plus i + 1.
                    // OnUnRegister uses that name to remove it.
                    characterControllers[1 + i] = dressController.CreateNewCharaterTrans("TempRole_" + (i + 1), pTyp, 0);

                    string[] pAssetsArray = pCrewRoles[i].allCloths.ToArray();
                    for (int j = 0; j < pAssetsArray.Length; j++)
                    {
                        characterControllers[1 + i].RequestNewClothByDesign(pAssetsArray[j], false);
                    }
                    // Waits one frame between requesting the clothes and adding the crew-role
                    // component that applies makeup and skin color.
                    yield return new WaitForEndOfFrame();

                    GameCrewRoleController pCrewController = characterControllers[1 + i].gameObject.AddComponent<GameCrewRoleController>();
                    pAssetsArray = pCrewRoles[i].allMakeupTools.ToArray();
                    for (int j = 0; j < pAssetsArray.Length; j++)
                    {
                        pCrewController.SetMakeupData(pAssetsArray[j]);
                    }

                    pCrewController.SetSkinColor(pCrewRoles[i].colorIndex);

                    // Crew animators are loaded from Resources by gender instead of using
                    // targetAnimController.
                    string pAnimName = pCrewRoles[i].isGirl ? "Show/ShowAnimController_girl" : "Show/ShowAnimController_boy";
                    characterAnimators[1 + i] = characterControllers[1 + i].GetComponent<Animator>();
                    characterAnimators[1 + i].runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(pAnimName);
                    GamePlayerShadowController pShadowController = characterControllers[1 + i].GetComponent<GamePlayerShadowController>();
                    if (pShadowController != null)
                    {
                        pShadowController.offsetPos = Vector3.up * 0.01f;
                    }
                }
            }
            #endregion

            // The main character stands at the origin. Crew go to x = -1 and x = +1 at z = -0.9.
            // ProcessDanceSkillItemSelectEvent relies on this: only the character whose x is 0 is
            // treated as the main one.
            characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
            if (characterControllers[1] != null)
                characterControllers[1].mCharacterRootTrans.localPosition = new Vector3(-1f, 0f, -0.9f);
            if (characterControllers[2] != null)
                characterControllers[2].mCharacterRootTrans.localPosition = new Vector3(1f, 0f, -0.9f);
            // Drops every character to y = -10 so they stay out of view until the DesignDance step
            // calls ShowRolesForChangePos.
            HideRolesForChangePos();

            // Polls once per frame until every clothing piece on the main character reports ready.
            while (!characterControllers[0].IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }

            if (dressController.mCharacterTrans != null)
            {
                dressController.mCharacterTrans.gameObject.SetActive(true);
            }
            yield return new WaitForEndOfFrame();
            delayLoadLevelSignal.Dispatch (false);

            // The DesignDance dispatch is handled by ProcessDanceStepEvent, which starts the
            // design phase.
            recordStateModel.SetFirstEnteredScene(GameSceneID.Dance, false);
            danceStepSignal.Dispatch(DanceStep.DesignDance);
		}

        /// <summary>
        /// Maps button-name strings to actions. Unknown names are ignored.
        /// </summary>
        private void ProcessNameButtonClick(string pButtonName)
        {
            switch (pButtonName)
            {
                case "ShowBackToMap":
                    ShowConfirmLeavePopup();
                    break;
                case "ShowConfirmOk":
                    ProcessShowConfirmLeave(true);
                    break;
                case "ShowConfirmClose":
                    ProcessShowConfirmLeave(false);
                    break;

                case "PlayDancePreivew":
                    PlayDancePreview();
                    break;
                case "DanceComplete":
                    // Sets the completed flag before saving. After that, ShowConfirmLeavePopup
                    // returns early and the back button calls OnDanceSaveFinish instead.
                    m_IsDesignDanceCompleted = true;
                    SaveDance();
                    break;
                case "DanceMusicPause":
                    ShowMusicPausePopup();
                    break;
                case "DanceMusicClose":
                    ProcessMusicPopupClose(false);
                    break;
                case "DanceMusicHome":
                    ProcessMusicPopupClose(true);
                    break;
                case "MusicListOpen":
                    HideMusicPausePopup();
                    break;
                default:
                    break;
            }
        }

        #region onbutton click event

        /// <summary>
        /// Is true while the leave-confirmation popup is open. ProcessShowConfirmLeave clears it.
        /// </summary>
        private bool m_PausePopupIsShowing = false;

        /// <summary>
        /// Opens the leave popup only when none is open and the dance is not completed. It first
        /// asks the music popup to close, then pauses the game.
        /// </summary>
        private void ShowConfirmLeavePopup()
        {
            if (m_PausePopupIsShowing || m_IsDesignDanceCompleted)
            {
                return;
            }

            HideMusicPausePopup();

            m_PausePopupIsShowing = true;
            ProcessGamePause(true);
            CreateUIPopup("UIPrefabs/ShowLeaveConfirmPopup");
        }

        public GameObject bottomLeftPoint;
        /// <summary>
        /// Clears the popup flag and unpauses. When leave is true, it also loads the main scene.
        /// </summary>
        private void ProcessShowConfirmLeave(bool leave)
        {
            m_PausePopupIsShowing = false;
            ProcessGamePause(false);
            if (leave)
            {
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
                loadLevelSignal.Dispatch(GameSceneID.MainScene);
            }
        }

        #endregion

        /// <summary>
        /// Acts only on a real change of state: pausing when timeScale is already 0, or resuming
        /// when it is not 0, does nothing. That way the pause signal and the music pause are not
        /// repeated. Resuming always sets timeScale to 1.
        /// </summary>
        private void ProcessGamePause(bool pIsPause)
        {
            if (pIsPause)
            {
                if (Time.timeScale != 0)
                {
                    Time.timeScale = 0;
                    PauseAllSceneSounds(true);
                    gameData.pauseGameSignal.Dispatch(true);
                }
            }
            else
            {
                if (Time.timeScale == 0)
                {
                    Time.timeScale = 1;
                    PauseAllSceneSounds(false);
                    gameData.pauseGameSignal.Dispatch(false);
                }
            }
        }

        /// <summary>
        /// Waits 0.5 s, then for up to 4 s of Time.time for any finger-down. A touch zeroes pTime
        /// and ends the wait early. With no touch, it points the skill tip at bottomLeftPoint, and
        /// the next finger-down hides the tip by dispatching -1.
        /// </summary>
        private IEnumerator ShowSkillItemTipAfterFTUE()
        {
            yield return new WaitForSeconds(0.5f);
            // Time.time does not advance while timeScale is 0, so a pause stretches this 4-second
            // window.
            float pTime = Time.time + 4;
            bool pUseGesture = false;
            System.Action<FingerDownEvent> onFingerDown = (gesture) =>
            {
                pTime = 0;
                pUseGesture = true;
            };
            downGestureSignal.AddOnce(onFingerDown);
            while(pTime > Time.time)
            {
                yield return new WaitForEndOfFrame();
            }
            // Removes only the listener added above.
            downGestureSignal.RemoveListener(onFingerDown);
            if (!pUseGesture)
            {
                gameData.showSkillItemTipByDisSignal.Dispatch(bottomLeftPoint.transform);
                downGestureSignal.AddOnce((gesture) =>
                {
                    gameData.showSkillItemTipSignal.Dispatch(-1);
                });
            }
        }

		/// <summary>
		/// Plays the chosen move, from 0 to 15, on every character. Other indices are ignored after
		/// the popup and preview are closed. From Idle, the "StandbyToDance" state plays. Otherwise
		/// "Blend Tree 0" restarts, unless Blend already holds the chosen index. Then the tip for
		/// the next index is scheduled.
		/// </summary>
		private void ProcessDanceSkillItemSelectEvent(int pAnimIndex)
		{
            HideMusicPausePopup();
            StopDancePreview();
            if (characterAnimators == null)
            {
                return;
            }
            if (pAnimIndex < 0 || pAnimIndex > 15)
            {
                return;
            }
            var pIsFirst = true;
            if (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                //paramate Blend has been chaged. -1 : Idle; 0 ~ 15 Actions.
                characterAnimators[0].SetFloat("Blend", -1);
                pIsFirst = false;
            }
            else if ((int)characterAnimators[0].GetFloat("Blend") == pAnimIndex)
            {
                return;
            }
		    // pIsFirst is true when the main character was not in Idle.
		    var pPlayAnimName = pIsFirst ? "Blend Tree 0" : "StandbyToDance";
		    // The character at x = 0 gets the raw index, and the others get the mapped one. For
		    // example, with danceAnimIndexDic {5: 7}, choosing 5 gives the centre 5 and each side
		    // character 7.
		    var pIsMainCharacter = characterAnimators[0].transform.parent.localPosition.x == 0;
            var pFixAnimIndex = pIsMainCharacter ? pAnimIndex : GetAnimatorAnimIndex(pAnimIndex);

            characterAnimators[0].SetFloat("Blend", pFixAnimIndex);
            characterAnimators[0].Play(pPlayAnimName, 0, 0);

            if (characterAnimators[1] != null)
            {
                pIsMainCharacter = characterAnimators[1].transform.parent.localPosition.x == 0;
                pFixAnimIndex = pIsMainCharacter ? pAnimIndex : GetAnimatorAnimIndex(pAnimIndex);
                characterAnimators[1].SetFloat("Blend", pFixAnimIndex);
                characterAnimators[1].Play(pPlayAnimName, 0, 0);
            }
            if (characterAnimators[2] != null)
            {
                pIsMainCharacter = characterAnimators[2].transform.parent.localPosition.x == 0;
                pFixAnimIndex = pIsMainCharacter ? pAnimIndex : GetAnimatorAnimIndex(pAnimIndex);
                characterAnimators[2].SetFloat("Blend", pFixAnimIndex);
                characterAnimators[2].Play(pPlayAnimName, 0, 0);
            }
            // Hides the current tip and restarts the 8-second countdown for the next one. The next
            // index wraps from 15 back to 0.
            gameData.showSkillItemTipSignal.Dispatch(-1);
            if (showNextSkillTipCoro != null)
            {
                StopCoroutine(showNextSkillTipCoro);
            }
            int pNextIndex = pAnimIndex + 1;
            if (pNextIndex > 15)
            {
                pNextIndex = 0;
            }
            showNextSkillTipCoro = StartCoroutine(ShowNextSkillItemTip(pNextIndex));
        }

        private bool haveEnteredScene = false;
        private Coroutine showNextSkillTipCoro;
        /// <summary>
        /// Waits 8 s, then keeps waiting while the main character is still in "Blend Tree 0".
        /// Unless the design is full, it then shows the tip for pIndex.
        /// </summary>
        private IEnumerator ShowNextSkillItemTip(int pIndex)
        {
            yield return new WaitForSeconds(8);
            while(characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Blend Tree 0"))
            {
                yield return new WaitForEndOfFrame();
            }
            if (gameData.designDanceIsFull)
            {
                yield break;
            }
            gameData.showSkillItemTipSignal.Dispatch(pIndex);
        }

        /// <summary>
        /// Each frame during DesignDance, it sets Blend back to -1 while the main character idles.
        /// The loop ends once the step changes.
        /// </summary>
        private IEnumerator CheckAnimStatus()
        {
            if (characterAnimators == null)
            {
                yield break;
            }

            while (gameData.curDanceStep == DanceStep.DesignDance)
            {
                yield return new WaitForEndOfFrame();

                if (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    characterAnimators[0].SetFloat("Blend", -1);
                }
            }
        }

        /// <summary>
        /// Ignores a repeat of the current step. Only DesignDance has handling here.
        /// </summary>
        private void ProcessDanceStepEvent(DanceStep pStep)
        {
            if (gameData.curDanceStep == pStep ) return;

            gameData.curDanceStep = pStep;
            switch (pStep) {
            case DanceStep.DesignDance:
                    haveEnteredScene = true;
                // After the guide, only the delayed skill tip runs. During the guide, the story
                // dialogs play and the hand tip is held back until they finish.
                if (gameData.isGuideOver(recordStateModel.curGuideIndex))
                    {
                        StartCoroutine(ShowSkillItemTipAfterFTUE());
                    }
                    else
                    {
                        gameData.IsDelayShowHandTip = true;
                        StartCoroutine(ShowStoryForDesignDance());
                    }
                    environmentParent.SetActive(true);
                    gameData.enableMeshRenderCloth.Dispatch(true);
                    // Clears dance item list entries 0 through 7 by sending null for each.
                    for (var i = 0; i < 8; i++)
                    {
                        gameData.setDanceItemListItemDataSignal.Dispatch(i, null);
                    }

                    gameData.checkDesignDanceOverSignal.Dispatch();
                    ResetDanceProgressUI();
                    // Stops the background music and starts it again, so the design phase begins
                    // with the track from its start.
                    StopAllSceneSounds();
                    PlayAllSceneSounds();
                    // During the guide, the camera starts farther back, at z = 6.08, and eases to
                    // the resting pose over 0.8 s. Otherwise it snaps to that pose.
                    if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
                    {
                        mMainCamera.transform.localPosition = new Vector3(0, 1.45f, 6.08f);
                        mMainCamera.transform.localEulerAngles = m_CameraTargetEulerAngles;
                        LeanTween.moveLocal(mMainCamera.gameObject, m_CameraTargetPos, 0.8f).setEase(LeanTweenType.easeOutQuad);
                    }
                    else
                    {
                        mMainCamera.transform.localPosition = m_CameraTargetPos;
                        mMainCamera.transform.localEulerAngles = m_CameraTargetEulerAngles;
                    }
                    // Raises the characters back to y = 0, starts them all in Idle, and starts the
                    // per-frame Blend reset.
                    ShowRolesForChangePos();
                    characterAnimators[0].Play("Idle", 0, 0);
                    if(characterAnimators[1]!=null)
                    {
                        characterAnimators[1].Play("Idle", 0, 0);
                    }
                    if (characterAnimators[2] != null)
                    {
                        characterAnimators[2].Play("Idle", 0, 0);
                    }
                StartCoroutine(CheckAnimStatus());
                break;
            }
		}

        /// <summary>
        /// roles not be seen for change roles' position.
        /// </summary>
        void HideRolesForChangePos()
        {
            var pCurPos = characterControllers[0].mCharacterRootTrans.localPosition;
            pCurPos.y = -10;
            characterControllers[0].mCharacterRootTrans.localPosition = pCurPos;
            if(characterControllers[1] != null)
            {
                pCurPos = characterControllers[1].mCharacterRootTrans.localPosition;
                pCurPos.y = -10;
                characterControllers[1].mCharacterRootTrans.localPosition = pCurPos;
            }
            if (characterControllers[2] != null)
            {
                pCurPos = characterControllers[2].mCharacterRootTrans.localPosition;
                pCurPos.y = -10;
                characterControllers[2].mCharacterRootTrans.localPosition = pCurPos;
            }
        }

        /// <summary>
        /// Undoes HideRolesForChangePos by setting y to 0 on each existing character.
        /// </summary>
        void ShowRolesForChangePos()
        {
            var pCurPos = characterControllers[0].mCharacterRootTrans.localPosition;
            pCurPos.y = 0;
            characterControllers[0].mCharacterRootTrans.localPosition = pCurPos;
            if (characterControllers[1] != null)
            {
                pCurPos = characterControllers[1].mCharacterRootTrans.localPosition;
                pCurPos.y = 0;
                characterControllers[1].mCharacterRootTrans.localPosition = pCurPos;
            }
            if (characterControllers[2] != null)
            {
                pCurPos = characterControllers[2].mCharacterRootTrans.localPosition;
                pCurPos.y = 0;
                characterControllers[2].mCharacterRootTrans.localPosition = pCurPos;
            }
        }

		/// <summary>
		/// Maps a move index through danceAnimIndexDic and falls back to the same index when the
		/// dictionary is null or has no entry. For example, with {3: 9}, 3 gives 9 and 4 gives 4.
		/// </summary>
		private int GetAnimatorAnimIndex(int pIndex)
		{
			if (gameData.danceAnimIndexDic == null) {
				return pIndex;
			}

			if (gameData.danceAnimIndexDic.ContainsKey (pIndex)) {
				return gameData.danceAnimIndexDic [pIndex];
			} else {
				return pIndex;
			}
		}

		/// <summary>
		/// The child of animPlayProcessUI at pIndex is the progress bar for dance slot pIndex, so
		/// it needs at least as many children as designDanceDataArray has entries.
		/// </summary>
		private void SetAnimPlayProgressUI(int pIndex, float pVaule)
		{
			animPlayProcessUI.transform.GetChild (pIndex).GetComponent<Image> ().fillAmount = pVaule;
		}

		#region musics and sounds and sub views

		[SerializeField]
		private GameMusicControl m_MusicControl;
		/// <summary>
		/// Looks up GameMusicControl on this GameObject the first time, when the serialized field
		/// is empty, and caches the result.
		/// </summary>
		private GameMusicControl MusicControl {
			get {
				if (m_MusicControl == null) {
					m_MusicControl = GetComponent<GameMusicControl> ();
				}
				return m_MusicControl;
			}
		}

		private void PlayAllSceneSounds()
		{
            MusicControl.PlayAnimBgMusic();
        }

		private void StopAllSceneSounds()
		{
			MusicControl.StopAnimBgMusic (true);
		}

		private void PauseAllSceneSounds(bool pPause)
		{
			MusicControl.PauseAnimBgMusic (pPause);
		}

		#endregion

		#region BackButton

		/// <summary>
		/// Registers this view with the back-button service. OnUnRegister removes it.
		/// </summary>
		public void SubscribeToBackButtonEvent()
		{
            backButtonService.AddListener(this);
        }

		public void UnSubscribeFromBackButtonEvent()
		{
            backButtonService.RemoveListener(this);
        }

        #endregion

        /// <summary>
        /// A running story dialog consumes the press first: zeroing timeCount closes that dialog
        /// and reports the press as handled. In DesignDance, it opens the leave popup, or finishes
        /// the save once the dance is completed. Every other step returns false.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            bool haveSolve = false;

            if (timeCount > Time.time)
            {
                timeCount = 0;
                return true;
            }
			switch (gameData.curDanceStep) {
			case DanceStep.DesignDance:
                if (!m_IsDesignDanceCompleted)
                {
                    ShowConfirmLeavePopup();
                }
                else
                    OnDanceSaveFinish();
                haveSolve = true;
                break;
            }

			return haveSolve;
		}

        /// <summary>
        /// Returns null when there is no UI parent or no prefab at pPath. Otherwise it instantiates
        /// the prefab under uiParentTrans and zeroes its offsets so it stretches to fill the
        /// parent. The prefab root must carry a RectTransform.
        /// </summary>
        private GameObject CreateUIPopup(string pPath)
        {
            if (uiParentTrans == null) { return null; }

            var pPopup = Resources.Load<GameObject>(pPath);
            if (pPopup == null) { return null; }

            pPopup = GameObject.Instantiate(pPopup);
            pPopup.transform.SetParent(uiParentTrans);
            pPopup.transform.localPosition = Vector3.zero;
            pPopup.transform.localScale = Vector3.one;
            pPopup.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            pPopup.GetComponent<RectTransform>().offsetMax = Vector2.zero;

            return pPopup;
        }

        public Transform uiParentTrans;

        #region Preview Dance

        /// <summary>
        /// Is non-null only while ShowDancePreview runs. Both the coroutine's end and
        /// StopDancePreview clear it.
        /// </summary>
        private Coroutine m_DancePreviewCoroutine;
        [Inject]
        public DanceSaveFinishSignal danceSaveFinishSignal { set; get; }

        /// <summary>
        /// Stops any running preview, sends -1 on the skill-select signal, then plays the designed
        /// dance from the start.
        /// </summary>
        private void PlayDancePreview()
        {
            HideMusicPausePopup();
            StopDancePreview();
            gameData.curDanceSkillSelectSignal.Dispatch(-1);
            m_DancePreviewCoroutine = StartCoroutine(ShowDancePreview());
        }

        /// <summary>
        /// Plays each filled slot in order and skips negative (empty) entries. The character at
        /// array index 0 gets the raw index, and the others get the mapped one. For example, [2,
        /// -1, 5] plays 2, leaves bar 1 at 0, then plays 5.
        /// </summary>
        private IEnumerator ShowDancePreview()
        {
            const int mainCharacterIndex = 0;
            for (var danceIndex = 0; danceIndex < gameData.designDanceDataArray.Length; danceIndex++)
            {
                var mainAnimIndex = gameData.designDanceDataArray[danceIndex];
                if (mainAnimIndex < 0) { continue; }
                var otherAnimIndex = GetAnimatorAnimIndex(mainAnimIndex);
                for (var characterIndex = 0; characterIndex < characterAnimators.Length; characterIndex++)
                {
                    var characterAnimator = characterAnimators[characterIndex];
                    if (characterAnimator == null) { continue; }
                    characterAnimator.SetFloat("Blend", characterIndex == mainCharacterIndex ? mainAnimIndex : otherAnimIndex);
                    characterAnimator.Play("Blend Tree", 0, 0);
                }

                // Waits one frame so the Animator has entered "Blend Tree" before the loop tests
                // its state. The bar then follows normalizedTime until the state ends.
                yield return new WaitForEndOfFrame();

                while (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Blend Tree"))
                {
                    SetAnimPlayProgressUI(danceIndex, characterAnimators[0].GetCurrentAnimatorStateInfo(0).normalizedTime);
                    yield return new WaitForEndOfFrame();
                }
            }

            ResetDanceProgressUI();

            m_DancePreviewCoroutine = null;
        }

        /// <summary>
        /// Resets the bars even when no preview is running.
        /// </summary>
        private void StopDancePreview()
        {
            if (m_DancePreviewCoroutine != null)
            {
                StopCoroutine(m_DancePreviewCoroutine);
                m_DancePreviewCoroutine = null;
            }

            ResetDanceProgressUI();
        }

        private void ResetDanceProgressUI()
        {
            for (var danceIndex = 0; danceIndex < gameData.designDanceDataArray.Length; danceIndex++)
            {
                SetAnimPlayProgressUI(danceIndex, 0);
            }
        }

        #endregion

        #region SaveDance

        [SerializeField]
        private DesignDanceSaveView m_DanceSave;

        /// <summary>
        /// Set by the "DanceComplete" button. It blocks the leave popup and sends the back button
        /// to OnDanceSaveFinish.
        /// </summary>
        private bool m_IsDesignDanceCompleted = false;
        /// <summary>
        /// Makes OnDanceSaveFinish run only once, whether the save signal or the back button calls
        /// it first.
        /// </summary>
        private bool m_IsDesignDanceSaveFinished = false;

        /// <summary>
        /// Closes the popup, stops the preview and hands off to m_DanceSave. Completion comes back
        /// through danceSaveFinishSignal to OnDanceSaveFinish.
        /// </summary>
        private void SaveDance()
        {
            HideMusicPausePopup();
            StopDancePreview();
            m_DanceSave.SaveDance();
        }

        private int m_OriginStarNum;

        /// <summary>
        /// Stores the design, awards a star and leaves the scene. With an origin of 1, a current of
        /// 1 and a max of 3, the star count becomes 2, which is below max, so MakeUp loads. With an
        /// origin of 2, it becomes 3, so the main scene loads. A current count already above the
        /// origin is left as it is.
        /// </summary>
        private void OnDanceSaveFinish()
        {
            if (m_IsDesignDanceSaveFinished)
            {
                return;
            }

            m_IsDesignDanceSaveFinished = true;
            if (!mainController.GuideOver)
            {
                recordStateModel.curGuideIndex = 2;
                pluginManager.LogEvent("First_Time_Flow_2b_Dance_Completed");
                pluginManager.LogEvent("First_Time_Flow_19_complete_play_scene_for_2nd_star", "scene", "Dance");
            }
            // Copies the array, so later changes to designDanceDataArray do not reach the saved
            // list.
            recordStateModel.designDanceStepDataList = new List<int>(gameData.designDanceDataArray);

            if (recordStateModel.currentStar < recordStateModel.maxStar && recordStateModel.currentStar <= m_OriginStarNum)
            {
                recordStateModel.currentStar = m_OriginStarNum + 1;
            }
            gameData.AddCompleteScene(GameSceneID.Dance);
            if (recordStateModel.currentStar < recordStateModel.maxStar)
            {
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
                loadLevelSignal.Dispatch(GameSceneID.MakeUp);
            }
            else
            {
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
                loadLevelSignal.Dispatch(GameSceneID.MainScene);
            }
        }

		#endregion

		#region seen story scripts

		[SerializeField]
		private StoryDialogData[] m_DialogDatas;

		/// <summary>
		/// Each entry holds a dialog object, the side it slides in from, and a localization key for
		/// its text.
		/// </summary>
		[System.Serializable]
		class StoryDialogData
		{
			public GameObject dialogGo;
			public bool isLeft;
			public string dialogText = string.Empty;
		}

		public GameObject bgShield;
		public GameObject bgButton;
		/// <summary>
		/// Hides the shield and tap catcher. It puts each dialog at x = -1200 or +1200 according to
		/// isLeft, and scales its "TextParent" to zero so ShowDialogUI can pop it in.
		/// </summary>
		void InitDialogUIs()
		{
			bgShield.SetActive (false);
            bgButton.SetActive(false);
            foreach (StoryDialogData data in m_DialogDatas)
			{
                Transform pRectTransform = data.dialogGo.transform;
                Vector3 pVector = pRectTransform.localPosition;
                pVector.x = data.isLeft ? -1200 : 1200;
                pRectTransform.localPosition = pVector;
                pRectTransform.FindNode("TextParent", true).localScale = Vector3.zero;
			}
		}

		/// <summary>
		/// Raises the shield, and after 0.8 s slides each dialog to x = -300 or +300 over 0.3 s,
		/// then waits for its text to finish. Once all are done, it slides them back off screen and
		/// releases the held hand tip.
		/// </summary>
		IEnumerator ShowStoryForDesignDance()
		{            
            GameObject lastDialogGo = null;
            bgShield.SetActive(true);
			yield return new WaitForSeconds (0.8f);
			float moveTime = 0.3f;
			foreach (StoryDialogData data in m_DialogDatas)
			{
				LeanTween.moveLocalX(data.dialogGo, (data.isLeft ? -300f : 300f), moveTime);
				yield return new WaitForSeconds (moveTime);
				// Yielding on the nested coroutine makes each dialog wait until the previous one
				// is fully dismissed.
				yield return StartCoroutine (ShowDialogUI (data.dialogGo, GameLocalization.Get(data.dialogText)));
                lastDialogGo = data.dialogGo;
			}
            bgShield.SetActive(false);
            foreach (StoryDialogData data in m_DialogDatas)
			{
				LeanTween.moveLocalX(data.dialogGo, (data.isLeft ? -1200f : 1200f), moveTime);
			}
            gameData.IsDelayShowHandTip = false;
        }

		/// <summary>
		/// Pops in the text's grandparent, then allows 8 s after a 0.4 s delay. A tap on bgButton
		/// or the back button ends the wait early by zeroing timeCount. The hand tip appears once,
		/// when 4 s remain.
		/// </summary>
		IEnumerator ShowDialogUI(GameObject pDialogUI, string pContent)
		{
            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
			Text pText = pDialogUI.GetComponentInChildren<Text>();
			pText.text = pContent;
			LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
			yield return new WaitForSeconds (0.4f);
			timeCount = Time.time + 8;
			bgButton.SetActive(true);

			bgButton.GetComponent<Button>().onClick.AddListener(() =>
																	{
                                                                        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
                                                                        timeCount = 0;
				
			});
			Transform pTip = null;
			// The hand tip is the first child of the "TipHandParent" node, searched recursively.
			pTip = pDialogUI.transform.FindNode("TipHandParent", true).GetChild(0);
			bool pShowed = false;
			while(timeCount > Time.time)
			{
				if(pShowed == false && timeCount < Time.time + 4)
				{
					if (pTip != null)
					{
						pShowed = true;
						pTip.gameObject.SetActive(true);
					}
				}

				yield return new WaitForEndOfFrame();
			}

			if (pTip != null)
			{
                pTip.gameObject.SetActive (false);
			}
			// Removes the tap listener so the listeners added by later dialogs do not stack.
			bgButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
            bgButton.SetActive(false);
			LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
			yield return new WaitForSeconds (0.3f);
		}

		#endregion

        #region going scene flurry

        /// <summary>
        /// Waits for the scene transition to finish, then records the entry and starts duration
        /// tracking with the lock state. For a locked scene, it also starts waitSceneUnlock by
        /// name, which is what allows OnUnRegister to stop it by name.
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
        /// Polls the lock every frame and notifies the plugin manager once when it clears.
        /// </summary>
        IEnumerator waitSceneUnlock()
        {
            while (StoreData.Instance.IsCurSceneLock)
            {
                yield return new WaitForEndOfFrame();
            }
            pluginManager.ChangeCurSceneDurationFlurry();
        }

        #endregion

        #region Bg

        /// <summary>
        /// Runs one time: it unsubscribes itself on the first call, then stops the background
        /// music. The scene id is not used.
        /// </summary>
        private void PlayEnd(GameSceneID pSceneId)
		{
			gameData.endSceneSignal.RemoveListener (PlayEnd);
			StopAllSceneSounds ();
		}

        #endregion

        #region 显示设置UI

        [SerializeField]
        private GameObject m_MusicPauseButton;
        /// <summary>
        /// Is non-null while a music-pause popup with a TallenorUIPopupView is open. It is set in
        /// ShowMusicPausePopup and cleared in ProcessMusicPopupClose.
        /// </summary>
        private TallenorUIPopupView m_MusicPausePopup;

        /// <summary>
        /// Returns without effect when the popup is already open or its prefab cannot be created.
        /// </summary>
        private void ShowMusicPausePopup()
        {
            if(m_MusicPausePopup != null) { return; }

            var pPopup = CreateUIPopup("UIPrefabs/DanceMusicPauseUIPrefab");
            if (pPopup == null) { return; }

            m_MusicPausePopup = pPopup.GetComponent<TallenorUIPopupView>();
            // The game pauses only when the prefab has a TallenorUIPopupView. Otherwise the popup
            // exists but no pause occurs.
            if (m_MusicPausePopup != null)
            {
                ShowMusicPauseButton(false);
                ProcessGamePause(true);
            }
        }

        /// <summary>
        /// Does nothing when no music popup is open. Otherwise it raises the "DanceMusicClose" name
        /// on handleNameButtonSignal.
        /// </summary>
        private void HideMusicPausePopup()
        {
            if (m_MusicPausePopup == null) { return; }
            handleNameButtonSignal.Dispatch("DanceMusicClose");
        }

        /// <summary>
        /// Cancels earlier tweens on the button, then scales it over 0.1 s while ignoring
        /// timeScale, because it changes while the game is paused. Raycasts turn off at once when
        /// hiding and come back only after the grow finishes.
        /// </summary>
        void ShowMusicPauseButton(bool show)
        {
            var pImage = m_MusicPauseButton.GetComponent<Image>();
            if (!show) { pImage.raycastTarget = false; }
            LeanTween.cancel(m_MusicPauseButton);
            LeanTween.scale(m_MusicPauseButton, show ? Vector3.one : Vector3.zero, 0.1f).setIgnoreTimeScale(true).onComplete = () =>
            {
                if (show) { pImage.raycastTarget = true; }
            };
        }

		/// <summary>
		/// Clears the popup reference first. For that reason, the HideMusicPausePopup call inside
		/// ShowConfirmLeavePopup does nothing. On leave, the game stays paused because
		/// ProcessGamePause(true) is a no-op at timeScale 0. Otherwise the game resumes.
		/// </summary>
		private void ProcessMusicPopupClose(bool leave)
        {
            if (m_MusicPausePopup == null) { return; }
            m_MusicPausePopup = null;
            ShowMusicPauseButton(true);

            if (leave)
            {
                ShowConfirmLeavePopup();
            }
            else
            {
                ProcessGamePause(false);
            }
        }

        [Inject]
        public GameMusicListHoldSignal musicListHoldSignal { set; get; }
        [Inject]
        public HandleCommonNameButtonSignal handleNameButtonSignal { set; get; }
        #endregion
        /// <summary>
        /// Starts a preview only in the DesignStage step and only for item names containing the
        /// lowercase text "music".
        /// </summary>
        private void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            if (pStep != DanceStep.DesignStage || string.IsNullOrEmpty(pName) || pName.Contains("music") == false) { return; }
            PlayDancePreview();
        }

        /// <summary>
        /// Closes the music popup whenever the design-over check fires, including the dispatch made
        /// on entering DesignDance.
        /// </summary>
        private void CheckDesignDanceOverEvent()
        {
            HideMusicPausePopup();
        }

    }
}
