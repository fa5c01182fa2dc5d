/*
 * Runs the game's cover page: it plays the cover music, builds and dresses the player character
 * and a crew of companion characters, loops their idle blend animations, and answers the
 * cover-page buttons. Setup runs in order: OnRegister, then Start, then the InitCharacter
 * coroutine, which waits for clothes to load and then runs CreateCrew; only CreateCrew's end sets
 * playStatus to Play and enables button handling. Scene-entry, duration and close analytics are
 * reported through pluginManager. A scripted intro cutscene with mentor and player dialog can be
 * started from the buttons; finishing it or skipping it stores 1 under intronStepKey and loads the
 * main scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TabTale;
using strange.extensions.signal.impl;
using Object = UnityEngine.Object;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Carries a bool; this view dispatches it only once, with false, from OnUnRegister.
    /// </summary>
    public class ShowOrHideMoreAppsSignal : Signal<bool>
    {

    }

	public class GameCoverPageManager : GameView, IBackButtonListener
    {
        /// <summary>
        /// Gates ProcessNameButtonClick: None while characters are still loading, Play once
        /// CreateCrew has finished, and Intro from the start of StartIntroStep.
        /// </summary>
        private enum PlayStatus
        {
            None,
            Play,
            Intro,
        }
        private PlayStatus playStatus = PlayStatus.None;

        [UnityEngine.SerializeField]
        private GameObject loadingObj;

        public RuntimeAnimatorController targetAnimatorController;

        /// <summary>
        /// Allocated once by CreateCrew and sized to the crew list, then reused by PlayAnimation to
        /// drive each crew Animator.
        /// </summary>
        private GameCharacterController[] crewCharacterControl;
        public RuntimeAnimatorController mGirlAnimController;
        public RuntimeAnimatorController mBoyAnimController;

        Transform mSceneRootTrans;
        /// <summary>
        /// Animator of the main character; PlayAnimation, StartIntroStep and ShowPlayerDialog all
        /// drive it.
        /// </summary>
        Animator charaterAnimator;
        Transform mCharacterTrans;
        /// <summary>
        /// Sent with every scene-entry, duration and close event; it never changes from CoverPage
        /// in this class.
        /// </summary>
        GameSceneID mCurSceneId = GameSceneID.CoverPage;
        GameCharacterController characterController;
        bool characterActiveStatus = false;
        public GameObject gameCenterButton;

        #region	Injected Members
        [Inject]
        public PsdkSessionStartSignal psdkSessionStartSignal { get; set; }

        [Inject]
        public ShowOrHideMoreAppsSignal moreAppsSignal{ get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GameMainController gameMainController { get; set; }

        [Inject]
        public BackButtonService backButtonService { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }

        [Inject]
        public DownEventSignal downGestureSignal { get; set; }
        #endregion

        protected override void OnRegister()
        {
            base.OnRegister();
            // The loading overlay stays up until CreateCrew has placed every character.
            loadingObj.SetActive(true);
            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.CoverBgMusic, SoundLayer.Music, true);
            // Registration here is undone in OnUnRegister; both the back-button listener and the
            // name-button listener must be removed there.
            SubscribeToBackButtonEvent();
            nameButtonSignal.AddListener(ProcessNameButtonClick);

            // Switched on here and switched off again by InitIntroUIs at the end of Start.
            introStepParent.SetActive(true);
        }

        protected override void Start()
        {
            base.Start();

            // The Game Center button is hidden by zero scale, not deactivated, so
            // TryResumeGameCenterButton can bring it back later by setting its scale to one.
            if(!recordStateModel.HasKey(gameMainController.AgeGatePopupKey) || !gameMainController.IsAgeGateAllowed)
            {
                gameCenterButton.transform.localScale = Vector3.zero;
            }
            else
                gameMainController.ProcessAuthenticateGameCenter();

            // Runs alongside StartFlurryEvent; InitIntroUIs runs at once and does not wait for
            // either coroutine.
            StartCoroutine(InitCharacter());


            StartCoroutine(StartFlurryEvent());

            InitIntroUIs();
        }

        void OnApplicationFocus( bool focus ) 
        {
            if(!focus) 
            {
                // Only losing focus reports a close; regaining focus reports nothing.
                pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
            }
        }

        void OnApplicationQuit() 
        {
            pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
        }

        IEnumerator StartFlurryEvent()
        {
            // Entry analytics wait until the scene transition has finished.
            while(!gameMainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            pluginManager.SceneEntryRecord(mCurSceneId, StoreData.Instance.IsCurSceneLock);
            pluginManager.StartSceneEntryFlurry (StoreData.Instance.IsCurSceneLock, mCurSceneId);

            if (StoreData.Instance.IsCurSceneLock) 
            {
                pluginManager.StartCurSceneDurationFlurry (mCurSceneId, true);
                // Started by name because OnUnRegister stops it with
                // StopCoroutine("waitSceneUnlock"), and Unity stops coroutines by name only when
                // they were started by name.
                StartCoroutine ("waitSceneUnlock");
            }
            else
            {
                pluginManager.StartCurSceneDurationFlurry (mCurSceneId, false);
            }
        }

		IEnumerator InitCharacter()
		{
            // The local position set on the next lines is overwritten straight after by the fixed
            // cover-page pose.
            characterController = dressController.CreateMainCharacter(true);
            dressController.mCurCharacterController = characterController;
            mCharacterTrans = characterController.transform;
            mCharacterTrans.localPosition = Vector3.one;
            charaterAnimator = mCharacterTrans.GetComponent<Animator>();

            charaterAnimator.runtimeAnimatorController = targetAnimatorController;
            mCharacterTrans.transform.localPosition = new Vector3(0,-1.1f,-3.7f);
            mCharacterTrans.transform.localEulerAngles = new Vector3(0,180,0);
            mCharacterTrans.transform.localScale = new Vector3(1.3f,1.3f,1.3f);
            // Moving the parent to y = -1000 keeps the character out of view while its clothes
            // load; CreateCrew moves the parent back to the origin when everything is ready.
            mCharacterTrans.parent.localPosition = new Vector3(0,-1000,0);

			while(!characterController.IsAllClothReady)
			{
				yield return new WaitForEndOfFrame();
			}

            // The age gate popup appears only after the main character and the whole crew are
            // built.
            yield return StartCoroutine(CreateCrew());

            
            gameMainController.ShowAgeGatePopup();
		}

        private IEnumerator CreateCrew()
        {
            // With, for example, six groups, index 5 or higher gives an empty crew, while index 2
            // picks group 2.
            if(recordStateModel.curCrewGroupIndex >= gameData.crewGroupsList.Count - 1) pCrewRoles = new List<CrewRoleData>();
            else pCrewRoles = gameData.crewGroupsList[recordStateModel.curCrewGroupIndex];

            // Only the first call allocates, so the array keeps the length of the crew list seen
            // on that first call.
            if(crewCharacterControl == null)
            {
                crewCharacterControl = new GameCharacterController[pCrewRoles.Count];
            }

            for(int i = 0; i < pCrewRoles.Count; i ++)
            {
                DressPersonType type  = DressPersonType.none;

                // Girls map to enum value 1 and everyone else to 2. The girl animator below is
                // chosen only when DressPersonType.tallenor equals that value 1.
                type =  (DressPersonType)((pCrewRoles[i].isGirl)? 1 : 2);

                // Names are 1-based, so the first companion is "TempRole_1".
                crewCharacterControl[i] = dressController.CreateNewCharaterTrans("TempRole_" + (i + 1),type,0);
                var pAssetsArray = pCrewRoles[i].allCloths.ToArray();
                for(int j = 0; j < pAssetsArray.Length; j ++)
                {
                    crewCharacterControl[i].RequestNewClothByDesign(pAssetsArray[j]);
                }

                var pCrewController = crewCharacterControl[i].gameObject.AddComponent<GameCrewRoleController>();
                var anim = crewCharacterControl[i].GetComponent<Animator>();

                if (type == DressPersonType.tallenor) 
                {
                    anim.runtimeAnimatorController = mGirlAnimController;
                }
                else
                {
                    anim.runtimeAnimatorController = mBoyAnimController;
                }

                // Each companion is dressed at y = -1000, out of view, and moved into place only
                // after the loop.
                crewCharacterControl[i].transform.position = new Vector3(-1.2f, -1000f, -2.7f);
                // Two frames pass after the clothes requests before rotation, scale and makeup are
                // applied.
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();

                crewCharacterControl[i].transform.localEulerAngles = new Vector3(0,180f,0f);

                crewCharacterControl[i].transform.localScale = Vector3.one * 1.5f;

                pAssetsArray = pCrewRoles[i].allMakeupTools.ToArray();
                for(int j = 0; j < pAssetsArray.Length; j ++)
                {
                    pCrewController.SetMakeupData(pAssetsArray[j]);
                }

                // Waits until every requested cloth for this companion reports ready before the
                // next companion is created.
                while(!crewCharacterControl[i].IsAllClothReady)
                {
                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForEndOfFrame();

                var colorcontrol = crewCharacterControl[i].gameObject.AddComponent<CharacterColorControl>();

                // curCrewSkinColorIndex needs at least as many entries as the crew list, or this
                // indexing fails.
                pCrewController.SetSkinColor(recordStateModel.curCrewSkinColorIndex[i]);
            }

            // Index 0 goes to x = -1.5 and every other index goes to x = 1.5, so a third companion
            // would share the second one's spot.
            for(int i = 0; i < pCrewRoles.Count; i ++)
            {
                if(i == 0)
                    crewCharacterControl[i].transform.position = new Vector3(-1.5f, -1.1f, -2.7f);
                else
                crewCharacterControl[i].transform.position = new Vector3(1.5f, -1.1f, -2.7f);
            }

            mCharacterTrans.parent.localPosition = new Vector3(0,0,0);

            // Re-assigned after the crew loop, so the main character is the current controller
            // when the page becomes playable.
            dressController.mCurCharacterController = characterController;

            // Kept in playAnimCoro so OnUnRegister and StartIntroStep can stop the loop.
            playAnimCoro = StartCoroutine(PlayAnimation());

            loadingObj.SetActive(false);

            playStatus = PlayStatus.Play;
        }

        IEnumerator waitSceneUnlock()
        {
            // Polled once per frame; the duration event switches once the lock clears.
            while (StoreData.Instance.IsCurSceneLock) 
            {
                yield return new WaitForEndOfFrame();
            }
            pluginManager.ChangeCurSceneDurationFlurry ();
        }

        protected override void OnUnRegister()
        {
            // Null when the view goes away before CreateCrew has finished.
            if(playAnimCoro != null)
            {
                StopCoroutine(playAnimCoro);
            }
            UnSubscribeFromBackButtonEvent();
            moreAppsSignal.Dispatch(false);
            // The lock flag passed here must match the flag used when the duration event started
            // in StartFlurryEvent.
            if(StoreData.Instance.IsCurSceneLock)
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
			nameButtonSignal.RemoveListener(ProcessNameButtonClick);
			targetAnimatorController = null;
            mCharacterTrans = null;

            base.OnUnRegister();
        }

		private void ProcessNameButtonClick(string pName)
		{
            // Clicks that arrive while characters are still loading are dropped.
            if(playStatus != PlayStatus.Play && playStatus != PlayStatus.Intro)
            {
                return;
            }

			switch (pName) 
			{
                case "AgeGateOK":
                    // TryResumeGameCenterButton runs 0.1 seconds later, not at once.
                    Invoke("TryResumeGameCenterButton", 0.1f);
                    break;
                case "GameCenterButton":

                    gameMainController.ShowLeaderboard();
                    break;

                case "GameIntroButton":
                    StartCoroutine(StartIntroStep());
                    break;

                case "CoverPageStart":

                    gameData.GamePlayStarted = true;
                    psdkSessionStartSignal.Dispatch();

                    // intronStepKey is 0 until the intro is finished or skipped; at 0 the first
                    // Start press plays the intro, and after that it goes straight to the main
                    // scene.
                    if(recordStateModel.GetInt(intronStepKey) < 1)
                    {
                        StartCoroutine(StartIntroStep());
                    }
                    else
                    {
                        loadLevelSignal.Dispatch(GameSceneID.MainScene);
                    }
					break;

                case "SkipIntro":
                    {
                        // The completion event is logged only the first time; later skips only
                        // store 1 again.
                        if(recordStateModel.GetInt(intronStepKey) < 1)
                        {
                            pluginManager.LogEvent("First_Time_Flow_0_Intro_Completed");
                        }
                        recordStateModel.SetData(intronStepKey, 1);
                        loadLevelSignal.Dispatch(GameSceneID.MainScene);
                    }
                    break;
			}
		}

        private void TryResumeGameCenterButton()
        {
            // Logs the stored age, then one of two age-bracket events chosen by IsAgeGateAllowed.
            pluginManager.LogEvent("Age", "Age", recordStateModel.GetInt(gameMainController.AgeGateAgeKey).ToString());
            var pTargetName = gameMainController.IsAgeGateAllowed ? "Age_more_than_13" : "Age_less_than_or_equal_13";
            pluginManager.LogEvent(pTargetName);
            if(gameMainController.IsAgeGateAllowed)
            {
                gameCenterButton.transform.localScale = Vector3.one;
                gameMainController.ProcessAuthenticateGameCenter();
            }
        }


        //------------------for android back----------------
        public void SubscribeToBackButtonEvent()
        {   
            backButtonService.AddListener(this);
        }

        public void UnSubscribeFromBackButtonEvent()
        {
            backButtonService.RemoveListener(this);
        }

        /// <summary>
        /// Shared with ProcessTimeCount: it holds the end time of the current dialog wait, and
        /// setting it to 0 ends that wait.
        /// </summary>
        float timeCount;
        public bool HandleBackButtonPress()
        {
            // During an intro dialog wait, timeCount is still in the future, so a back press ends
            // the wait like a tap and does not quit. The method returns true on every path.
            if(timeCount > Time.time)
            {
                timeCount = 0;
                return true;
            }

            // On other platforms a back press outside a dialog wait does nothing but still returns
            // true.
            if(Application.platform == RuntimePlatform.Android)
            {
                pluginManager.LogEvent("CoverPage", "Clicks", "Andriod_BackButton");
                Application.Quit();
            }
            return true;
        }
        //------------------for android back----------------

        private IEnumerator PlayAnimation()
        {
            while(true)
            {
                // The int overload of Random.Range excludes the upper bound, so Blend is 1, 2 or
                // 3.
                int random = UnityEngine.Random.Range(1,4);
                charaterAnimator.SetFloat("Blend",random);
                charaterAnimator.Play("Blend Tree",0,0);
                // Every crew member gets the same Blend value and restart as the main character,
                // so they move in step.
                if(pCrewRoles.Count > 0)
                {
                    for(int i = 0; i < pCrewRoles.Count;i ++)
                    {
                        crewCharacterControl[i].GetComponent<Animator>().SetFloat("Blend",random);
                        crewCharacterControl[i].GetComponent<Animator>().Play("Blend Tree",0,0);
                    }
                }
                // Only the main character's state is checked; the next round starts when its
                // animator leaves "Blend Tree", plus one more frame.
                while(charaterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Blend Tree"))
                {
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitForEndOfFrame();
            }

        }




        #region 教学部分

        /// <summary>
        /// Holds 0 until the intro is completed or skipped, then 1; InitIntroUIs writes the 0 when
        /// the key is missing.
        /// </summary>
        string intronStepKey = "intronStepKey";

        public GameObject introButton;          // 教学按钮
        public GameObject introStepParent;      // 教学UI的总父物体
        public Camera introCamera;              // 教学UI对应的特殊摄像机
        public GameObject menterUIParent;       // 啵啵的对话框UI父物体
        public GameObject dancerUIParent;       // 玩家的对话框UI父物体
        public UnityEngine.UI.Button bgButton;  // 背景按钮，教学开始时开启（防止新手UI下的误点击）
        public GameObject loadingUI;            // 教学进度的Loading
        /// <summary>
        /// Set by CreateCrew; null until then.
        /// </summary>
        Coroutine playAnimCoro;
        /// <summary>
        /// Assigned in CreateCrew and read by PlayAnimation, which relies on it matching
        /// crewCharacterControl.
        /// </summary>
        List<CrewRoleData> pCrewRoles;          // 当前的小伙伴数据
        AudioSource introAudio;                 // 教学过程中的背景音乐

        public GameObject skipButton;           // 跳过教学的按钮

        void InitIntroUIs()
        {
            if(!recordStateModel.HasKey(intronStepKey))
            {
                recordStateModel.SetData(intronStepKey, 0);
            }

            // The intro button shows only after the intro has been completed or skipped once, so
            // it replays the intro.
            var pShowIntro = recordStateModel.GetInt(intronStepKey) > 0;
            // 开启关闭教学按钮
            introButton.SetActive(pShowIntro);

            // 关闭跳过按钮
            skipButton.transform.localScale = Vector3.zero;

            // 教学游戏提示文字关闭
            menterUIParent.transform.localPosition = Vector3.right * 65;
            // Only the text part of the mentor panel is hidden here, while the whole player panel
            // is scaled to zero on the next line.
            menterUIParent.transform.FindChild("TextParent").localScale = Vector3.zero;

            dancerUIParent.transform.localScale = Vector3.zero;

            // 关闭教学UI总父物体
            introStepParent.SetActive(false);
            // 关闭教学Loading界面
            loadingUI.SetActive(false);

            // Reuses an AudioSource already on the intro camera and adds one only when none
            // exists.
            introAudio = introCamera.GetComponent<AudioSource>();
            if(introAudio == null)
            {
                introAudio = introCamera.gameObject.AddComponent<AudioSource>();
            }
            // With playOnAwake off, the clip plays only through PlayIntroBgMusic.
            introAudio.playOnAwake = false;

            var pClips = new string[5]
            { 
                "Sounds/theatre_dance_music_01", 
                "Sounds/theatre_dance_music_02",
                "Sounds/theatre_dance_music_03",
                "Sounds/theatre_dance_music_04",
                "Sounds/theatre_dance_music_05"
            };

            // One of the five tracks is loaded for each page visit and used for the whole intro.
            var pTargetClip = Resources.Load<AudioClip>(pClips.GetRandomItem());
            introAudio.clip = pTargetClip;
            introAudio.volume = 1;
        }

        // 开始教学
        IEnumerator StartIntroStep()
        {
            // Turning on the background button blocks clicks on the UI behind the intro.
            bgButton.enabled = true;
            // Logs the start event only before the first completion; a replay from the intro
            // button logs nothing.
            if(recordStateModel.GetInt(intronStepKey) < 1)
            {
                pluginManager.LogEvent("First_Time_Flow_0_Intro_Started");
            }
            // 打开教学相关UI
            loadingUI.SetActive(true);
            introStepParent.SetActive(true);

            // 关掉当前音乐
            soundManager.StopSoundLayer(SoundLayer.Music);
            // Setting Intro keeps ProcessNameButtonClick accepting clicks, so the skip button
            // works during the cutscene.
            playStatus = PlayStatus.Intro;
            // 主Scene的摄像机方向
            Camera.main.transform.localEulerAngles = Vector3.up * 180;

            // 调整玩家角色的位置参数
            charaterAnimator.transform.localPosition = new Vector3(-0.28f, 1000.01f, -1.12f);
            // The intro scene sits near y = 1000, apart from the cover-page spot near y = -1.1.
            charaterAnimator.transform.localEulerAngles = new Vector3(0, -7.440186f, 0);
            charaterAnimator.transform.localScale = Vector3.one*1.4f;
            // Intro摄像机的初始位置以及方向
            introCamera.transform.localPosition = new Vector3(-2.18f, 2.390015f, 6.15f);
            // Starting camera pose; the LeanTween calls later move it to its final framing over 2
            // seconds.
            introCamera.transform.localEulerAngles = new Vector3(11.23709f, 160.2887f, -2.048065f);

            // 创建其他四位小朋友的模型，并调整位置
            var pCrewDatas = new List<CrewRoleData>()
                {
                    gameData.crewGroupsList[0][0],
                    gameData.crewGroupsList[5][0],
                    gameData.crewGroupsList[4][0],
                    gameData.crewGroupsList[3][0]
                };

            // Fixed length 4 matches the four crew entries above; the list needs crewGroupsList to
            // have at least six groups, each with a first entry.
            GameCharacterController[] pCrewControllers = new GameCharacterController[4];
            Animator[] pCrewAnimators = new Animator[4];
            for(int i = 0; i < pCrewDatas.Count; i ++)
            {
                var pTyp = (DressPersonType)((pCrewDatas[i].isGirl)? 1 : 2);

                // Names are 0-based here ("IntroTempRole_0"), unlike the 1-based "TempRole_"
                // names.
                pCrewControllers[i] = dressController.CreateNewCharaterTrans("IntroTempRole_" + i, pTyp, 0);
                var pAssetsArray = pCrewDatas[i].allCloths.ToArray();
                for(int j = 0; j < pAssetsArray.Length; j ++)
                    pCrewControllers[i].RequestNewClothByDesign(pAssetsArray[j]);
                
                yield return new WaitForEndOfFrame();
                // 设置皮肤和妆容
                var pCrewController = pCrewControllers[i].gameObject.AddComponent<GameCrewRoleController>();
                pAssetsArray = pCrewDatas[i].allMakeupTools.ToArray();
                for(int j = 0; j < pAssetsArray.Length; j ++)
                {
                    pCrewController.SetMakeupData(pAssetsArray[j]);
                }
                // Skin color comes from the crew data itself, not from recordStateModel as in
                // CreateCrew.
                pCrewController.SetSkinColor(pCrewDatas[i].colorIndex);

                // 设置动画组件，并创建对应的动画播放组件
                var pAnimName = pCrewDatas[i].isGirl ? "IntroAnimController_girl" : "IntroAnimController_boy";
                pCrewAnimators[i] = pCrewControllers[i].GetComponent<Animator>();
                pCrewAnimators[i].runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(pAnimName);

                var pShadowController = pCrewControllers[i].GetComponent<GamePlayerShadowController>();
                // The shadow offset is set only when the character has a shadow controller.
                if(pShadowController != null)
                {
                    pShadowController.offsetPos = Vector3.up * 0.01f;
                }
            }

            // 调整小朋友位置和方向
            pCrewControllers[0].mCharacterRootTrans.localPosition = new Vector3(-1.73f, 1000.01f, -4.08f);
            pCrewControllers[0].mCharacterRootTrans.localEulerAngles = new Vector3(0, 13.28432f, 0);
            pCrewControllers[0].mCharacterRootTrans.localScale = Vector3.one * 1.3f;

            pCrewControllers[1].mCharacterRootTrans.localPosition = new Vector3(-1.42f, 1000.01f, -11.4f);
            pCrewControllers[1].mCharacterRootTrans.localEulerAngles = new Vector3(0, 31.26041f, 0);
            pCrewControllers[1].mCharacterRootTrans.localScale = Vector3.one * 1.2f;

            pCrewControllers[2].mCharacterRootTrans.localPosition = new Vector3(-1.44f, 1000.01f, -4.61f);
            pCrewControllers[2].mCharacterRootTrans.localEulerAngles = new Vector3(0, 10.95039f, 0);
            pCrewControllers[2].mCharacterRootTrans.localScale = Vector3.one * 1.3f;

            pCrewControllers[3].mCharacterRootTrans.localPosition = new Vector3(-0.46f, 1000.01f, -10.77f);
            pCrewControllers[3].mCharacterRootTrans.localEulerAngles = new Vector3(0, -91.43442f, 0);
            pCrewControllers[3].mCharacterRootTrans.localScale = Vector3.one * 1.2f;


            // 创建NPC啵啵的模型
            var pMentorCharacter = dressController.CreateNewCharaterTrans("MentorCharacter", DressPersonType.tallenor, 0);
            var pMentorDress = gameData.GetMentorDressInfo;
            for(int i = 0; i < pMentorDress.Length; i ++)
            {
                pMentorCharacter.RequestNewClothByDesign(pMentorDress[i]);
            }

            // 调整啵啵的位置，动画控制
            pMentorCharacter.mCharacterRootTrans.localPosition = new Vector3(2.38f, 999.65f, 1.38f);
            pMentorCharacter.mCharacterRootTrans.localEulerAngles = new Vector3(-9.704651f, -26.3743f, 0.3042299f);
            pMentorCharacter.mCharacterRootTrans.localScale = Vector3.one * 1.2f;
            var pMentorAnimator = pMentorCharacter.GetComponent<Animator>();
            // The mentor uses the same controller as the main character, so it has the "New State
            // 0" and "Speak2" states played later.
            pMentorAnimator.runtimeAnimatorController = targetAnimatorController;

            // 待模型全部创建完毕
            while(!pMentorCharacter.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }


            // 停止原CharacterRole的动作
            if(playAnimCoro != null)
            {
                // Stopping the idle loop keeps it from restarting "Blend Tree" over the intro
                // animations that follow.
                StopCoroutine(playAnimCoro);
                yield return new WaitForEndOfFrame();
            }

            // NPC啵出现动作
            pMentorAnimator.Play("New State 0");
            charaterAnimator.Play("Idle");
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(1);


            loadingUI.SetActive(false);


            // 小朋友到位，并播放对应动作
            pCrewAnimators[0].Play("Idle0", 0, 0);
            pCrewAnimators[3].Play("Speak", 0, 0);

            // (5)摄像机释放 
            LeanTween.moveLocal(introCamera.gameObject, new Vector3(-0.59f, 1.29f, 2.88f), 2f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateLocal(introCamera.gameObject, new Vector3(7.405845f, 168.5388f, -0.9932556f), 2f).setEase(LeanTweenType.easeInOutQuad);

            // 播放音乐，未出现字幕时背景音乐保持之前状态，
            soundManager.PlaySound(new List<string>(){"street"}, SoundLayer.Main, true);
            PlayIntroBgMusic();
            // The dance starts at normalized time 0.44444445 instead of the beginning.
            charaterAnimator.Play("IntroDance", 0, 0.44444445f);
            yield return new WaitForSeconds(4);

            // (6)啵啵出现
            LeanTween.moveLocal(pMentorCharacter.mCharacterRootTrans.gameObject, new Vector3(0.14f, 999.65f, 1.38f), 0.3f);
            yield return new WaitForSeconds(0.3f);

            // (7)开启跳过功能（跳过会直接进入MainScene）
            skipButton.transform.localScale = Vector3.one;
            // 降低背景音乐音量
            ChangeIntroMusicVolme(0.70f);

            // (8) 啵啵教学内容
            // （8.1）调用对应啵啵动作和音效，开启文字提示的动画，并循环检测必要时间或者点击屏幕
            yield return StartCoroutine(ShowMentorDialog(pMentorAnimator, GameLocalization.Get("txt_intro_1_mentor")));
            // （8.2） 玩家剧情和对话
            yield return StartCoroutine(ShowPlayerDialog(GameLocalization.Get("txt_intro_2_player")));
            yield return StartCoroutine(ShowMentorDialog(pMentorAnimator, GameLocalization.Get("txt_intro_3_mentor")));
            yield return StartCoroutine(ShowPlayerDialog(GameLocalization.Get("txt_intro_4_player")));
            yield return StartCoroutine(ShowMentorDialog(pMentorAnimator, GameLocalization.Get("txt_intro_5_mentor")));
            yield return StartCoroutine(ShowPlayerDialog(GameLocalization.Get("txt_intro_6_player")));
            yield return new WaitForSeconds(0.3f);

            // (9) 跳转至MainScene
            if(recordStateModel.GetInt(intronStepKey) < 1)
            {
                pluginManager.LogEvent("First_Time_Flow_0_Intro_Completed");
            }
            recordStateModel.SetData(intronStepKey, 1);
            loadLevelSignal.Dispatch(GameSceneID.MainScene);
        }

        IEnumerator ProcessTimeCount(float pTime, GameObject pTip = null)
        {
            // 添加监听处理，当玩家点击时直接结束等待
            System.Action<FingerDownEvent> onFingerDown = (gesture) =>
                {
                    soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
                    timeCount = 0;
                };
            // AddOnce drops the listener after the first tap, so a tap ends only the current wait.
            downGestureSignal.AddOnce(onFingerDown);

            // With pTime = 8, the wait ends 8 seconds from now unless a tap or a back press sets
            // timeCount to 0 first.
            timeCount = Time.time + pTime;
            bool pTipShowed = false;
            while(timeCount > Time.time)
            {
                // The tip appears once less than 4 seconds remain; with pTime = 8 that is about 4
                // seconds into the wait.
                if(timeCount < Time.time + 4 && !pTipShowed && pTip != null)
                {
                    pTipShowed = true;
                    pTip.SetActive(true);
                }
                yield return new WaitForEndOfFrame();
            }
            // Removes only the listener added above, which without a tap would otherwise stay
            // attached.
            downGestureSignal.RemoveListener(onFingerDown);

            // The tip is hidden on every exit, whether the wait timed out or was cut short.
            if(pTip != null)
            {
                pTip.SetActive(false);
            }
        }

        IEnumerator ShowMentorDialog(Animator pAnimator, string pTextContent)
        {
            // 播放动作和音效
            pAnimator.Play("Speak2");
            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);

            var pMenterText = menterUIParent.GetComponentInChildren<Text>();
            pMenterText.text = pTextContent;
            // Only the text's parent is scaled in and out; the mentor panel keeps the position set
            // in InitIntroUIs.
            LeanTween.scale(pMenterText.transform.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.3f);

            // FindNode searches for "TipHandParent" with true, and its first child is the tip
            // shown by ProcessTimeCount.
            var pTipParent = menterUIParent.transform.FindNode("TipHandParent", true);
            yield return StartCoroutine(ProcessTimeCount(8, pTipParent.GetChild(0).gameObject));

            LeanTween.scale(pMenterText.transform.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
            // The mentor closes with a 0.5-second pause, against 0.3 seconds in ShowPlayerDialog.
            yield return new WaitForSeconds(0.5f);
        }

        IEnumerator ShowPlayerDialog(string pTextContent)
        {
            charaterAnimator.Play("Speak2");

            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);

            var pPlayerText = dancerUIParent.GetComponentInChildren<Text>();
            pPlayerText.text = pTextContent;
            // Unlike the mentor dialog, the whole player panel is scaled, matching the zero scale
            // set in InitIntroUIs.
            LeanTween.scale(dancerUIParent, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.3f);

            var pTipParent = dancerUIParent.transform.FindNode("TipHandParent", true);
            yield return StartCoroutine(ProcessTimeCount(8, pTipParent.GetChild(0).gameObject));

            LeanTween.scale(dancerUIParent, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.3f);
        }

        void PlayIntroBgMusic()
        {
            // If the music layer is muted the intro track never starts, and the later volume tween
            // acts on a silent source.
            if(introAudio == null || soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }

            introAudio.Play();
        }

        void ChangeIntroMusicVolme(float pTargetAudio)
        {
            // Tweens from the current volume to the target over 0.4 seconds; onChangeVolume
            // applies each step.
            LeanTween.value(gameObject, introAudio.volume, pTargetAudio, 0.4f).setOnUpdate(onChangeVolume);
        }

        void onChangeVolume(float pValue)
        {
            // Called on each tween update with the current value between start and target volume.
            introAudio.volume = pValue;
        }
        #endregion
    }
}
