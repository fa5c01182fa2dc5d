/*
 * Runs the dance show scene: it sets up the camera, UI and counters when registered, routes named
 * UI button presses and gesture events to step changes, scene loads and popups, and undoes all of
 * it when unregistered. Each listener added in OnRegister has a matching RemoveListener in
 * OnUnRegister, so the two lists must be edited together. Progress is driven by dispatching
 * DanceStep values on danceStepSignal, and gameData.curDanceStep tells the per-frame win-pose loop
 * and the teardown code how far the show got. The voting flow runs as chained coroutines:
 * ShowVotingJudgeUI plays two timed judge lines, then sends "VotingPlayButton" through the same
 * button path a real press uses.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.mediation.impl;

using P31;
using P31.ActionScheduler;
using TabTale;
using DG.Tweening;

using TabTale.SongSelector;

using UnityEngine.UI;
namespace TabTale.Zenmenia
{
    public partial class GameShowSceneManager : GameView, IBackButtonListener
    {
        public GameObject homeButton;
        public GameObject closeDesignStageTipButton;
        public GameObject touchParticleParent;
        public GameObject exploresionParticle;
        /// <summary>
        /// Found in OnRegister as the Camera on touchParticleParent or one of its parents.
        /// </summary>
        Camera uiCamera;
        GameObject curTouchParticle;
        bool createTouch;
        float pFactor;
        /// <summary>
        /// Set once the player confirms leaving through ProcessShowConfirmLeave.
        /// </summary>
        bool isEndGame;
        bool isExchangePos;
        Transform curDragRoleTrans;
        Vector3 hitPointPos;
        Vector3 hitPointOffset;
        Vector3 recordDragPos;
        bool showTimeCount;
        bool canPauseGame;
        int curShowTimes = -1;
        int curCompleteTimes = -1;

        /// <summary>
        /// These [Inject] properties are filled by the injection framework before OnRegister runs,
        /// so OnRegister can use all of them at once.
        /// </summary>
        [Inject]
        public GamePlayerDressController dressController { get; set; }
        [Inject]
        public GameMainController mainController { get; set; }
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GamePluginManager pluginManager { get; set; }
        [Inject]
        public ProcessDanceStepSignal danceStepSignal { get; set; }
        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }
        [Inject]
        public IModalityManager modalityManager { get; set; }
        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }
        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }
        [Inject]
        public IBackButtonService backButtonService { get; set; }
        [Inject]
        public HandleCommonNameButtonSignal handleNameButtonSignal { get; set; }
        [Inject]
        public TapGestureSignal tapGestureSignal { get; set; }
        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }
        [Inject]
        public TallenorAssetsManager tallenorAssetsManager { get; set; }
        [Inject]
        public DownEventSignal downGestureSignal { get; set; }

        /// <summary>
        /// Its events go to onTipsClose for as long as the view is registered.
        /// </summary>
        [Inject]
        public OnPopupClosedSingnal onPopupCloseSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            // A saved design replaces the default steps only when it has at least as many entries
            // as the default array. With 6 default slots and 6 saved values, the saved list is
            // copied in; an empty saved list leaves the defaults in place.
            List<int> pLastData = recordStateModel.designDanceStepDataList;
            if (pLastData.Count >= gameData.designDanceDataArray.Length)
            {
                gameData.designDanceDataArray = pLastData.ToArray();
            }
            tipHandEffect.SetActive(false);

            soundManager.StopSoundLayer(SoundLayer.Music);

            // Dispatched with true while the scene builds; what it delays is handled by the
            // listener.
            delayLoadLevelSignal.Dispatch(true);

            mMainCamera = Camera.main;

            // Fixed camera pose for the show stage, set on every registration so a pose left by an
            // earlier scene does not carry over.
            mMainCamera.transform.localPosition = new Vector3(-1.25f, 3.6f, 12.37f);
            mMainCamera.transform.localEulerAngles = new Vector3(10, 180, 0);
            mMainCamera.transform.localScale = Vector3.one;

            grayVotingShieldBg.SetActive(false);
            // Parks the judge panel off screen to the left at x = -1200 with both children scaled
            // to zero, which is the start point ShowVotingJudgeUI slides in from.
            Vector3 pPos = votingJudgeUIParent.transform.localPosition;
            pPos.x = -1200;
            votingJudgeUIParent.transform.localPosition = pPos;
            votingJudgeUIParent.transform.GetChild(0).localScale = Vector3.zero;
            votingJudgeUIParent.transform.GetChild(1).localScale = Vector3.zero;

            HideSelectRoleEffect();

            // If the music layer is muted, the animated background music is stopped too, so it
            // does not play past the mute.
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                MusicControl.StopAnimBgMusic(true);
            }

            // The combo and perfect counters restart at zero on both the label and gameData, so
            // the UI and the data agree from the first tap.
            combooText = CombooPanel.GetComponentInChildren<Text>();
            combooText.text = "0";
            gameData.CombooNum = 0;
            perfectText = PerfectPanel.GetComponentInChildren<Text>();
            perfectText.text = "0";
            gameData.PerfectNum = 0;
            CombooPanel.SetActive(false);
            PerfectPanel.SetActive(false);

            // Every AddListener in this block must have a matching RemoveListener in OnUnRegister;
            // a missing one would keep calling this view after it is torn down.
            gameData.showVideoPopupSignal.AddListener(onVoteVideoStart);
            gameData.popupVideoPlayEndSignal.AddListener(onVoteVideoFinished);

            tapGestureSignal.AddListener(ProcessTapGesture);
            gameData.processRecordVideoSignal.AddListener(ProcessRecordVideoEvent);
            nameButtonSignal.AddListener(ProcessNameButtonClick);
            danceStepSignal.AddListener(ProcessDanceStepEvent);
            gameData.curDanceShowAnimSignal.AddListener(ProcessDanceSkillItemSelectEvent);
            gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);

            gameData.mShowSceneMiniGameClickSignal.AddListener(OnButtonClick);
            gameData.mTrainMissSignal.AddListener(OnButtonMiss);
            gameData.mClickPerfectSignal.AddListener(OnClickPerfect);
            onPopupCloseSignal.AddListener(onTipsClose);
            gameData.OnCloseSelectEffectSignal.AddListener(OnSelectEffectPopupClose);

            // Each visit to the scene starts with a fresh record-video object and fresh lists of
            // used reward and purchase items.
            gameData.curRecordVideoData = new RecordVideoData();
            SubscribeToBackButtonEvent();

            InitDialogUIs();
            // Character setup runs as a coroutine, so the character fields may still be unset
            // during the first frames; Update guards against this.
            StartCoroutine(InitCharacter());
            closeDesignStageTipButton.SetActive(false);
            gameData.listUsedRvItems = new List<string>();
            gameData.listUsedIapItems = new List<string>();
            gameData.fansNum = 0;
            gameData.endSceneSignal.AddListener(PlayEnd);
            // The home button stays hidden (scale zero) for the first two shows.
            if (recordStateModel.showTimes < 2)
            {
                homeButton.transform.localScale = Vector3.zero;
            }
            if (mainController.GuideOver == false)
            {
                HideMusicPauseButton();
            }

            uiCamera = touchParticleParent.GetComponentInParent<Camera>();
            CurDanceAnimNum = 0;
            // Counts only the step entries that are zero or higher; for [2, -1, 0, 5]
            // CurDanceAnimNum becomes 3.
            for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                {
                    continue;
                }
                CurDanceAnimNum++;
            }
            SetProgress(0);
            // Starts the progress bar at zero with its panel at local y 120.
            ProgressPanel.transform.SetLocal_Y(120f);
            // The key makes this analytics event fire only once, on the run where
            // ShowCompleteTimes is 1.
            if (recordStateModel.ShowCompleteTimes == 1 && recordStateModel.HasKey("Show2_record_Flurry") == false)
            {
                pluginManager.LogEvent("First_Time_Flow_21_show2_start");
                recordStateModel.SetData("Show2_record_Flurry", true);
            }
        }

        /// <summary>
        /// Called through endSceneSignal when the scene ends. It removes itself first, so one
        /// subscription triggers it only once.
        /// </summary>
        private void PlayEnd(GameSceneID pSceneId)
        {
            gameData.endSceneSignal.RemoveListener(PlayEnd);
            mainController.HideTipDialogUI();
            handleNameButtonSignal.Dispatch("DesignStagePopupClose");
            // This only reports the total (stored fans plus this session's fans) to the
            // leaderboard; the stored value itself is updated in OnUnRegister.
            if (haveCompleteDance)
            {
                int pLastFansValue = recordStateModel.fansValue + gameData.fansNum;
                mainController.SetLeaderboardScore("leaderboard_fame_factor", pLastFansValue);

                // Only the third and fourth completed shows refresh league rank data; any other
                // count does nothing here.
                switch (recordStateModel.ShowCompleteTimes)
                {
                    case 3:
                        mainController.RefreshRankDataByLeagueThree();
                        break;
                    case 4:
                        mainController.RefreshRankDataByLeagueFour();
                        break;
                }
            }

            MusicControl.StopAnimBgMusic(true);
        }

        /// <summary>
        /// Tears down the scene in a fixed order: it records the fans, restores shared controller
        /// state, resets the characters, works out whether the show finished, and then removes the
        /// listeners.
        /// </summary>
        protected override void OnUnRegister()
        {
            // Removes every listener on the shared down-gesture signal, including one-shot ones
            // from the tip coroutines that never fired.
            downGestureSignal.RemoveAllListeners();

            // Fans from this session are added to the saved total only when a dance was completed.
            if (haveCompleteDance)
            {
                recordStateModel.fansValue += gameData.fansNum;
            }

            gameData.delayPlayVideo = false;
            gameData.enableMeshRenderCloth.Dispatch(false);
            // Points the dress controller back at the main character, because this scene may have
            // switched it to another character.
            dressController.mCurCharacterController = dressController.mCharacterController;

            if (shadowController != null)
            {
                shadowController.offsetPos = shadowPosRecord;
            }

            for (int i = 0; i < characterAnimators.Length; i++)
            {
                if (characterAnimators[i] != null)
                {
                    // Unhooking each animator controller stops show animations from playing on
                    // characters that outlive the scene.
                    characterAnimators[i].runtimeAnimatorController = null;
                }
            }
            if (characterControllers != null)
            {
                // Slot 0 is the main character and is only reset to the origin. Slots 1 and 2 are
                // companions, removed from the dress controller by name.
                if (characterControllers[0] != null)
                {
                    characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
                    characterControllers[0].mCharacterRootTrans.localScale = Vector3.one;
                    characterControllers[0].mCharacterRootTrans.localEulerAngles = Vector3.zero;
                }
                if (characterControllers[1] != null)
                {
                    dressController.RemoveCharacterController(characterControllers[1].selfCharacterName);
                }
                if (characterControllers[2] != null)
                {
                    dressController.RemoveCharacterController(characterControllers[2].selfCharacterName);
                }
            }
            // The step reached decides whether the show counts as finished: Start, None,
            // DesignStage and DesignDance count as unfinished, and any later step counts as
            // finished. Start also reports the show-scene duration event.
            switch (gameData.curDanceStep)
            {
                case DanceStep.Start:
                    gameData.showSceneFinished = false;
                    pluginManager.ShowSceneEndDurationFlurry("Show_Scene", true);
                    break;

                case DanceStep.None:
                case DanceStep.DesignStage:
                case DanceStep.DesignDance:
                    gameData.showSceneFinished = false;
                    break;

                default:
                    gameData.showSceneFinished = true;
                    break;
            }
            gameData.isLimitShowScene = false;

            if (isProcessVotingFlurry)
            {
                isProcessVotingFlurry = false;
            }

            if (haveEnteredScene)
            {
                // After more than one show and at least one completed show, star progress and
                // per-scene completion state are cleared.
                if (recordStateModel.showTimes > 1 && recordStateModel.ShowCompleteTimes >= 1)
                {
                    recordStateModel.currentStar = 0;
                    gameData.lastStarCount = recordStateModel.currentStar;
                    gameData.ClearAllHaveCompleteScene();
                    recordStateModel.ClearEnterSceneStarNums();
                }

                ProcessResetFlurry();

                int pEntryNum = recordStateModel.HasKey("ShowEntryNum") ? recordStateModel.GetInt("ShowEntryNum") : 0;
                recordStateModel.SetData("ShowEntryNum", pEntryNum);
            }
            pluginManager.ShowSceneEndDurationFlurry("Show", false);
            UnSubscribeFromBackButtonEvent();
            gameData.isLimitShowScene = false;
            tapGestureSignal.RemoveListener(ProcessTapGesture);
            gameData.processRecordVideoSignal.RemoveListener(ProcessRecordVideoEvent);
            nameButtonSignal.RemoveListener(ProcessNameButtonClick);
            danceStepSignal.RemoveListener(ProcessDanceStepEvent);
            gameData.curDanceShowAnimSignal.RemoveListener(ProcessDanceSkillItemSelectEvent);
            gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
            gameData.showVideoPopupSignal.RemoveListener(onVoteVideoStart);
            gameData.popupVideoPlayEndSignal.RemoveListener(onVoteVideoFinished);
            gameData.ResetDanceData();
            gameData.mShowSceneMiniGameClickSignal.RemoveListener(OnButtonClick);
            gameData.mTrainMissSignal.RemoveListener(OnButtonMiss);
            gameData.mClickPerfectSignal.RemoveListener(OnClickPerfect);
            onPopupCloseSignal.RemoveListener(onTipsClose);
            gameData.OnCloseSelectEffectSignal.RemoveListener(OnSelectEffectPopupClose);
            targetAnimController = null;
            curCurtainParent = null;
            cameraAnimParent = null;
            environmentParent = null;
            animPlayProcessUI = null;
            pauseButton = null;
            tipEffect = null;
            roseParticle = null;
            designDacneAudio = null;
            // The step goes back to None last, after the switch above has read it.
            gameData.curDanceStep = DanceStep.None;
            base.OnUnRegister();
        }

        void Update()
        {
            // Character setup finishes later in a coroutine, so this returns until the main
            // animator exists; it also keeps the index-0 reads below from failing.
            if (characterAnimators == null || characterAnimators[0] == null)
            {
                return;
            }

            if (gameData.curDanceStep == DanceStep.ShowFinalScore || gameData.curDanceStep == DanceStep.Finished)
            {
                // On the score and finished steps, each of the three characters has its own timer.
                // When its timer has passed and it is standing in WinStandby, the next check is
                // set 1.6 to 1.9 seconds ahead, and with a 40% chance (value above 0.6) it plays
                // the win blend tree with Blend 0, 1 or 2. The int overload of Random.Range leaves
                // out 3.
                if (animTime < Time.time)
                {
                    if (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("WinStandby"))
                    {
                        animTime = Time.time + UnityEngine.Random.Range(1.6f, 1.9f);
                        if (UnityEngine.Random.value > 0.6f)
                        {
                            int pRandom = (int)UnityEngine.Random.Range(0, 3);
                            characterAnimators[0].SetFloat("Blend", pRandom);
                            characterAnimators[0].Play("Blend Tree Win Pose", 0, 0f);
                        }
                    }
                }

                // Slots 1 and 2 may be empty when there is only one dancer, so they are
                // null-checked; slot 0 was checked at the top.
                if (animTimeLeft < Time.time)
                {
                    if (characterAnimators[1] != null)
                    {
                        if (characterAnimators[1].GetCurrentAnimatorStateInfo(0).IsName("WinStandby"))
                        {
                            animTimeLeft = Time.time + UnityEngine.Random.Range(1.6f, 1.9f);
                            if (UnityEngine.Random.value > 0.6f)
                            {
                                int pRandom = (int)UnityEngine.Random.Range(0, 3);
                                characterAnimators[1].SetFloat("Blend", pRandom);
                                characterAnimators[1].Play("Blend Tree Win Pose", 0, 0f);
                            }
                        }
                    }
                }

                if (animTimeRight < Time.time)
                {
                    if (characterAnimators[2] != null)
                    {
                        if (characterAnimators[2].GetCurrentAnimatorStateInfo(0).IsName("WinStandby"))
                        {
                            animTimeRight = Time.time + UnityEngine.Random.Range(1.6f, 1.9f);
                            if (UnityEngine.Random.value > 0.6f)
                            {
                                int pRandom = (int)UnityEngine.Random.Range(0, 3);
                                characterAnimators[2].SetFloat("Blend", pRandom);
                                characterAnimators[2].Play("Blend Tree Win Pose", 0, 0f);
                            }
                        }
                    }
                }
            }

            // The debug keys below only work in the macOS editor: T jumps to the final score, and
            // Y and U send the rose effect with values 1 and 2.
            if (Application.platform != RuntimePlatform.OSXEditor)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                danceStepSignal.Dispatch(DanceStep.ShowFinalScore);
            }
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
        /// Receives button names as plain strings from nameButtonSignal; a name with no case here
        /// is ignored.
        /// </summary>
        private void ProcessNameButtonClick(string pButtonName)
        {
            switch (pButtonName)
            {
                case "ShowBackToMap":
                    CreateUIPopup("UIPrefabs/ShowLeaveConfirmPopup");

                    break;
                case "SwitchToDesignStage":
                    // Ignored while the camera animation plays, so the step cannot change
                    // mid-animation.
                    if (isCameraAnimPlaying)
                    {
                        return;
                    }
                    danceStepSignal.Dispatch(DanceStep.DesignStage);
                    break;
                case "SwitchToDesignDance":
                    // The key makes the stage-design analytics event fire only on the first time
                    // it happens.
                    if (recordStateModel.HasKey("Record_DesignStage_Flurry") == false)
                    {
                        pluginManager.LogEvent("First_Time_Flow_22_show2_complete_stage_design");
                        recordStateModel.SetData("Record_DesignStage_Flurry", true);
                    }
                    danceStepSignal.Dispatch(DanceStep.DesignDance);
                    gameData.hideFeedTipHandSignal.Dispatch(0);
                    break;
                case "SwitchToPlayDance":
                    StartCoroutine(ShowSkillPopup());
                    break;
                // Close and Next do the same work: reset the judge UI, send the rose effect with
                // value 2, then go to the main scene after any rate-us popup.
                case "ShowFinalScoreClose":
                    ResetVotingJudgeUI();
                    gameData.showEffectRoseSingal.Dispatch(2);
                    StartCoroutine(PrepareToPlayEnd());
                    break;
                case "ShowFinalScoreNext":
                    gameData.showEffectRoseSingal.Dispatch(2);
                    ResetVotingJudgeUI();
                    StartCoroutine(PrepareToPlayEnd());
                    break;
                case "ShowFinalScoreReplay":
                    gameData.showEffectRoseSingal.Dispatch(2);
                    ResetVotingJudgeUI();
                    danceStepSignal.Dispatch(DanceStep.DesignDance);
                    break;
                case "ViewVideoClose":
                    danceStepSignal.Dispatch(DanceStep.ViewVideo);
                    break;
                case "VideoBack":
                    environmentParent.SetActive(true);
                    break;
                case "DancePause":
                    ProcessGamePause(true);
                    break;
                case "ShowPauseClose":
                    ProcessGamePause(false);
                    break;
                case "ShowPauseHome":
                    CreateUIPopup("UIPrefabs/ShowLeaveConfirmPopup");
                    break;
                case "ShowLimitClose":
                    gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
                    loadLevelSignal.Dispatch(GameSceneID.MainScene);
                    break;
                case "LimitGoScene":
                    // Candidate scenes are the purchased ones plus four that are always offered,
                    // so the list holds 4 to 7 entries. Random.Range with ints leaves out Count,
                    // so every index can be picked. With no purchases, one of Dress, MakeUp,
                    // TrainingRoom and HairSalon is chosen.
                    List<GameSceneID> pSceneIdList = new List<GameSceneID>();
                    if (StoreData.Instance.IsPurchased(GameProductID.Clinic))
                    {
                        pSceneIdList.Add(GameSceneID.Clinic);
                    }
                    if (StoreData.Instance.IsPurchased(GameProductID.Photo))
                    {
                        pSceneIdList.Add(GameSceneID.PhotoStudio);
                    }
                    if (StoreData.Instance.IsPurchased(GameProductID.Spa))
                    {
                        pSceneIdList.Add(GameSceneID.Spa);
                    }
                    pSceneIdList.Add(GameSceneID.Dress);
                    pSceneIdList.Add(GameSceneID.MakeUp);
                    pSceneIdList.Add(GameSceneID.TrainingRoom);
                    pSceneIdList.Add(GameSceneID.HairSalon);

                    int pRandomId = UnityEngine.Random.Range(0, pSceneIdList.Count);
                    gameData.ClickEnteySceneType = EnteySceneClickType.From_Done_Click;
                    loadLevelSignal.Dispatch(pSceneIdList[pRandomId]);
                    break;
                case "LimitGoStore":
                    gameData.LimitShowSceneProductId = GameProductID.UltimateDance;
                    gameData.isLimitShowScene = true;
                    GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                    break;
                case "ShowConfirmOk":
                    ProcessShowConfirmLeave();
                    break;
                case "ShowConfirmClose":
                    ProcessShowConfirmStay();
                    break;
                case "VotingPlayButton":
                    // While the guide is not over, the first vote also logs two analytics events,
                    // delays video play and shows a vote-video tip.
                    if (gameData.isGuideOver(recordStateModel.curGuideIndex) == false)
                    {
                        pluginManager.LogEvent("First_Time_Flow_9_Vote_For_Other_Impression");
                        gameData.delayPlayVideo = true;
                        StartCoroutine(ShowVoteVideoTip(string.Empty, true));
                        pluginManager.LogEvent("First_Time_Flow_10_Voting_Started");
                    }
                    // The environment is hidden while the vote video plays; the "VideoBack" case
                    // shows it again.
                    environmentParent.SetActive(false);
                    ResetVotingJudgeUI();
                    gameData.showVideoPopupSignal.Dispatch(null);
                    StopActivityBgMusic();
                    break;
                case "VotingStartPlayButton":
                    gameData.playPopupVideoSignal.Dispatch(null);
                    StopActivityBgMusic();
                    break;
                case "VotingClosePopup":
                    if (gameData.isGuideOver(recordStateModel.curGuideIndex) == false)
                    {
                        pluginManager.LogEvent("First_Time_Flow_Voting_Video_Completed");
                    }
                    else if(recordStateModel.ShowCompleteTimes == 2)
                    {
                        pluginManager.LogEvent("First_Time_Flow_25_complete_voting2");
                    }

                    // showTimeCount makes the countdown to the final score start only once, even
                    // if the voting popup is closed more than once.
                    if (showTimeCount == false)
                    {
                        showTimeCount = true;
                        StartCoroutine(StartTimeCountToFinalScore());
                        PlayActivityBgMusic();
                    }
                    break;
                case "VotingFinishedToScore":
                    // Invoke calls the method by name after 0.8 seconds, so renaming
                    // ProcessDelayToFinalScoreStep would break this without a compile error.
                    Invoke("ProcessDelayToFinalScoreStep", 0.8f);
                    break;
                case "MusicPause":
                    SwitchMusicPauseButtonStatus();
                    break;
                case "Image_musicPlugin":
                    mainController.ShowPopup("UIPrefabs/ShowMusicSongsPopup");
                    break;
            }
        }
        /// <summary>
        /// Holds the return to the main scene while a rate-us popup is open. It only waits when
        /// ShowRateUs returns true, and then polls each frame until no modal is left.
        /// </summary>
        IEnumerator PrepareToPlayEnd()
        {
            if (mainController.ShowRateUs())
            {
                yield return new WaitForSeconds(0.1f); //wait for this popup to be added.
                while (modalityManager.IsModalPresent)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
            loadLevelSignal.Dispatch(GameSceneID.MainScene);
        }
        /// <summary>
        /// Both voting button handlers only log analytics, and only while the guide is not over.
        /// </summary>
        public void ClickVotingCloseButton()
        {
            if (gameData.isGuideOver(recordStateModel.curGuideIndex) == false)
            {
                pluginManager.LogEvent("First_Time_Flow_Voting_Video_Click_X");
            }
        }
        public void ClickVotingReplayButton()
        {
            if (gameData.isGuideOver(recordStateModel.curGuideIndex) == false)
            {
                pluginManager.LogEvent("First_Time_Flow_Voting_Video_Click_Restart");
            }
        }
        private void ProcessShowConfirmLeave()
        {
            // The game is unpaused before the scene load is dispatched, so the pause does not
            // remain when leaving.
            ProcessGamePause(false);

            gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
            loadLevelSignal.Dispatch(GameSceneID.MainScene);
            isEndGame = true;
        }
        private void ProcessShowConfirmStay()
        {
            ProcessGamePause(false);
        }
        /// <summary>
        /// Background music stops while the vote video plays and starts again when the video ends.
        /// </summary>
        void onVoteVideoStart(RecordVideoData videoData)
        {
            StopActivityBgMusic();
        }

        void onVoteVideoFinished()
        {
            PlayActivityBgMusic();

        }

        /// <summary>
        /// Waits up to 4 seconds for any touch; without one it points at the skill items and hides
        /// that tip on the next touch.
        /// </summary>
        IEnumerator ShowSkillItemTipAfterFTUE()
        {
            // The touch wait starts after a half-second delay.
            yield return new WaitForSeconds(0.5f);
            float pTime = Time.time + 4f;
            bool pUseGesture = false;
            // A touch sets the deadline to zero, which ends the wait loop on its next check and
            // marks that the player responded.
            System.Action<FingerDownEvent> onFingerDown = (gesture) =>
            {
                pTime = 0;
                pUseGesture = true;
            };
            downGestureSignal.AddOnce(onFingerDown);
            while (pTime > Time.time)
            {
                yield return new WaitForEndOfFrame();
            }
            // The one-shot listener is removed here in case no touch fired it, so a later touch
            // cannot reach this coroutine's closure.
            downGestureSignal.RemoveListener(onFingerDown);
            if (pUseGesture == false)
            {
                gameData.showSkillItemTipByDisSignal.Dispatch(bottomLeftPoint.transform);
                // A second one-shot listener sends -1 on the next touch.
                downGestureSignal.AddOnce((gesture) =>
                {
                    gameData.showSkillItemTipSignal.Dispatch(-1);
                });

            }
        }
        /// <summary>
        /// Moves every present character's root down to local y = -10 to hide it during a position
        /// change; ShowRolesForChangePos puts them back at y = 0. Slot 0 must exist because it is
        /// not null-checked.
        /// </summary>
        void HideRolesForChangePos()
        {
            Vector3 pLocalPos = characterControllers[0].mCharacterRootTrans.localPosition;
            pLocalPos.y = -10f;
            characterControllers[0].mCharacterRootTrans.localPosition = pLocalPos;
            if (characterControllers[1] != null)
            {
                pLocalPos = characterControllers[1].mCharacterRootTrans.localPosition;
                pLocalPos.y = -10f;
                characterControllers[1].mCharacterRootTrans.localPosition = pLocalPos;
            }
            if (characterControllers[2] != null)
            {
                pLocalPos = characterControllers[2].mCharacterRootTrans.localPosition;
                pLocalPos.y = -10f;
                characterControllers[2].mCharacterRootTrans.localPosition = pLocalPos;
            }
        }
        void ShowRolesForChangePos()
        {
            Vector3 pLocalPos = characterControllers[0].mCharacterRootTrans.localPosition;
            pLocalPos.y = 0f;
            characterControllers[0].mCharacterRootTrans.localPosition = pLocalPos;
            if (characterControllers[1] != null)
            {
                pLocalPos = characterControllers[1].mCharacterRootTrans.localPosition;
                pLocalPos.y = 0f;
                characterControllers[1].mCharacterRootTrans.localPosition = pLocalPos;
            }
            if (characterControllers[2] != null)
            {
                pLocalPos = characterControllers[2].mCharacterRootTrans.localPosition;
                pLocalPos.y = 0f;
                characterControllers[2].mCharacterRootTrans.localPosition = pLocalPos;
            }
        }
        /// <summary>
        /// Puts the judge panel at local (0, -400, 0) and hides its first child; the second child's
        /// scale is left as it is.
        /// </summary>
        void ResetVotingJudgeUI()
        {
            grayVotingShieldBg.SetActive(false);
            votingJudgeUIParent.transform.localPosition = Vector3.down * 400;
            votingJudgeUIParent.transform.GetChild(0).localScale = Vector3.zero;
        }
        /// <summary>
        /// Runs the scripted judge intro. The panel slides from x = -1200 to 0 in 0.3 seconds,
        /// shows two localized lines one after the other, each waiting for a tap or up to 8
        /// seconds, slides back out, and then starts voting by sending "VotingPlayButton" through
        /// the normal button path.
        /// </summary>
        IEnumerator ShowVotingJudgeUI()
        {
            Vector3 pPos = votingJudgeUIParent.transform.localPosition;
            pPos.x = -1200;
            votingJudgeUIParent.transform.localPosition = pPos;
            votingJudgeUIParent.transform.localScale = Vector3.one;
            votingJudgeUIParent.transform.GetChild(0).localScale = Vector3.zero;
            votingJudgeUIParent.transform.GetChild(1).localScale = Vector3.zero;
            grayVotingShieldBg.SetActive(true);
            // Each wait matches the 0.3-second tween before it, so the next step only begins after
            // the panel has finished moving.
            LeanTween.moveLocalX(votingJudgeUIParent, 0, 0.3f);
            yield return new WaitForSeconds(0.3f);
            yield return StartCoroutine(JudgeButtonClicked(GameLocalization.Get("txt_tutorial_10_1_judge"), 8.0f));
            yield return StartCoroutine(JudgeButtonClicked(GameLocalization.Get("txt_tutorial_10_2_judge"), 8.0f));
            LeanTween.moveLocalX(votingJudgeUIParent, -1200, 0.3f);
            yield return new WaitForSeconds(0.3f);
            nameButtonSignal.Dispatch("VotingPlayButton");
        }
        /// <summary>
        /// Shows one judge line and waits for a tap or the timeout. It pops in with an overshoot
        /// ease, waits 0.4 seconds for the tween, then waits on timeCount, which a tap sets to
        /// zero. The full run takes about 0.8 seconds plus the wait.
        /// </summary>
        IEnumerator JudgeButtonClicked(string pContent, float pTimeAutoClose = 4f)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);
            Text pText = votingJudgeUIParent.transform.GetChild(0).GetComponentInChildren<Text>();
            pText.text = pContent;
            LeanTween.scale(pText.transform.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.4f);
            timeCount = Time.time + pTimeAutoClose;
            bool pTipShowed = false;
            System.Action<FingerDownEvent> onFingerDown = (gesture) =>
            {
                soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
                timeCount = 0f;
            };
            downGestureSignal.AddOnce(onFingerDown);
            while (timeCount > Time.time)
            {
                // The hand hint appears once less than 4 seconds are left. With an 8-second
                // timeout it shows about 4 seconds in; with the 4-second default it shows on the
                // first frame.
                if (!pTipShowed && timeCount < Time.time + 4)
                {
                    pTipShowed = true;
                    tipHandEffect.SetActive(true);
                }

                yield return new WaitForEndOfFrame();
            }
            // Removes the listener added above, also when no tap triggered it.
            downGestureSignal.RemoveListener(onFingerDown);
            // The hint is hidden and the line scales out whether the wait ended by a tap or by
            // timeout.
            tipHandEffect.SetActive(false);
            LeanTween.scale(pText.transform.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.4f);
        }
    }
}
