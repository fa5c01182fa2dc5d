/*
 * Runs the training room scene: on registration it resets scene state, starts the room music,
 * places the camera, subscribes to gameplay signals and builds the main character. Once the
 * character's clothes are ready and the scene transition ends, a locked scene shows the rank store
 * popup first; otherwise the difficulty picker opens. Picking a difficulty loads a list of hit
 * times from a JSON file. When the countdown ends, PlayMusic starts ShowTrainButton, which
 * dispatches mGenerButtonRandom at each hit time; RandomButton and GenerButton then spawn single
 * or double buttons. Clicks, misses and perfects update the counters in gameData and animate their
 * panels. The rotate, jump and balance sub-games are chained through their game-over callbacks,
 * and OnUnRegister removes every listener added in OnRegister.
 */
using UnityEngine;
using UnityEngine.Audio;
using strange.extensions.command.impl;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using P31;
using GameToyRepository.Ex;
using GameToyRepository;
using GameToyServices;
using GameToyServices.Ex;

namespace TabTale.Zenmenia
{
    public class GameTrainingSceneManager : GameView
    {
        public RuntimeAnimatorController targetAnimController;
		public Transform scoreParentTrans;

		public GameObject TimeOutGameObject;
		public GameObject nextButton;
		public UnityEngine.UI.Text nextButtonText;
		public Sprite[] sceneIcon;
		public Image Icon;
		/// <summary>
		/// Copied into gameData.rankStoreLimitIndex just before the rank store popup opens for a
		/// locked scene.
		/// </summary>
		public int rankLockLevel = 4;

        private Animator characterAnimator;
        private GameCharacterController characterController;
        private Camera mMainCamera;
        private GameSceneID mCurSceneId = GameSceneID.TrainingRoom;
        private Transform mCharacterTrans;
        /// <summary>
        /// Set to the fullPathHash of animator layer 0's current state once all clothes are ready.
        /// </summary>
        private int recordAnimIndex;
        private bool animChanged;
        private float animDuration;
        private TrainingGameType mTrainingGameType;
        public GameObject uiParent;
        /// <summary>
        /// Parent object that GenerButton adds every spawned button prefab to.
        /// </summary>
        [SerializeField]private GameObject CombooButPanel;
        [SerializeField]private Transform FlytoTarget;
        /// <summary>
        /// The combo, score and perfect panels are searched by fixed child names in
        /// InitCombooAndScore, which fills the private icon and text fields below.
        /// </summary>
        [SerializeField]private GameObject CombooPanel;
        [SerializeField]private GameObject ScorePanel;
        [SerializeField]private GameObject PerfectPanel;

		//UI
		private GameObject CombooIcon;
		private GameObject ScoreIcon;
		private GameObject PerfectIcon;
		private UnityEngine.UI.Text CombooNum;
		private UnityEngine.UI.Text ScoreNum;
		private UnityEngine.UI.Text PerfectNum;

        /// <summary>
        /// The character child whose name contains "headdress"; it is hidden while training and
        /// shown again in OnUnRegister.
        /// </summary>
        private Transform hairDecoTrans;
        /// <summary>
        /// Handle of the finish panel opened by DelayOpenFinishPanel; it is closed on unregister if
        /// it was opened.
        /// </summary>
        private IModalHandle AgainPanelModalHandle;
        GameRotateTrainingView RotateGame;
        GameJumpTrainingView JumpGame;
        GameDanceTrainingView BlanceGame;
        /// <summary>
        /// Holds the multiTouchEnabled value from before registration so OnUnRegister can restore
        /// it.
        /// </summary>
        bool recordTouch;
        /// <summary>
        /// Running bump animations; a new click stops the previous one so that only the latest
        /// coroutine writes the label.
        /// </summary>
        Coroutine combooAnim = null;
        Coroutine PerfectAnim = null;

		// 判断现在是否是疯狂时刻
		bool isCreayTime = false;
		/// <summary>
		/// Chance threshold for a double button. RandomButton compares Random.Range(0, 100), which
		/// yields 0..99, with &lt;=, so a value of 10 picks Double for 11 of 100 outcomes.
		/// </summary>
		int DoubleButtonRatio = 0;

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public RequestPlayAnimSignal requestAnimSignal { get; set; }

        [Inject]
        public TShowSendScoreSignal buttoneffectoverSignal { get; set; }

        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        [Inject]
        public TimeOutSignal mTimeOutSignal { get; set; }

        [Inject]
        public SetTrainingTypeSignal mSetTrainingTypeSignal { get; set; }

        [Inject]
        public ScoreAddAnimationSignal mScoreAddAnimationSignal { get; set; }

        [Inject]
        public GameRequestGiftSignal gameRequestGiftSignal { get; set; }

        [Inject]
        public TrainingOpenGiftPanel mTrainingOpenGiftPanel { get; set; }

        [Inject]
        public PauseTimeSignal mPauseTimeSignal { get; set; }

        [Inject]
        public GameRecordStateModel gameRecordStateModel { get; set; }

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        [Inject]
        public CloseRankAndVideoSignal popupCloseSignal { get; set; }

        [Inject]
        public OnPopupClosedSingnal m_OnCloseSignal { get; set; }

        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
			// Resets the training room value to 0 and swaps the music layer to the room background
			// track, which loops.
			gameData.SetSceneValue (GameSceneID.TrainingRoom, 0);
			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music,true);
            // Sent as true here and as false at the end of InitCharacter once the character is
            // ready.
            delayLoadLevelSignal.Dispatch(true);
            mSetTrainingTypeSignal.AddListener(SetTrainingType);
            mTimeOutSignal.AddListener(StopGame);
            mScoreAddAnimationSignal.AddListener(GenerateScoreImage);
            gameData.mGenerButtonSignal.AddListener(GenerButton);
            gameData.mGenerButtonRandom.AddListener(RandomButton);
            gameData.mTrainMissSignal.AddListener(OnButtonMiss);
            gameData.mClickTrainButtonSignal.AddListener(OnButtonClick);
            buttoneffectoverSignal.AddListener(OnbuttonEffectOver);
            gameData.mClickPerfectSignal.AddListener(OnClickPerfect);
            nameButtonSignal.AddListener(OnNameButtonClick);
            gameData.mTimeCountDownOver.AddListener(PlayMusic);

            mMainCamera = Camera.main;
            mMainCamera.transform.localPosition = new Vector3(0,0.93f,3.15f);
            mMainCamera.transform.localEulerAngles = new Vector3(5, 180f, 0);
            mMainCamera.transform.localScale = Vector3.one;
            gameRequestGiftSignal.AddListener(OpenGiftPanel);
            StartCoroutine(InitCharacter());
            gameData.OpenBubbleAni.AddListener(ChangeBubbleText);
            popupCloseSignal.AddListener(OnSelctPopupOver);
            m_OnCloseSignal.AddListener(onTipsClose);
            StartCoroutine(StartFlurryEvent());
            // ChangeBubbleText removes one scene from this list per call, so it is refilled with
            // the three candidate scenes whenever it is empty.
            if (gameData.readyToScenesList.Count < 1)
            {
                gameData.readyToScenesList = new List<GameSceneID>{ GameSceneID.HairSalon, GameSceneID.Clinic, GameSceneID.Spa };
            }

			// Initial double-button threshold by difficulty: Easy 10, Medium 25, Hard 40. The
			// game-over callbacks raise it after each sub-game.
			DoubleButtonRatio = (gameData.mcurSlectDegree == Degree.Easy)?10:(gameData.mcurSlectDegree == Degree.Medium?25:40);


			// All three sub-game views must be on this same GameObject; they are taken with
			// GetComponent.
			RotateGame = this.GetComponent<GameRotateTrainingView>();
			JumpGame = this.GetComponent<GameJumpTrainingView>();
			BlanceGame = this.GetComponent<GameDanceTrainingView> ();

			// Sub-game chain: rotate over switches to Jump, jump over switches to Balance, and
			// balance over sets GameisOver, which ends the ShowTrainButton loop.
			RotateGame.OnGameOverCallBack = OnRotateGameOver;
			JumpGame.OnGameOverCallBack = delegate {
				ClearClickButtons();
				gameData.CanShowTrainButton = false;
				StartCoroutine(JumpGameOver());
				// After the jump game the threshold rises to 20, 35 or 50 for Easy, Medium or
				// Hard.
				DoubleButtonRatio = (gameData.mcurSlectDegree == Degree.Easy)?20:(gameData.mcurSlectDegree == Degree.Medium?35:50);
			};

            BlanceGame.OnGameOverCallBack = delegate
            {
                GameisOver = true ;
            };

			// Counters are zeroed before InitCombooAndScore, because it writes their values to the
			// labels.
			gameData.CombooNum = 0;
			gameData.ScoreNum = 0;
			gameData.PerfectNum = 0;
			InitCombooAndScore ();

            recordTouch = Input.multiTouchEnabled;
            // Multi-touch is switched on for the training scene, which lets the player press more
            // than one button at a time.
            Input.multiTouchEnabled = true;
        }

        void OnButtonMiss()
        {
            // A miss breaks the combo at once; the labels are refreshed at the end of the frame.
            gameData.CombooNum = 0;
            StartCoroutine(OnMissAction());
        }

        IEnumerator OnMissAction()
        {
            yield return new WaitForEndOfFrame();
            UpdateCombooAndScore();
        }

        void OnButtonClick(int score,Vector3 pos)
        {
            // Combo and score change immediately, but the combo label only shows the new count
            // after the 0.5 s bump in OnClickAction.
            gameData.CombooNum++;


			gameData.ScoreNum += score;

            if(combooAnim != null)
            {
                StopCoroutine(combooAnim);
            }
			combooAnim = StartCoroutine (OnClickAction ());
        }

        void OnClickPerfect()
        {
            gameData.PerfectNum++;
            if (PerfectAnim != null)
            {
                StopCoroutine(PerfectAnim);
            }

			PerfectAnim = StartCoroutine (playPerfectAnim ());
        }

		/// <summary>
		/// Bumps the perfect icon to 1.2x over 0.3 s, returns it to 1x over 0.2 s, then shows the
		/// current perfect count.
		/// </summary>
		IEnumerator playPerfectAnim(){
			LeanTween.scale (PerfectIcon, Vector3.one * 1.2f, 0.3f).setEase (LeanTweenType.easeInOutElastic);
			yield return new WaitForSeconds (0.3f);
			LeanTween.scale (PerfectIcon, Vector3.one, 0.2f).setEase (LeanTweenType.easeInOutElastic);
			yield return new WaitForSeconds (0.2f);
			PerfectNum.text = gameData.PerfectNum.ToString ();
            PerfectAnim = null;

		}

        IEnumerator OnClickAction()
        {
            yield return new WaitForEndOfFrame();
            LeanTween.scale (CombooIcon, Vector3.one * 1.2f, 0.3f).setEase (LeanTweenType.easeInOutElastic);
            yield return new WaitForSeconds (0.3f);
            LeanTween.scale (CombooIcon, Vector3.one, 0.2f).setEase (LeanTweenType.easeInOutElastic);
            yield return new WaitForSeconds (0.2f);
            CombooNum.text = gameData.CombooNum.ToString ();
            combooAnim = null;
        }

        void OnbuttonEffectOver(int score)
        {
            // A zero score leaves the score label and icon untouched.
            if(score == 0)
            {
                return;
            }
            StartCoroutine(ScoreAnim());
        }

        IEnumerator ScoreAnim()
        {
            // Counts the label up from the value it currently shows to gameData.ScoreNum over 0.3
            // s, showing whole numbers; for example, a label of "40" with ScoreNum 55 shows 40
            // through 55. The label must hold an integer string, which UpdateCombooAndScore and
            // the tween both write.
            int scoreFormNum = int.Parse(ScoreNum.text);
            LeanTween.scale (ScoreIcon, Vector3.one * 1.2f, 0.3f).setEase (LeanTweenType.easeInOutElastic);
            LeanTween.value (ScoreNum.gameObject, (float num) => {
                ScoreNum.text = ((int)num).ToString();
            }, scoreFormNum, gameData.ScoreNum, 0.3f);
            yield return new WaitForSeconds (0.3f);
            LeanTween.scale (ScoreIcon, Vector3.one, 0.2f).setEase (LeanTweenType.easeInOutElastic);
        }

		void InitCombooAndScore(){
			if (CombooPanel != null) {
				CombooIcon = CombooPanel.transform.FindChild ("Comboo_icon").gameObject;
				CombooNum = CombooPanel.transform.FindChild ("Comboo_num").GetComponent<UnityEngine.UI.Text> ();
			}
			if (ScorePanel != null) {
				ScoreIcon = ScorePanel.transform.FindChild ("Score_icon").gameObject;
				ScoreNum = ScorePanel.transform.FindChild ("Score_num").GetComponent<UnityEngine.UI.Text> ();
			}
			if (PerfectPanel != null) {
				PerfectIcon = PerfectPanel.transform.FindChild ("Perfect_icon").gameObject;
				PerfectNum = PerfectPanel.transform.FindChild ("Perfect_num").GetComponent<UnityEngine.UI.Text> ();
			}
			UpdateCombooAndScore ();
		}

		/// <summary>
		/// Writes all three counters straight to their labels, without animation.
		/// </summary>
		void UpdateCombooAndScore(){
			CombooNum.text = gameData.CombooNum.ToString ();
			ScoreNum.text = gameData.ScoreNum.ToString ();
			PerfectNum.text = gameData.PerfectNum.ToString ();
		}

		/// <summary>
		/// Hides the train buttons, switches to the jump game after two seconds, and raises the
		/// threshold to 15, 30 or 45.
		/// </summary>
		void OnRotateGameOver(){
			gameData.CanShowTrainButton = false;
			ClearClickButtons ();
			StartCoroutine (rotateGameOver ());
            DoubleButtonRatio = (gameData.mcurSlectDegree == Degree.Easy)?15:(gameData.mcurSlectDegree == Degree.Medium?30:45);

		}

		private void ClearClickButtons()
		{
		}

		/// <summary>
		/// Order used: wait 2 s, dispatch Jump, reset the hair, destroy the rotate component one
		/// frame later, then wait two more frames before clearing delayEndScene.
		/// </summary>
		IEnumerator rotateGameOver(){
			yield return new WaitForSeconds (2f);
			gameData.mSelectGameSignal.Dispatch(TrainGameType.Jump);
			RotateGame.ResetHair (GameSceneID.TrainingRoom);
			yield return new WaitForEndOfFrame ();
			Destroy (RotateGame);
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			gameData.delayEndScene = false;
		}

		IEnumerator JumpGameOver(){
			// The jump component is destroyed at once; the balance game is selected about two
			// seconds later.
			Destroy (JumpGame);
			yield return new WaitForEndOfFrame ();

			yield return new WaitForSeconds (2f);
			gameData.mSelectGameSignal.Dispatch(TrainGameType.Balance);
		}



        #region 训练开场选关相关逻辑
        /// <summary>
        /// Runs when the rank or video popup closes. A locked scene does nothing. Before the first
        /// training guide is recorded, the tips prefab opens if needShowTip is set. Otherwise the
        /// rotate game starts and this listener removes itself so later popup closes do not start
        /// it again.
        /// </summary>
        void OnSelctPopupOver()
        {
            if (CurSceneIsLock)
            {
                return;
            }
            if (gameRecordStateModel.GetBool("First_Guide_Train") == false)
            {
                if(needShowTip)
                    modalityManager.Add(new AppModalHandle("UIPrefabs/TrainingTips"), false);
            }
            else
            {
                gameData.mSelectGameSignal.Dispatch(TrainGameType.Rotate);
                popupCloseSignal.RemoveListener(OnSelctPopupOver);
            }
        }
        /// <summary>
        /// Closing the tips with key "trainTips" starts the rotate game and also drops the popup
        /// listener.
        /// </summary>
        void onTipsClose(string key)
        {
            if (key.Equals("trainTips"))
            {
                gameData.mSelectGameSignal.Dispatch(TrainGameType.Rotate);
                popupCloseSignal.RemoveListener(OnSelctPopupOver);
            }
        }
        #endregion

        #region 统计相关逻辑
        void OnApplicationFocus(bool focus)
        {
            // Losing focus is reported like quitting, with the current lock state and scene id.
            if (focus == false)
            {
                pluginManager.StartAppCloseFlurry(CurSceneIsLock, mCurSceneId);
            }
        }

        void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(CurSceneIsLock, mCurSceneId);
        }

        /// <summary>
        /// Waits for the scene transition before recording the scene entry and starting duration
        /// tracking.
        /// </summary>
        IEnumerator StartFlurryEvent()
        {
            while (mainController.SceneTranstionFinished == false)
            {
                yield return new WaitForEndOfFrame();
            }
            pluginManager.SceneEntryRecord(mCurSceneId, CurSceneIsLock);
            pluginManager.StartSceneEntryFlurry(CurSceneIsLock, mCurSceneId);
            if (CurSceneIsLock)
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
                // Started by name so that OnUnRegister can stop it with the same string.
                StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
            }
        }

        /// <summary>
        /// Polls every frame until the scene is no longer locked, then changes the running duration
        /// record.
        /// </summary>
        IEnumerator waitSceneUnlock()
        {
            while (CurSceneIsLock)
            {
                yield return new WaitForEndOfFrame();
            }
            pluginManager.ChangeCurSceneDurationFlurry();
        }

        /// <summary>
        /// Locked while the full version is not purchased and ShowCompleteTimes is below 2; for
        /// example, 1 gives locked and 2 gives unlocked, whatever the purchase state.
        /// </summary>
        bool CurSceneIsLock
        {
            get
            {
                return StoreData.Instance.IsPurchased(GameProductID.FullVersion) == false && gameRecordStateModel.ShowCompleteTimes < 2;
            }
        }
        #endregion

        protected override void OnUnRegister()
        {
            gameData.enableMeshRenderCloth.Dispatch(false);
            // Stopping by name works because StopGame starts this coroutine by its string name.
            StopCoroutine("DelayOpenFinishPanel");
            // The headdress was hidden in InitCharacter; it is shown again and the hair is
            // switched back before the character leaves the scene.
            if (hairDecoTrans != null)
            {
                hairDecoTrans.gameObject.SetActive(true);
                characterController.ChangeHair(true);
            }
            if (AgainPanelModalHandle != null)
            {
                AgainPanelModalHandle.Close();
            }
            mMainCamera = null;
            mCharacterTrans = null;
            gameData.OpenBubbleAni.RemoveListener(ChangeBubbleText);
            characterAnimator.runtimeAnimatorController = null;
            targetAnimController = null;
            mSetTrainingTypeSignal.RemoveListener(SetTrainingType);
            mTimeOutSignal.RemoveListener(StopGame);
            mScoreAddAnimationSignal.RemoveListener(GenerateScoreImage);
            gameRequestGiftSignal.RemoveListener(OpenGiftPanel);
            gameData.mGenerButtonSignal.RemoveListener(GenerButton);
            gameData.mGenerButtonRandom.RemoveListener(RandomButton);
            popupCloseSignal.RemoveListener(OnSelctPopupOver);
            gameData.mTrainMissSignal.RemoveListener(OnButtonMiss);
            buttoneffectoverSignal.RemoveListener(OnbuttonEffectOver);
            gameData.mClickTrainButtonSignal.RemoveListener(OnButtonClick);
            m_OnCloseSignal.RemoveListener(onTipsClose);
            gameData.mClickPerfectSignal.RemoveListener(OnClickPerfect);
            nameButtonSignal.RemoveListener(OnNameButtonClick);
            gameData.mTimeCountDownOver.RemoveListener(PlayMusic);
            // The lock state at teardown decides which duration record is closed and whether the
            // unlock poll is still running.
            if (CurSceneIsLock)
            {
                StopCoroutine("waitSceneUnlock");
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
            {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            }
            TimeOutGameObject = null;
            scoreParentTrans = null;
            Input.multiTouchEnabled = recordTouch;

            if(uiParent != null)
            {
                Destroy(uiParent);
            }
            // Frees assets that are no longer referenced and forces a garbage collection after the
            // scene objects are released.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            // An unlocked scene marks the training guide as no longer needed.
            if(CurSceneIsLock == false)
            {
                gameRecordStateModel.NeedShowTrainGuide = false;
            }

            base.OnUnRegister();
        }

		/// <summary>
		/// Only returns early on a missing animator or a shown tip; nothing else runs per frame.
		/// </summary>
		void Update()
		{
			if (characterAnimator == null)
				return;

			if (gameData.isTipShow)
				return;
		}
       
        /// <summary>
        /// Creates the main character, puts the root and character at the origin facing the camera,
        /// and assigns the training animator controller.
        /// </summary>
        IEnumerator InitCharacter()
        {
            characterController = dressController.CreateMainCharacter(true);
            mCharacterTrans = characterController.mCharacterTrans;
            dressController.mCharacterRootTrans.localPosition = Vector3.zero;
            dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
            mCharacterTrans.localPosition = Vector3.zero;
            characterController.MakeCharacterFaceToCamera(mMainCamera.transform);
            characterAnimator = mCharacterTrans.GetComponent<Animator>();
            characterAnimator.runtimeAnimatorController = targetAnimController;

            // Waits one frame at a time until every clothing piece reports ready before touching
            // child objects.
            while (characterController.IsAllClothReady == false)
            {
                yield return new WaitForEndOfFrame();
            }
            // Each child whose name contains "headdress" is hidden and the hair is switched; the
            // last match is the one restored on unregister.
            foreach(Transform trans in mCharacterTrans)
            {
                if(trans.name.Contains("headdress"))
                {
                    hairDecoTrans = trans;
                    trans.gameObject.SetActive(false);
                    characterController.ChangeHair(false);
                }
            }
            recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
            delayLoadLevelSignal.Dispatch(false);
            while (mainController.SceneTranstionFinished == false)
            {
                yield return new WaitForEndOfFrame();
            }
            // Locked: the rank store popup opens. On close, a purchase leads to difficulty
            // selection with the tips turned off; otherwise the game loads the main scene.
            // Unlocked: the room is recorded once in recordListOfAnim and difficulty selection
            // opens.
            if (CurSceneIsLock)
            {
				gameData.rankStoreLimitIndex = rankLockLevel;
                IModalHandle handle = modalityManager.Add(new AppModalHandle("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked), true);
                handle.CloseCompleteEvent += (pModalHandle)=> {
                    if (StoreData.Instance.IsPurchased(GameProductID.FullVersion))
                    {
                        needShowTip = false;
                        StartCoroutine(StartSelectDegree());
                    }
                    else
                    {
                        loadLevelSignal.Dispatch(GameSceneID.MainScene);
                    }
                };
            }
            else
            {
                if (gameRecordStateModel.recordListOfAnim.Contains(GameSceneID.TrainingRoom) == false)
                {
                    gameRecordStateModel.recordListOfAnim.Add(GameSceneID.TrainingRoom);
                }
                StartCoroutine(StartSelectDegree());
            }
        }

        /// <summary>
        /// Defaults the difficulty to Easy before the selection popup, so Easy holds until a degree
        /// button is pressed.
        /// </summary>
        IEnumerator StartSelectDegree()
        {
            yield return new WaitForEndOfFrame();
            gameData.mcurSlectDegree = Degree.Easy;
			modalityManager.Add(new AppModalHandle("UIPrefabs/TrainingSelectPrefab"), true);

            gameData.enableMeshRenderCloth.Dispatch(true);
        }

        void SetTrainingType(TrainingGameType mType)
        {
            mTrainingGameType = mType;
        }

        /// <summary>
        /// Plays the time-out animation, then after 2 s hides it, opens the finish panel and
        /// dispatches the stored training type again.
        /// </summary>
        void StopGame()
        {
            TimeOutGameObject.SetActive(true);
            TimeOutGameObject.GetComponent<Animation>().Play();
            StartCoroutine("DelayOpenFinishPanel");
        }

        IEnumerator DelayOpenFinishPanel()
        {
            yield return new WaitForSeconds(2);
            TimeOutGameObject.SetActive(false);
            AgainPanelModalHandle = modalityManager.Add(new AppModalHandle("UIPrefabs/TrainingFinishedPrefab"), true);
            mSetTrainingTypeSignal.Dispatch(mTrainingGameType);
        }

		/// <summary>
		/// Spawns a score effect parent under scoreParentTrans, 200 units below its origin at unit
		/// scale.
		/// </summary>
		void GenerateScoreImage(){
			GameObject pAddScoreObjParent = Instantiate(Resources.Load("UIPrefabs/ScoreParent",typeof(GameObject))) as GameObject;
			pAddScoreObjParent.transform.SetParent (scoreParentTrans);
			pAddScoreObjParent.transform.localPosition = new Vector3(0,-200,0);
			pAddScoreObjParent.transform.localScale = Vector3.one;
		}

        /// <summary>
        /// Records the scene for the gift, asks for the gift panel and pauses the timer.
        /// </summary>
        void OpenGiftPanel(GameSceneID gameSceneID)
        {
			ClearClickButtons();

            gameData.sceneIdList.Add(gameSceneID);
            mTrainingOpenGiftPanel.Dispatch();
            mPauseTimeSignal.Dispatch(true);
        }

		/// <summary>
		/// At or above the maximum star count, the next button points to Dance with icon 0.
		/// Otherwise it picks a random remaining scene, removes it from the list, and sets the text
		/// and icon: Clinic 1, Spa 2, HairSalon 3.
		/// </summary>
		void ChangeBubbleText()
		{
			if (gameRecordStateModel.currentStar >= gameRecordStateModel.maxStar) {
				nextButton.GetComponent<GameLoadLevelButtonView> ().targetSceneId = GameSceneID.Dance;
				nextButtonText.text = GameLocalization.Get ("txt_traning_to_show");
				Icon.sprite = sceneIcon [0];
			} else {
				int i = Random.Range (0, gameData.readyToScenesList.Count);
				nextButton.GetComponent<GameLoadLevelButtonView> ().targetSceneId = gameData.readyToScenesList [i];
				GameSceneID pID = gameData.readyToScenesList [i];
				gameData.readyToScenesList.RemoveAt (i);
				switch (pID) {
				case GameSceneID.Clinic:
					nextButtonText.text = GameLocalization.Get ("txt_traning_to_clinic");
					Icon.sprite = sceneIcon [1];
					break;
				case GameSceneID.Spa:
					nextButtonText.text = GameLocalization.Get ("txt_traning_to_spa");
					Icon.sprite = sceneIcon [2];
					break;
				case GameSceneID.HairSalon:
					nextButtonText.text = GameLocalization.Get ("txt_traning_to_hairsalon");
					Icon.sprite = sceneIcon [3];
					break;
				}
			}
			Icon.SetNativeSize ();
		}

        /// <summary>
        /// Sets the difficulty and loads its hit-time file; Medium reads the file named "Normal".
        /// </summary>
        void OnNameButtonClick(string name)
        {
            switch (name)
            {
                case "Degree_Easy":
                    gameData.mcurSlectDegree = Degree.Easy;
                StartCoroutine(LoadDegreeButtonConfig("SoundHitConfig_Easy.json"));
                break;
                case "Degree_Medium":
                    gameData.mcurSlectDegree = Degree.Medium;
                StartCoroutine(LoadDegreeButtonConfig("SoundHitConfig_Normal.json"));
                break;
                case "Degree_Hard":
                    gameData.mcurSlectDegree = Degree.Hard;
                StartCoroutine(LoadDegreeButtonConfig("SoundHitConfig_Hard.json"));
                break;
            }
        }

        IEnumerator LoadDegreeButtonConfig(string pPath)
        {
            string pHeader = string.Empty;
            if (Application.platform != RuntimePlatform.Android)
            {
                pHeader = "file://";
            }

            pPath = pHeader + Application.streamingAssetsPath + "/gym_config/" + pPath;
            WWW pWWW = new WWW(pPath);
            yield return pWWW;
            // On a load error, allHitTimeList keeps its previous contents, which start out empty.
            if (string.IsNullOrEmpty(pWWW.error) == false)
            {
                Debug.LogWarning("LoadDegreeButtonConfig : " + pWWW.error);
                yield break;
            }
            TallenorAudioHitData pData = JsonMapper.ToObject<TallenorAudioHitData>(pWWW.text);
            // Replaces the hit list and moves every time 0.3 s earlier so each button spawns ahead
            // of its listed time; for example, 2.5 becomes 2.2.
            allHitTimeList = pData.hitTimeList;
			for (int k = 0; k < allHitTimeList.Count; k++) {
				allHitTimeList [k] -= 0.3f;
			}
        }

        void GenerButton(ButtonType type, float speed)
        {
			// During the crazy-time windows on Hard, every button is spawned as a single button.
			type = isCreayTime? ButtonType.One: type;
            switch (type)
            {
                case ButtonType.One:
                    GameObject pGameButtonView_ = CCTool.AddChild(CombooButPanel,Resources.Load("Catwalk_Button_One") as GameObject);
                    DanceSceneButton pDanceSceneButton1_ = pGameButtonView_.GetComponent<DanceSceneButton>();
					pDanceSceneButton1_.SetButtonPosition(gameData.getDanceOneButtonData(),true, ScoreIcon.transform.position);
                    pDanceSceneButton1_.SetAnimSpeed(speed);
                    break;
                case ButtonType.Double:
                    GameObject pGameButtonView_1 = CCTool.AddChild(CombooButPanel, Resources.Load("Catwalk_Button_Double") as GameObject);
                    DanceSceneDoubleButton pTrainingTabletsButtonView_1 = pGameButtonView_1.GetComponent<DanceSceneDoubleButton>();
					pTrainingTabletsButtonView_1.setButtonPosition(gameData.getDanceTwoButtonData(),true, ScoreIcon.transform.position);
                    pTrainingTabletsButtonView_1.SetAnimSpeed(speed);
                    break;
            }
        }

        /// <summary>
        /// Speed depends on the difficulty: 0.833, 0.94 or 0.97. The button type uses the current
        /// DoubleButtonRatio; a degree outside the three cases passes ButtonType.None, which
        /// GenerButton ignores.
        /// </summary>
        void RandomButton(Degree degree)
        {
            float speed = 0;
            ButtonType type = ButtonType.None;
            switch (degree)
            {
                case Degree.Easy:
                    speed = 0.833f;
                    type = UnityEngine.Random.Range(0, 100) <= DoubleButtonRatio ? ButtonType.Double : ButtonType.One;
                    break;
                case Degree.Medium:
                    speed = 0.94f;
                    type = UnityEngine.Random.Range(0, 100) <= DoubleButtonRatio ? ButtonType.Double : ButtonType.One;
                    break;
                case Degree.Hard:
                    speed = 0.97f;
                    type = UnityEngine.Random.Range(0, 100) <= DoubleButtonRatio ? ButtonType.Double : ButtonType.One;
                    break;
            }
            GenerButton(type, speed);
        }

        private AudioSource musicAudio;
        private static Dictionary<string, int> bmn;
        private bool needShowTip = true;
        /// <summary>
        /// Loads the music prefab for the difficulty, puts it under this object, routes its
        /// AudioSource to the mixer's first "Music" group and leaves it stopped and non-looping, so
        /// that ShowTrainButton starts it.
        /// </summary>
        void PlayMusic(Degree degree)
        {
            string path = string.Empty;
            switch (degree)
            {
                case Degree.Easy:
                    path = "opera_stage_music_01";
                    break;
                case Degree.Medium:
                    path = "opera_stage_music_02";
                    break;
                case Degree.Hard:
                    path = "opera_stage_music_04";
                    break;
            }
            GameObject music = Resources.Load<GameObject>("Show/" + path);
            GameObject newmusic = GameObject.Instantiate<GameObject>(music);
            newmusic.transform.SetParent(transform);
            newmusic.transform.localPosition = music.transform.position;
            newmusic.transform.localScale = music.transform.localScale;
            newmusic.transform.name = path;

            musicAudio = newmusic.GetComponent<AudioSource>();

            AudioMixer pMixer = Resources.Load<AudioMixer>("TTMasterMixer");
            musicAudio.outputAudioMixerGroup = pMixer.FindMatchingGroups("Music")[0];
            // Stops the room background music so the training track plays alone.
            soundManager.StopSoundLayer(SoundLayer.Music);
            musicAudio.playOnAwake = false;
            musicAudio.Stop();
            musicAudio.loop = false;
            GameisOver = false;
            StartCoroutine(ShowTrainButton());
        }

        /// <summary>
        /// Hit times in seconds from music start, already shifted 0.3 s earlier by
        /// LoadDegreeButtonConfig.
        /// </summary>
        List<float> allHitTimeList = new List<float>();
        bool GameisOver = false;
        /// <summary>
        /// Loops once per frame until GameisOver. Whenever the music is not playing (at the first
        /// pass or after the clip ends), it starts the music, copies the hit list and resets both
        /// clocks. It then dispatches one random button for each hit time already passed. The scan
        /// stops at the first future time, so the list must be ascending; for example, [1.2, 1.5,
        /// 3.0] at 1.6 s gives two buttons and keeps 3.0.
        /// </summary>
        IEnumerator ShowTrainButton()
        {
            yield return new WaitForEndOfFrame();
            float randomtime = gameData.mcurSlectDegree == Degree.Hard ? 1.0333f : (gameData.mcurSlectDegree == Degree.Medium ? 1.0667f : 1.2f);
            float factor = gameData.mcurSlectDegree == Degree.Hard ? 1 : (gameData.mcurSlectDegree == Degree.Medium ? 1 : 2);
            randomtime *= factor;
            float recordTime = randomtime + 0.01f;
            float changeHardSpeed = Time.time;
            float recordRandomTime = randomtime;
            List<float> pAllHitTimeList = new List<float>();
            float pTime = Time.time;
            while (GameisOver == false)
            {
                if (musicAudio.isPlaying == false)
                {
                    //Play Music
                    musicAudio.Play();

                    // Respects a muted music layer, since this AudioSource plays outside the sound
                    // manager.
                    if (soundManager.IsLayerMuted(SoundLayer.Music) == true)
                        musicAudio.mute = true;

                    pAllHitTimeList = new List<float>(allHitTimeList);
                    pTime = Time.time;
                    changeHardSpeed = Time.time;
                }
                float pTimeUse = Time.time - pTime;
                for (int k = 0; k < pAllHitTimeList.Count; k++)
                {
                    if ((pAllHitTimeList[k] - pTimeUse) <= 0)
                    {
                        gameData.mGenerButtonRandom.Dispatch(gameData.mcurSlectDegree);
                        pAllHitTimeList.RemoveAt(k);
                        k--;
                    }
                    else
                    {
                        break;
                    }
                }

				// On Hard, crazy time is on strictly between 24 and 40 s and between 57 and 73 s
				// after the music starts; for example, 30 s is on and 45 s is off. On other
				// difficulties the flag is not changed here.
				if (gameData.mcurSlectDegree == Degree.Hard) {
					if (Time.time > changeHardSpeed + 24 && Time.time < changeHardSpeed + 40) {
						isCreayTime = true;
					} else if (Time.time > changeHardSpeed + 57 && Time.time < changeHardSpeed + 73) {
						isCreayTime = true;
					} else {
						isCreayTime = false;
					}
				}

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
