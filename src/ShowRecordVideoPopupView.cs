/*
 * Plays a recorded dance clip inside a popup and lets the player rate it with stars. From a
 * RecordVideoData (or a cached random one) it builds a hidden stage under one root object: a
 * camera that renders into a texture shown by a RawImage, a main character with up to two crew
 * members, scene models, dance effects, makeup and face morphs. StartPlayDance then runs the timed
 * sequence and starts coroutines for the progress bar, the timed effects and the camera path.
 * Flags on gameData (isPlayingRecord, videoPopupIsShow, videoIsReady) and local flags coordinate
 * these coroutines. StopVideoAndBack stops them, destroys the stage and returns to the main scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using Stores;

/// <summary>
/// Popup view that also listens for the back button. Injected signals drive it, and every stage
/// object it builds is parented to environmentParent so that one Destroy call removes it.
/// </summary>
public class ShowRecordVideoPopupView : GameView, IBackButtonListener
{
	public GameObject hideTargetParent;
	public GameObject transitionParent;
	public GameObject showTargetParent;
	public GameObject grayBg;
	public GameObject shieldBg;
	public GameObject backUIButton;
	public GameObject bgImageUI;
	public Text randomNameTxt;
	public GameObject startPlayButton;
	public GameObject replayButton;
	public GameObject grayBgImage;
	public GameObject topShieldBg;
	public GameObject[] votingStars;
	public GameObject votingTip;
	public Image progressFillBar;
	public Image progressFillBarBg;
	public Text timeText;
	/// <summary>
	/// Seconds shown on the countdown text. StartProgressBar resets it to 15 and lowers it by one
	/// each second, down to 0.
	/// </summary>
	private int totalTime = 15;
	public GameObject bottomLeftAnchor;
	public GameObject bottomRightAnchor;
	public RawImage videoImage;
	/// <summary>
	/// Target texture of the stage camera, shown through videoImage. It is released on close and
	/// again on unregister, after which the field is null.
	/// </summary>
	public RenderTexture videoRenderTexture;
	public GameObject storeUIParent;
	public GameObject videoUIParent;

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
	public TallenorAssetsManager tallenorAssetsManager { get; set;}
	[Inject]
	public GameMainController mainController { get; set; }

	[Inject]
	public RequestRefreshButtonRvSignal refrehButtonSignal { get;set;}

	//update for adding picked song in music 
	[Inject]
	public MusicManager musicManager { get; set; }

	/// <summary>
	/// True from the moment the music starts until shortly after the dance ends. While it is true,
	/// the back button closes the popup.
	/// </summary>
	private bool isPlayingVideo = false;
	/// <summary>
	/// Resources paths of the animator controllers for girl and boy characters. The main character
	/// always gets the girl controller.
	/// </summary>
	private string girlAnimatorControllerName = "Show/ShowAnimController_girl";
	private string boyAnimatorControllerName = "Show/ShowAnimController_boy";
	/// <summary>
	/// Clip being played. It is set in InitVideoData, read by every Init and Process step, and
	/// cleared in StopVideoAndBack.
	/// </summary>
	private RecordVideoData recordVideoData = null;
	private GameObject environmentParent = null;
	private GameCharacterController[] allExistCharacterControllers = null;
	/// <summary>
	/// Makes InitVideoData build the stage only once per opening. StopVideoAndBack resets it.
	/// </summary>
	private bool initVideoData = false;
	private Camera mainCamera = null;
	private GameObject cameraAnimParent = null;
	/// <summary>
	/// Three slots each: index 0 is the main character and indexes 1 and 2 are crew, which stay
	/// null when there is no crew.
	/// </summary>
	private GameCharacterController[] characterControllers = null;
	private GamePlayerShadowController[] shadowControllers = null;
	private Animator[] characterAnimators = null;
	private Transform mCharacterTrans;
	/// <summary>
	/// Animators picked by stage position in InitCharacterData. The center one must be set before
	/// StartPlayDance runs.
	/// </summary>
	private Animator centerCharacterAnimator = null;
	private Animator leftCharacterAnimator = null;
	private Animator rightCharacterAnimator = null;
	private RuntimeAnimatorController animatorControllerGirl = null;
	private GameObject curCurtainParent = null;
	private GameObject curMusicParent = null;
	/// <summary>
	/// Blend values for the dance. Only non-negative entries are kept, and StartPlayDance reads the
	/// first two.
	/// </summary>
	private List<int> animIndexList = null;
	private List<RecordEffectData> effectDataList = null;
	private Transform roseParticle = null;
	/// <summary>
	/// Face morph step mapped to its value. A later duplicate step replaces an earlier one.
	/// </summary>
	private Dictionary<DesignFaceStep, int> morphDataDic = null;
	private List<TallenorAssetData> makeupDataList = null;
	/// <summary>
	/// Stops makeup materials from being appended a second time when StartPlayDance runs again for
	/// a replay.
	/// </summary>
	private bool hasAddMakeupData = false;
	private bool paused = false;
	/// <summary>
	/// Guards CloseVideoPopup so that teardown starts once. StopVideoAndBack clears it.
	/// </summary>
	private bool closeVideo = false;
	private bool haveVote = false;
	/// <summary>
	/// Starts true and is set false when the stage is built. A vote or a close sets it back to
	/// true, and the end of StartPlayDance then closes the popup.
	/// </summary>
	private bool votingFinished = true;
	/// <summary>
	/// Time.time plus 3 s, taken at the first vote. The end of playback waits for this moment so
	/// the vote effect can finish.
	/// </summary>
	private float voteFinishedTime = 0.0f;
	/// <summary>
	/// Keeps the StartPlayDanceEffect loop running. It is cleared after the dance animations or by
	/// teardown.
	/// </summary>
	private bool animIsPlaying = false;
	private Coroutine playDanceCoro = null;
	/// <summary>
	/// Keeps the StartPlayCameraAnim loop copying the animated camera pose each frame.
	/// </summary>
	private bool isCameraAnimPlaying = false;
	/// <summary>
	/// Ticks of 0.1 s counted by StartPlayDanceEffect, compared with effect and cheer times.
	/// </summary>
	private int timeRecord = 0;
	private Coroutine playDanceEffectCoro = null;
	private bool hasPlayed = false;
	private Coroutine ProgressBarCoro = null;
	/// <summary>
	/// Set when the picked song has been stopped, so that PauseAnimBgMusic does not start it again.
	/// </summary>
	private bool m_MusicIsStopped = false;

	/// <summary>
	/// Subscribes to the show and play signals, the name-button signal, the refresh signal and the
	/// back button. It hides the popup layers by scaling them to zero, so they keep their layout
	/// but are not seen.
	/// </summary>
	protected override void OnRegister()
	{
		base.OnRegister();

		gameData.showVideoPopupSignal.AddListener(ShowVideoPopup);
		gameData.playPopupVideoSignal.AddListener(StartInitVideoData);
		nameButtonSignal.AddListener(ProcessNameButtonClickEvent);
		refrehButtonSignal.AddListener(InitStoreUI);
		SubscribeToBackButtonEvent();

		if (shieldBg != null)
		{
			shieldBg.transform.localScale = Vector3.zero;
		}

		bgImageUI.transform.localScale = Vector3.zero;
		topShieldBg.transform.localScale = Vector3.zero;
		// No stage exists yet, so readiness starts false for anyone who polls gameData.
		gameData.videoIsReady = false;
	}

	/// <summary>
	/// Drops scene references, unsubscribes from every signal that OnRegister added, and clears the
	/// cached random clip so the next opening creates a new one.
	/// </summary>
	protected override void OnUnRegister()
	{
		hideTargetParent = null;
		transitionParent = null;
		showTargetParent = null;
		grayBg = null;
		gameData.curRandomVideoData = null;

		UnSubscribeFromBackButtonEvent();
		gameData.showVideoPopupSignal.RemoveListener(ShowVideoPopup);
		gameData.playPopupVideoSignal.RemoveListener(StartInitVideoData);
		nameButtonSignal.RemoveListener(ProcessNameButtonClickEvent);
		refrehButtonSignal.RemoveListener(InitStoreUI);

		// Frees assets loaded through Resources by the stage (animator controllers, materials,
		// prefabs) once nothing references them.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		// After Release the field is set to null, so the view must not open a clip again after
		// unregister.
		videoRenderTexture.Release();
		videoRenderTexture = null;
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
	/// Returns true to consume the press. During playback it closes the popup. While the popup is
	/// shown but not playing it swallows the press and does nothing. Otherwise it returns false so
	/// other listeners get the press.
	/// </summary>
	public bool HandleBackButtonPress()
	{
		if (this.isPlayingVideo)
		{
			this.votingFinished = true;
			CloseVideoPopup();
			return true;
		}
		else if (gameData.videoPopupIsShow)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Entry from showVideoPopupSignal. It resets both progress bars to empty at a fixed left
	/// offset, and ProcessStars(0) clears the stars and hides the tip without logging a vote,
	/// because pIsClicked is false. Then it builds the stage and shows the popup.
	/// </summary>
	private void ShowVideoPopup(RecordVideoData videoData)
	{
		this.progressFillBar.transform.localPosition = Vector3.left * 28;
		this.progressFillBarBg.transform.localPosition = Vector3.left * 28;
		this.progressFillBar.fillAmount = 0;
		this.progressFillBarBg.fillAmount = 0;

		this.haveVote = false;
		this.ProcessStars(0);

		InitVideoData(videoData);

		StartCoroutine(ShowVideoPopupCoro());
	}
	/// <summary>
	/// Keeps the popup and stage camera hidden until the main character's clothes have loaded. Then
	/// it shows them with the start button and begins playback, unless a playback is already
	/// running. This needs InitCameraData to have set mainCamera.
	/// </summary>
	private IEnumerator ShowVideoPopupCoro()
	{
		bgImageUI.transform.localScale = Vector3.zero;
		this.showTargetParent.transform.localScale = Vector3.zero;
		this.mainCamera.enabled = false;

		replayButton.SetActive(false);
		grayBgImage.SetActive(false);

		// No main character was created, so the popup stays hidden.
		if (characterControllers [0] == null) {
			yield break;
		}
		// Clothes load over several frames, so the check repeats each frame until IsAllClothReady
		// is true.
		while (!characterControllers [0].IsAllClothReady) {
			yield return new WaitForEndOfFrame ();
		}

		//update for hide bg object
		grayBgImage.SetActive(true);
		bgImageUI.transform.localScale = Vector3.one;
		this.showTargetParent.transform.localScale = Vector3.one;
		startPlayButton.SetActive (true);
		this.mainCamera.enabled = true;
		//end update

		if (this.gameData.isPlayingRecord) {
			yield break;
		}

		//log event
		this.pluginManager.LogEvent("VotingVideo_Store_Open");
		//end log event

		//update only for the first time video watching guide
		if ( !this.recordStateModel.HasKey("First_Time_Flow_VotingVideo_Store_Open") ) {
			this.recordStateModel.SetData("First_Time_Flow_VotingVideo_Store_Open", 1);
			this.pluginManager.LogEvent("First_Time_Flow_VotingVideo_Store_Open");
		}
		//end update

		this.gameData.isPlayingRecord = true;
		this.playDanceCoro = StartCoroutine(StartPlayDance());
	}

	/// <summary>
	/// Entry from playPopupVideoSignal. It builds the stage if needed and starts playback at once,
	/// without waiting for clothes in this method (StartPlayDance waits itself) and without the
	/// store-open logging.
	/// </summary>
	private void StartInitVideoData(RecordVideoData videoData)
	{
		InitVideoData(videoData);

		if (this.gameData.isPlayingRecord) {
			return;
		}
		this.gameData.isPlayingRecord = true;
		this.playDanceCoro = StartCoroutine(StartPlayDance());
	}

	/// <summary>
	/// Marks the popup shown and not ready, then builds the stage once per opening. Calls made
	/// while initVideoData is true only reset these two flags.
	/// </summary>
	private void InitVideoData(RecordVideoData videoData)
	{
		this.gameData.videoPopupIsShow = true;
		this.gameData.videoIsReady = false;

		//update: add a portrait render window
		if ( this.initVideoData == false ) {

			//log event for user exit share screen
			if (gameData.CurSceneID != GameSceneID.Show) {
				pluginManager.StartSceneEntryFlurry(EnteySceneClickType.From_Other, false, "Voting_PopUp");
			}
			//end log event
			
			this.initVideoData = true;

			if (shieldBg != null) {
				shieldBg.transform.localScale = Vector3.one;
			}

			//update for the video aspect error issue
			this.videoImage.GetComponent<RectTransform>().offsetMin = new Vector2(-this.viewRectSize.x * 0.5f, -this.viewRectSize.y * 0.5f);
			this.videoImage.GetComponent<RectTransform>().offsetMax = new Vector2(this.viewRectSize.x * 0.5f, this.viewRectSize.y * 0.5f);

			this.videoImage.texture = this.videoRenderTexture;
			float viewportRectHeight = this.videoImage.GetComponent<RectTransform>().GetHeight();
			float viewportRectWidth =  this.videoImage.GetComponent<RectTransform>().GetWidth();

			// Example: a 1024x1024 texture (ratio 1) in a 500x380 view (ratio 0.76) gives true.
			// Then gap = 500, height = 380/500 = 0.76 and y = 0.12, so the middle 76% of the rows
			// is shown. Otherwise the width is cropped the same way.
			bool widthIsGreater = ((float)this.videoImage.texture.height / (float)this.videoImage.texture.width) > (viewportRectHeight / viewportRectWidth);
			Rect uvRect = this.videoImage.uvRect;
			if (widthIsGreater) {
				float gap = viewportRectWidth / (float)this.videoImage.texture.width * (float)this.videoImage.texture.height;
				uvRect.height = viewportRectHeight / gap;
				uvRect.y = Mathf.Abs ( 1.0f - uvRect.height ) / 2.0f;
			}
			else {
				float gap = viewportRectHeight / (float)this.videoImage.texture.height * (float)this.videoImage.texture.width;
				uvRect.width = viewportRectWidth / gap;
				uvRect.x = Mathf.Abs ( 1.0f - uvRect.width ) / 2.0f;
			}
			this.videoImage.uvRect = uvRect;
			//end update

			this.votingFinished = false;
			this.bgImageUI.transform.localScale = Vector3.one;

			// A null clip means the random clip is played. The processRecordVideoSignal dispatch
			// below tells listeners that a recorded video is being processed.
			bool initWithRandomData = videoData == null;
			//add this at the video editor play
			this.gameData.processRecordVideoSignal.Dispatch(true);
			//end add

			this.allExistCharacterControllers = FindObjectsOfType<GameCharacterController>();
			for (int i = 0; i < allExistCharacterControllers.Length; ++i)
			{
				(allExistCharacterControllers[i].transform.parent).gameObject.SetActive(false);
				RandomControlControl RCC = allExistCharacterControllers[i].GetComponent<RandomControlControl>();
				if (RCC != null) {
					RCC.CanRandomAnim = false;
				}
			}

			//22Jul15 add for stopping the small dancer sounds
			this.soundManager.PauseSoundLayer(SoundLayer.Music);
			//end add

			if ( initWithRandomData ) {
				//new random version
				CreateRandomVideoData();
				// The int overload of Random.Range excludes its upper bound, so with a level count
				// of 10 the name index is 1 to 8.
				this.randomNameTxt.text = "Clip by : " + this.gameData.getPlayerName(UnityEngine.Random.Range(1, this.gameData.getLevelCount() - 1));
			} else {
				//normal final version
				this.recordVideoData = videoData;

				// A non-empty curVideoName is used as the credit. Otherwise a random player name
				// is used, as for the random clip.
				string videoName = string.IsNullOrEmpty(this.gameData.curVideoName) ? this.gameData.getPlayerName(UnityEngine.Random.Range(1, this.gameData.getLevelCount() - 1)) : this.gameData.curVideoName;
				this.randomNameTxt.text = "Clip by : " + videoName;
			}

			this.showTargetParent.transform.localScale = Vector3.one;
			if (this.hideTargetParent != null) {
				this.hideTargetParent.transform.localScale = Vector3.zero;
			}

			if (this.grayBg != null) {
				this.grayBg.transform.localScale = Vector3.zero;
			}

			// Root for the camera, characters, scene models and effects. Destroying it in
			// StopVideoAndBack removes them all.
			this.environmentParent = new GameObject("environmentParent_New");
			this.environmentParent.transform.position = Vector3.zero;
			this.environmentParent.transform.rotation = Quaternion.identity;
			this.environmentParent.transform.localScale = Vector3.one;

			//init all the environment parameters
			InitCameraData();
			InitCharacterData();
			InitMakeupData();
			InitSceneModels();
			InitAnimData();
			InitDanceEffectData();
			InitMorphData();

			for (int i = 0; i < allExistCharacterControllers.Length; ++i) {
				(allExistCharacterControllers[i].transform.parent).gameObject.SetActive(true);
			}

			// Moves the whole stage 1000 units along x, away from the main scene. The children
			// keep their local offsets.
			this.environmentParent.transform.position = Vector3.right * 1000;

			SetTimeText(this.totalTime);

			InitStoreUI ();
		}
	}
	/// <summary>
	/// Reuses the clip cached in gameData.curRandomVideoData, so repeated openings show the same
	/// random clip until teardown or unregister clears the cache.
	/// </summary>
	private void CreateRandomVideoData()
	{
		if ( this.gameData.curRandomVideoData != null ) {
			this.recordVideoData = this.gameData.curRandomVideoData;
			return;
		}

		this.gameData.curRandomVideoData = this.mainController.CreateRandomVideoData();
		this.recordVideoData = this.gameData.curRandomVideoData;
	}
	/// <summary>
	/// Creates the stage camera and the camera-animation rig under environmentParent. If either
	/// prefab is missing it returns early, and a missing camera prefab leaves mainCamera null.
	/// </summary>
	private void InitCameraData()
	{
		GameObject prefs = Resources.Load("Show/ShowRecordCamera", typeof(GameObject)) as GameObject;
		if (prefs == null) {
			return;
		}
		GameObject tempObj = Instantiate (prefs);
		this.mainCamera = tempObj.GetComponentInChildren<Camera>();
		tempObj.transform.SetParent (this.environmentParent.transform);

		GameObject cameraAnimPrefs = Resources.Load("Show/ShowCameraAnimParent", typeof(GameObject)) as GameObject;
		if (cameraAnimPrefs == null) {
			return;
		}
		this.cameraAnimParent = Instantiate(cameraAnimPrefs);
		this.cameraAnimParent.transform.SetParent(this.environmentParent.transform);

		// The count includes the new prefab's light, so this turns that light off only when
		// another light is already in the scene.
		if (GameObject.FindObjectsOfType<Light>().Length > 1
			&& tempObj.GetComponentInChildren<Light>() != null) {
			tempObj.GetComponentInChildren<Light>().enabled = false;
		}

		// Fixed starting pose of the camera and its parent. StartPlayDance applies the same values
		// again when the dance ends.
		this.mainCamera.transform.parent.localPosition = new Vector3(-0.0033f, 1.296504f, 5.730361f);
		this.mainCamera.transform.parent.localEulerAngles = new Vector3(10, -180, 0);
		this.mainCamera.transform.localPosition = Vector3.zero;
		this.mainCamera.transform.localEulerAngles = new Vector3(-6.712006f, 0.00124f, -0.00021f);
		this.mainCamera.targetTexture = this.videoRenderTexture;
	}
	/// <summary>
	/// Builds the main character in slot 0 with the clip's clothes, and crew members from
	/// crewGroupsList in slots 1 and 2. It places them by rolesPosIndex. Animators stay disabled
	/// until StartPlayDance. A crew group can use at most two slots.
	/// </summary>
	private void InitCharacterData()
	{
		if (recordVideoData == null) {
			return;
		}
		if (this.recordVideoData.allCloths == null || this.recordVideoData.allCloths.Count < 0) {
			return;
		}

		this.characterControllers = new GameCharacterController[3];
		this.shadowControllers = new GamePlayerShadowController[3];
		this.characterAnimators = new Animator[3];

		//Create main tallenor character
		this.characterControllers[0] = this.dressController.CreateNewCharaterTrans("pNewCharacter_main", DressPersonType.tallenor, 0);
		this.mCharacterTrans = this.characterControllers[0].mCharacterTrans;
		for (int i = 0; i < this.recordVideoData.allCloths.Count; ++i) {
			if (string.IsNullOrEmpty(this.recordVideoData.allCloths[i])) {
				continue;
			}
			// Clothing names that contain "helmet" are never applied to the main character.
			if (this.recordVideoData.allCloths[i].ToLower().Contains("helmet")) {
				continue;
			}
			this.characterControllers[0].RequestNewClothByDesign(recordVideoData.allCloths[i], false);
		}
		this.characterControllers[0].mCharacterRootTrans.SetParent(this.environmentParent.transform);
		this.characterAnimators[0] = this.characterControllers[0].GetComponent<Animator>();
		this.shadowControllers[0] = this.mCharacterTrans.GetComponent<GamePlayerShadowController>();

		this.animatorControllerGirl = Resources.Load(girlAnimatorControllerName, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
		this.characterAnimators[0].runtimeAnimatorController = this.animatorControllerGirl;
		this.characterAnimators[0].enabled = false;

		//Create other crew members
		if ( this.recordVideoData.crewIndex < this.gameData.crewGroupsList.Count - 1 ) {
			List<CrewRoleData> curCrewDataList = this.gameData.crewGroupsList[this.recordVideoData.crewIndex];
			for (int i = 0; i < curCrewDataList.Count; ++i) {
				DressPersonType curPersonType = (curCrewDataList[i].isGirl) ? DressPersonType.funny : DressPersonType.buddy;
				this.characterControllers[i + 1] = this.dressController.CreateNewCharaterTrans("pNewCharacter_" + (i + 1).ToString(), curPersonType, 0);
				this.characterControllers[i + 1].mCharacterRootTrans.SetParent(this.environmentParent.transform);
				string[] allTargetCloths = curCrewDataList[i].allCloths.ToArray();
				for ( int j = 0; j < allTargetCloths.Length; ++j ) {
					this.characterControllers[i + 1].RequestNewClothByDesign(allTargetCloths[j], false);
				}

				GameCrewRoleController crewController = this.characterControllers[i + 1].gameObject.AddComponent<GameCrewRoleController>();
				allTargetCloths = curCrewDataList[i].allMakeupTools.ToArray();
				for ( int k = 0; k < allTargetCloths.Length; ++k ) {
					crewController.SetMakeupData(allTargetCloths[k]);
				}

				this.characterAnimators[i + 1] = this.characterControllers[i + 1].GetComponent<Animator>();
				string targetAnimatorControllerName = curCrewDataList[i].isGirl ? girlAnimatorControllerName : boyAnimatorControllerName;
				this.characterAnimators[i + 1].runtimeAnimatorController = Resources.Load(targetAnimatorControllerName, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
				this.characterAnimators[i + 1].enabled = false;
				this.shadowControllers[i + 1] = this.characterControllers[i + 1].GetComponent<GamePlayerShadowController>();
			}
		}

		//place all the characters positions
		Vector3[] allPosIndex = new Vector3[3] {  Vector3.zero, 
			new Vector3( -1.0f, 0.0f, 0.085f - 0.985f), new Vector3 (1.0f, 0.0f, 0.085f - 0.985f) };
		// rolesPosIndex[i] picks the slot for character i. For example [1,0,2] puts the main
		// character at x = -1. Negative x fills rightCharacterAnimator, positive x fills
		// leftCharacterAnimator and zero fills centerCharacterAnimator.
		for (int i = 0; i < this.recordVideoData.rolesPosIndex.Count; ++i) {
			if (this.characterControllers.Length <= i) {
				continue;
			}
			this.characterControllers[i].mCharacterRootTrans.localPosition = allPosIndex[this.recordVideoData.rolesPosIndex[i]];
			if (this.characterControllers[i].mCharacterRootTrans.localPosition.x < 0) {
				this.rightCharacterAnimator = this.characterAnimators[i];
			}
			else if (this.characterControllers[i].mCharacterRootTrans.localPosition.x > 0) {
				this.leftCharacterAnimator = this.characterAnimators[i];
			}
			else {
				this.centerCharacterAnimator = this.characterAnimators[i];
			}
		}
	}
	/// <summary>
	/// Loads each named model from the Show folder. It strips VenueMaskMove objects and the
	/// "Effect" child, then places the model under the stage at scale 9. It keeps the first curtain
	/// or music model it finds by name; a later match replaces an earlier one.
	/// </summary>
	private void InitSceneModels()
	{
		if (recordVideoData == null) {
			return;
		}
		for (int i = 0; i < this.recordVideoData.sceneModels.Count; ++i) {
			if (string.IsNullOrEmpty(this.recordVideoData.sceneModels[i])) {
				continue;
			}
			GameObject prefs = Resources.Load("Show/" + this.recordVideoData.sceneModels[i], typeof(GameObject)) as GameObject;
			if (prefs == null) {
				continue;
			}
			GameObject tempObj = Instantiate (prefs);

			VenueMaskMove[] masks = tempObj.GetComponentsInChildren<VenueMaskMove>();
			for (int j = 0; j < masks.Length; ++j) {
				Destroy(masks[j].gameObject);
			}
			Transform effect = tempObj.transform.FindChild("Effect");
			if (effect != null) {
				Destroy(effect.gameObject);
			}
			tempObj.transform.SetParent(this.environmentParent.transform);
			tempObj.transform.localPosition = Vector3.back * 0.3f;
			tempObj.transform.localScale = Vector3.one * 9f;

			if (tempObj.transform.name.ToLower().Contains("curtain")) {
				curCurtainParent = tempObj;
			}
			else if (tempObj.transform.name.ToLower().Contains("music")) {
				curMusicParent = tempObj;
				// The stage music must not start on load. It is routed to the first mixer group
				// matching "Music" in TTMasterMixer, so music-layer volume settings apply to it.
				AudioSource ads = curMusicParent.GetComponentInChildren<AudioSource>();
				if (ads != null) {
					ads.playOnAwake = false;
					ads.Stop();

					//set the music source
					AudioMixer mixer = Resources.Load<AudioMixer>("TTMasterMixer");
					ads.outputAudioMixerGroup = mixer.FindMatchingGroups("Music")[0];
				}

				//update for playing picked song
				if ( recordVideoData.isPickedSong ) {
					PlayPickedSong();
				}
				//end
			}
		}
	}
	/// <summary>
	/// Always leaves animIndexList non-null, and empty when there is no data. Negative entries are
	/// dropped, so the remaining order is the play order.
	/// </summary>
	private void InitAnimData()
	{
		animIndexList = new List<int>();
		if (recordVideoData == null) {
			return;
		}
		if (this.recordVideoData.animOrderIndex == null) {
			return;
		}
		for ( int i = 0; i < this.recordVideoData.animOrderIndex.Count; ++i ) {
			if (this.recordVideoData.animOrderIndex[i] < 0) {
				continue;
			}

			animIndexList.Add(this.recordVideoData.animOrderIndex[i]);
		}
	}
	/// <summary>
	/// Instantiates the shared effects prefab and keeps its rose particle. It then parses entries
	/// such as "25,name" into a time of 25 ticks (2.5 s after the effects start) and an effect
	/// name. Entries with an unparsable time are skipped.
	/// </summary>
	private void InitDanceEffectData()
	{
		effectDataList = new List<RecordEffectData>();
		GameObject prefs = Resources.Load("Show/ShowPlayDanceEffects", typeof(GameObject)) as GameObject;
		if (prefs == null) {
			return;
		}
		GameObject tempObj = Instantiate (prefs);
		tempObj.transform.SetParent (this.environmentParent.transform);
		tempObj.transform.localPosition = Vector3.back * 0.3f;
		this.roseParticle = tempObj.transform.FindChild("RosePartile");

		if (recordVideoData == null || this.recordVideoData.danceEffectData == null) {
			return;
		}

		for (int i = 0; i < this.recordVideoData.danceEffectData.Count; ++i) {
			if (string.IsNullOrEmpty(this.recordVideoData.danceEffectData[i])) {
				continue;
			}
			string[] tempStrings = this.recordVideoData.danceEffectData[i].Split(new char[]{ ',' });
			int intValue = -1;
			if ( ! int.TryParse ( tempStrings[0], out intValue ) ) {
				continue;
			}
			this.effectDataList.Add ( new RecordEffectData ( intValue, tempStrings[1] ) );
		}
	}
	/// <summary>
	/// Parses entries of the form "step,value" into morphDataDic. The step is parsed as a
	/// DesignFaceStep name, and an unparsable value skips the entry.
	/// </summary>
	private void InitMorphData()
	{
		this.morphDataDic = new Dictionary<DesignFaceStep, int>();
		string tempStr = string.Empty;
		if (recordVideoData == null || recordVideoData.morphData == null) {
			return;
		}
		for (int i = 0; i < this.recordVideoData.morphData.Count; ++i) {
			if (string.IsNullOrEmpty(this.recordVideoData.morphData[i])) {
				continue;
			}
			string[] tempStrings = this.recordVideoData.morphData[i].Split(new char[]{ ',' });
			int intValue = 0;
			if (!int.TryParse(tempStrings[1], out intValue)) {
				continue;
			}
			DesignFaceStep faceIndex = (DesignFaceStep)Enum.Parse(typeof(DesignFaceStep), tempStrings[0]);
			if (this.morphDataDic.ContainsKey(faceIndex)) {
				this.morphDataDic.Remove(faceIndex);
			}
			this.morphDataDic.Add(faceIndex, intValue);
		}
	}
	/// <summary>
	/// Sets crew skin colors from crewSkinIndex[0] and [1], and makes sure the main character has a
	/// GameMorphController. It then sends each stored morph value through
	/// setTargetMorphValueByIndexSignal for mCharacterTrans.
	/// </summary>
	private void ProcessMorphDataToCharacter()
	{
		if (this.characterControllers[1] != null) {
			GameCrewRoleController crewController = this.characterControllers[1].gameObject.AddComponent<GameCrewRoleController>();
			crewController.SetSkinColor ( this.recordVideoData.crewSkinIndex [0] );
		}
		if (this.characterControllers[2] != null) {
			GameCrewRoleController crewController = this.characterControllers[2].gameObject.AddComponent<GameCrewRoleController>();
			crewController.SetSkinColor ( this.recordVideoData.crewSkinIndex [1] );
		}

		GameMorphController morphController = this.characterControllers[0].GetComponent<GameMorphController>();
		if (morphController == null) {
			morphController = this.characterControllers[0].gameObject.AddComponent<GameMorphController>();
		}
		foreach (DesignFaceStep curType in morphDataDic.Keys) {
			this.gameData.setTargetMorphValueByIndexSignal.Dispatch(this.mCharacterTrans, curType, morphDataDic[curType]);
		}
	}
	/// <summary>
	/// Adds a default eyelash item to the clip's own makeup list when none is present, so a later
	/// opening of the same clip already has it. Each usable item becomes a TallenorAssetData
	/// holding a copy of its first material.
	/// </summary>
	private void InitMakeupData()
	{
		this.makeupDataList = new List<TallenorAssetData>();
		if (recordVideoData == null || this.recordVideoData.allMakeupTools == null) {
			return;
		}

		bool hasEyelash = false;
		for (int i = 0; i < this.recordVideoData.allMakeupTools.Count; ++i) {
			if (this.recordVideoData.allMakeupTools[i].Contains("eyelash")) {
				hasEyelash = true;
			}
		}
		if (!hasEyelash) {
			this.recordVideoData.allMakeupTools.Add("eyelash_001_1");
		}

		for (int i = 0; i < this.recordVideoData.allMakeupTools.Count; ++i) {
			if (string.IsNullOrEmpty(this.recordVideoData.allMakeupTools[i])) {
				continue;
			}
			TallenorAssetsHolder tempHolder = this.tallenorAssetsManager.GetTallenorAssetsHolderById(this.recordVideoData.allMakeupTools[i]);
			// Items whose holder has no material entries, or whose material path does not load,
			// are not used.
			if (tempHolder.materialHolderList == null || tempHolder.materialHolderList.Count < 1) {
				continue;
			}
			TallenorAssetData assetData = new TallenorAssetData();
			assetData.InitAssetData(tempHolder);
			Material tempMat = Resources.Load<Material>(tempHolder.materialHolderList[0].materialPath);
			if (tempMat == null) {
				continue;
			}
			tempMat = Instantiate< Material >(tempMat);
			assetData.targetMats.Add( tempMat );
			this.makeupDataList.Add(assetData);
		}
		Debug.LogError("makeupDataList: " + this.makeupDataList.Count);
	}
	/// <summary>
	/// Runs once per stage build because of hasAddMakeupData. Each makeup item is matched by
	/// category to a renderer name (head, eyeshadow or eyelash). A copy of Show/MakeupMat, carrying
	/// the item's texture, is appended as an extra material on that renderer. Items of other
	/// categories or with no matching renderer are skipped.
	/// </summary>
	private void ProcessMakeupDataToCharacter()
	{
		if (this.hasAddMakeupData) {
			return;
		}
		this.hasAddMakeupData = true;
		foreach (TallenorAssetData curData in this.makeupDataList) {
			string targetName = string.Empty;
			switch ( curData.targetCategoryType) {
			case AssetCategoryType.Makeup_Lipstick:
			case AssetCategoryType.Makeup_Lipgloss:
			case AssetCategoryType.Makeup_Cheek:
			case AssetCategoryType.Makeup_Painting:
				targetName = "head";
				break;
			case AssetCategoryType.Makeup_Eyeline:
			case AssetCategoryType.Makeup_EyeShadow:
				targetName = "eyeshadow";
				break;
			case AssetCategoryType.Makeup_Eyelash:
				targetName = "eyelash";
				break;
			}
			if (curData.targetMats[0] == null) {
				continue;
			}
			if ( string.IsNullOrEmpty ( targetName ) ) {
				continue;
			}
			SkinnedMeshRenderer targetRender = GetTargetRenderByName(targetName);
			if ( targetRender == null ) {
				continue;
			}
			Material defaultMat = Resources.Load("Show/MakeupMat", typeof(Material)) as Material;
			Material tempMat = Instantiate<Material>(defaultMat);
			tempMat.mainTexture = curData.targetMats[0].mainTexture;
			List<Material> allMats = new List<Material>();
			for (int i = 0; i < targetRender.materials.Length; ++i) {
				allMats.Add(targetRender.materials[i]);
			}
			allMats.Add(tempMat);
			targetRender.materials = allMats.ToArray();
		}
	}
	/// <summary>
	/// Returns the first skinned renderer under the main character whose name contains pName, or
	/// null if there is none.
	/// </summary>
	private SkinnedMeshRenderer GetTargetRenderByName(string pName)
	{
		SkinnedMeshRenderer targetRender = null;
		SkinnedMeshRenderer[] renderers = this.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < renderers.Length; ++i) {
			if (renderers[i].name.Contains(pName)) {
				targetRender = renderers[i];
				break;
			}
		}
		return targetRender;
	}

	/// <summary>
	/// Cleans the makeup asset data and drops references to stage objects. The objects themselves
	/// are destroyed with environmentParent in StopVideoAndBack, which calls this afterwards. The
	/// girl animator controller is unloaded last.
	/// </summary>
	private void ClearVideoData()
	{
		if (this.makeupDataList != null) {
			for ( int i = 0; i < this.makeupDataList.Count; ++i ) {
				this.makeupDataList[i].CleanAll();
			}
		}
		this.hasAddMakeupData = false;
		this.makeupDataList = null;

		this.roseParticle = null;

		if (this.effectDataList != null) {
			for ( int i = 0; i < this.effectDataList.Count; ++i ) {
				this.effectDataList[i] = null;
			}
		}
		this.effectDataList = null;
		this.animIndexList = null;

		this.curCurtainParent = null;
		this.curMusicParent = null;

		this.mainCamera = null;
		this.cameraAnimParent = null;

		if (this.characterControllers != null && this.characterControllers.Length > 0) {
			this.characterControllers[0] = null;
		}
		this.mCharacterTrans = null;

		if (this.characterAnimators != null && this.characterAnimators.Length > 0 && this.characterAnimators[0] != null) {
			this.characterAnimators[0].runtimeAnimatorController = null;
		}

		Resources.UnloadAsset(this.animatorControllerGirl);
	}

	/// <summary>
	/// Maps named button clicks from nameButtonSignal. Star N lights N+1 stars and counts as a
	/// vote, and "VotingStarFinished" closes the popup.
	/// </summary>
	private void ProcessNameButtonClickEvent(string pName)
	{
		switch ( pName ) {
		case "VotingStar0":
			ProcessStars(1, true);
			break;
		case "VotingStar1":
			ProcessStars(2, true);
			break;
		case "VotingStar2":
			ProcessStars(3, true);
			break;
		case "VotingStarFinished":
			this.votingFinished = true;
			CloseVideoPopup();
			break;
		case "VideoSpecialOffer":
			//log event
			this.pluginManager.LogEvent("Voting_popup_click_on_special_offer");
			this.pluginManager.LogEvent("Special_offer_click");
			//end log event
			break;
		}
	}

	/// <summary>
	/// Starts teardown once. Repeat calls do nothing until StopVideoAndBack has cleared closeVideo.
	/// </summary>
	private void CloseVideoPopup()
	{
		if (!this.closeVideo) {

			//log event for user exit share screen
			if (gameData.CurSceneID != GameSceneID.Show) {
				this.pluginManager.ShowSceneEndDurationFlurry("Voting_PopUp", false);
				this.pluginManager.LogEvent("Rank_Watch_Video_Completed");
			}
			//end log event

			this.closeVideo = true;
			StartCoroutine(StopVideoAndBack());
		}
	}
	/// <summary>
	/// Lights the first pTapedIndex stars through each star's first child; for example 2 lights
	/// stars 0 and 1. A click also logs the vote, plays the vote sound on the first vote only, and
	/// marks voting done. If no playback is running, it shields input and closes the popup about
	/// 3.3 s later.
	/// </summary>
	private void ProcessStars(int pTapedIndex, bool pIsClicked = false)
	{
		if ( pIsClicked ) {
			//update only for the first time video watching guide
			if ( !this.gameData.isGuideOver(this.recordStateModel.curGuideIndex) ) {
				this.pluginManager.LogEvent("First_Time_Flow_Voting_Video_Vote");
			}
			//end update

			//log event
			if (gameData.CurSceneID != GameSceneID.Show) {
				this.pluginManager.LogEvent("Rank_Watched_Video_Vote");
			}
			//end log event

			if ( !this.haveVote ) {
				//otherwise scoreEffect duplicated trigger
				this.soundManager.PlaySound(CustomSoundMapping.Map.ShowVoteEffect, SoundLayer.Main, false);

				this.voteFinishedTime = Time.time + 3.0f;
			}
			//end

			this.haveVote = true;
			this.votingFinished = true;

			// During playback the close happens at the end of StartPlayDance instead, after
			// voteFinishedTime has passed.
			if (!this.gameData.isPlayingRecord) {
				this.topShieldBg.transform.localScale = Vector3.one;
				Invoke("VoteToCloseVideo", 0.3f);
			}
		}

		this.votingTip.SetActive (false);
		for (int i = 0; i < 3; ++i) {
			this.votingStars[i].transform.GetChild(0).localScale = Vector3.zero;
		}
		for (int i = 0; i < pTapedIndex; ++i) {
			this.votingStars[i].transform.GetChild(0).localScale = Vector3.one;
		}
	}
	/// <summary>
	/// The tip shows only when the player has not voted yet.
	/// </summary>
	private void ShowVotingTip()
	{
		if (!this.haveVote) {
			this.votingTip.SetActive (true);
		}
	}
	/// <summary>
	/// Second stage of the delayed close: 0.3 s from ProcessStars, then 3 s here.
	/// </summary>
	private void VoteToCloseVideo()
	{
		Invoke ("CloseVideoPopup", 3.0f);
	}
	/// <summary>
	/// Runs one playback. It waits for clothes, applies morphs and makeup, and poses everyone in
	/// Idle. It waits on delayPlayVideo and the picked song, then starts the progress bar, effects,
	/// music and camera. It plays two dance blends, waits out the 15.5 s window, returns to Idle
	/// with the replay button, and closes if voting is done.
	/// </summary>
	private IEnumerator StartPlayDance()
	{
		//log event for user enter
		if (gameData.CurSceneID != GameSceneID.Show) {
			pluginManager.ShowSceneStartDurationFlurry("Voting_PopUp", false);
			pluginManager.SceneEntryRecord("Voting_PopUp", false);
		}
		//end log event

		this.replayButton.SetActive(false);
		this.startPlayButton.SetActive(false);
		this.transitionParent.transform.localScale = Vector3.zero;
		this.transitionParent.transform.GetChild(0).localScale = Vector3.zero;
		this.grayBgImage.SetActive(false);

		// Set before any wait so that the effect loop started later sees it as true.
		animIsPlaying = true;

		if ( this.characterControllers[0] == null ) {
			yield break;
		}

		while (!this.characterControllers[0].IsAllClothReady ) {
			yield return new WaitForEndOfFrame();
		}

		this.gameData.enableMeshRenderCloth.Dispatch(true);

		ProcessMorphDataToCharacter();
		ProcessMakeupDataToCharacter();
		// Each animator is enabled for one frame to take the Idle pose and is then disabled. The
		// characters stay frozen in that pose while delayPlayVideo holds the start.
		this.centerCharacterAnimator.enabled = true;
		this.centerCharacterAnimator.Play("Idle", 0, 0.0f);
		if (this.leftCharacterAnimator != null) {
			this.leftCharacterAnimator.enabled = true;
			this.leftCharacterAnimator.Play("Idle", 0, 0.0f);
		}
		if (this.rightCharacterAnimator != null) {
			this.rightCharacterAnimator.enabled = true;
			this.rightCharacterAnimator.Play("Idle", 0, 0.0f);
		}

		for (int i = 0; i < shadowControllers.Length; ++i) {
			if (shadowControllers[i] == null) {
				continue;
			}
			shadowControllers[i].offsetPos = Vector3.up * 0.01f;
		}

		yield return new WaitForEndOfFrame();
		this.characterAnimators[0].enabled = false;
		if (this.characterAnimators[1] != null) {
			this.characterAnimators[1].enabled = false;
		}
		if (this.characterAnimators[2] != null) {
			this.characterAnimators[2].enabled = false;
		}

		// Tells listeners that the stage is built and posed. The loop below continues once
		// gameData.delayPlayVideo is false.
		this.gameData.videoIsReady = true;

		//Modified for the Mobile phone testing game crash.
		while(this.gameData.delayPlayVideo)
		{
			yield return new WaitForEndOfFrame();
		}
		this.characterAnimators[0].enabled = true;
		if (this.characterAnimators[1] != null) {
			this.characterAnimators[1].enabled = true;
		}
		if (this.characterAnimators[2] != null) {
			this.characterAnimators[2].enabled = true;
		}

		//update for playing picked song
		yield return WaitForSongPrepare();
		//end

		float timeCount = Time.time + 15.5f;
		ProgressBarCoro = StartCoroutine(StartProgressBar());

		this.gameData.canPlayDanceEffect = true;
		playDanceEffectCoro = StartCoroutine(StartPlayDanceEffect());

		this.isPlayingVideo = true;
		yield return new WaitForSeconds(0.1f);
		// The music starts 0.1 s after the effect ticks begin.
		PlayAnimBgMusic();

		this.isCameraAnimPlaying = true;
		StartCoroutine(StartPlayCameraAnim(1));

		// Exactly two entries of animIndexList are played. The first is held until the center
		// animator leaves "Blend Tree". The second is followed by a fixed 6 s. Side characters get
		// the value mapped by GetAnimatorAnimIndex.
		for ( int i = 0; i < 2; ++i ) {
			Debug.LogWarning("index [" + i + "] target anim index is " + this.animIndexList[i]);

			if ( this.animIndexList[i] < 0 ) {
				continue;
			}

			this.centerCharacterAnimator.SetFloat("Blend", this.animIndexList[i]);
			this.centerCharacterAnimator.Play("Blend Tree", 0, 0);

			if ( this.leftCharacterAnimator != null ) {
				this.leftCharacterAnimator.SetFloat("Blend", GetAnimatorAnimIndex(this.animIndexList[i]));
				this.leftCharacterAnimator.Play("Blend Tree", 0, 0);
			}

			if ( this.rightCharacterAnimator != null ) {
				this.rightCharacterAnimator.SetFloat("Blend", GetAnimatorAnimIndex(this.animIndexList[i]));
				this.rightCharacterAnimator.Play("Blend Tree", 0, 0);
			}

			yield return new WaitForEndOfFrame();
			if (i < 1) {
				while (this.centerCharacterAnimator.GetCurrentAnimatorStateInfo(0)
					.IsName("Blend Tree")) {
					yield return new WaitForEndOfFrame();
				}
			}
		}

		//music play delay correction
		yield return new WaitForSeconds(6.0f);

		// The music stops at once here, and the camera loop ends. If a close has started, teardown
		// handles the rest.
		this.StopAnimBgMusic(true);
		this.isCameraAnimPlaying = false;
		if ( this.closeVideo ) {
			yield break;
		}

		// Ends the effect loop. The code then waits until the 15.5 s deadline before resetting
		// effects and the camera.
		animIsPlaying = false;
		yield return new WaitForSeconds(0.1f);

		while (timeCount > Time.time) {
			yield return new WaitForEndOfFrame();
		}
		this.gameData.enableMeshRenderCloth.Dispatch(false);
		this.gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Light_Effect_unSelect");
		this.gameData.canPlayDanceEffect = false;

		//reset the camera again
		this.mainCamera.transform.parent.localPosition = new Vector3(-0.0033f, 1.296504f, 5.730361f);
		this.mainCamera.transform.parent.localEulerAngles = new Vector3(10, -180, 0);
		this.mainCamera.transform.localPosition = Vector3.zero;
		this.mainCamera.transform.localEulerAngles = new Vector3(-6.712006f, 0.00124f, -0.00021f);

		// If voting is already done, the top shield blocks further input while the popup waits to
		// close.
		if ( this.votingFinished ) {
			this.topShieldBg.transform.localScale = Vector3.one;
		}
		ShowVotingTip();

		centerCharacterAnimator.Play("Idle", 0, 0.0f);
		if (leftCharacterAnimator != null) {
			leftCharacterAnimator.enabled = true;
			leftCharacterAnimator.Play("Idle", 0, 0.0f);
		}
		if (rightCharacterAnimator != null) {
			rightCharacterAnimator.enabled = true;
			rightCharacterAnimator.Play("Idle", 0, 0.0f);
		}
		//enable the bg
		grayBgImage.SetActive(true);
		replayButton.SetActive(true);
		//add delay to prevent peering
		yield return new WaitForEndOfFrame();
		// The one-frame enable and disable again freezes everyone in Idle behind the replay
		// button.
		this.characterAnimators[0].enabled = false;
		if (this.characterAnimators[1] != null) {
			this.characterAnimators[1].enabled = false;
		}
		if (this.characterAnimators[2] != null) {
			this.characterAnimators[2].enabled = false;
		}

		yield return new WaitForSeconds(0.5f);
		this.isPlayingVideo = false;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// isPlayingRecord becomes false here, so a later star click schedules the close itself.
		this.gameData.isPlayingRecord = false;
		this.gameData.popupVideoPlayEndSignal.Dispatch();

		//update for close not clicked before
		if (this.votingFinished) {
			while (this.voteFinishedTime > Time.time) {
				yield return new WaitForEndOfFrame();
			}
			CloseVideoPopup();
		}
		//end
	}
	/// <summary>
	/// Plays a camera state chosen by pIndex (0, 1 or 2; any other value ends at once). Each frame
	/// it moves the camera's parent onto the rig's "camera" child and aims at "cameratarget" until
	/// isCameraAnimPlaying is cleared.
	/// </summary>
	private IEnumerator StartPlayCameraAnim(int pIndex)
	{
		if (this.cameraAnimParent == null) {
			Debug.LogError("cameraAnimParent is null !");
			yield break;
		}

		Animator cameraAnimator = this.cameraAnimParent.GetComponentInChildren<Animator>();
		if (cameraAnimator == null) {
			Debug.LogError("cameraAnimator is null !");
			yield break;
		}
		int animCount = this.animIndexList.Count;
		string animStateName = string.Empty;
		switch (pIndex) {
		case 0:
			animStateName = "StartEntry";
			break;
		case 1:
			animStateName = "stage_dance_001";
			// A clip with exactly eight animation entries sets the "Short" flag on the camera
			// animator.
			if (animCount == 8) {
				cameraAnimator.SetBool("Short", true);
			}
			else {
				cameraAnimator.SetBool("Short", false);
			}
			break;
		case 2:
			animStateName = "End";
			break;
		}

		if (string.IsNullOrEmpty(animStateName)) {
			yield break;
		}
		cameraAnimator.Play(animStateName, 0, 0.0f);

		Transform followTrans = this.cameraAnimParent.transform.GetChild(0).FindChild("camera");
		Transform focusTrans = this.cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");

		while (this.isCameraAnimPlaying) {
			yield return new WaitForEndOfFrame();
			this.mainCamera.transform.parent.position = followTrans.position;
			if (pIndex != 100) {
				this.mainCamera.transform.LookAt(focusTrans);
			}
			else {
				Vector3 characterPos = this.centerCharacterAnimator.transform.GetChild(0).position;
				characterPos.y = 1.2f;
				Vector3 targetDir = characterPos - this.mainCamera.transform.position;
				Quaternion rotation = Quaternion.LookRotation(targetDir);
				this.mainCamera.transform.rotation = rotation;
			}
		}
	}
	/// <summary>
	/// Every 0.1 s it raises timeRecord and fires every effect at the front of a copy of the list
	/// whose time equals the tick. Entries are consumed from the front only, so they must be in
	/// ascending time order.
	/// </summary>
	private IEnumerator StartPlayDanceEffect()
	{
		int curIndex = 0;

		timeRecord = 0;
		List<RecordEffectData> tempEffectDataList = new List<RecordEffectData>(this.effectDataList);

		while ( this.animIsPlaying ) {
			yield return new WaitForSeconds ( 0.1f );
			timeRecord += 1;
			//if is play effect
			while ( tempEffectDataList.Count > 0 ) {
				if ( tempEffectDataList[0].timeIndex == this.timeRecord ) {
					this.gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, tempEffectDataList[0].effectName);
					tempEffectDataList.RemoveAt(0);
				}
				else {
					break;
				}
			}

			// Scans cheer times from the last match onward. For cheer times [10, 30], cheers play
			// at about 1 s and 3 s.
			for ( int i = curIndex; i < this.recordVideoData.cheerAudioList.Count; ++i ) {
				if ( this.recordVideoData.cheerAudioList[i] == this.timeRecord ) {
					this.soundManager.PlaySound(CustomSoundMapping.Map.ShowRandomCheer, SoundLayer.Main, false);
					curIndex = i;
					break;
				}
			}
		}
	}
	/// <summary>
	/// Fills the bar by deltaTime/15.5 each frame, so it is full after about 15.5 s. The countdown
	/// text drops by one each second from 15 and shows 00:00 at the end.
	/// </summary>
	private IEnumerator StartProgressBar()
	{
		totalTime = 15;
		float timeCount = Time.time + 1.0f;
		this.progressFillBar.fillAmount = 0.0f;
		SetTimeText(totalTime);
		float speed = 1 / 15.5f;
		float time = Time.time + 15.5f;

		while (time > Time.time) {
			this.progressFillBar.fillAmount = Mathf.Clamp(this.progressFillBar.fillAmount + Time.deltaTime * speed, 0.0f, 1.0f);
			if (timeCount < Time.time) {
				timeCount = Time.time + 1.0f;
				totalTime = Mathf.Clamp(totalTime - 1, 0, 15);
				SetTimeText(totalTime);
			}
			yield return new WaitForEndOfFrame();
		}

		totalTime = 0;
		SetTimeText(totalTime);
	}
	/// <summary>
	/// Formats seconds as mm:ss; for example 75 gives "01:15". The background bar is pushed 0.05 to
	/// 0.2 ahead of the fill at random, and never moves backward.
	/// </summary>
	private void SetTimeText(int pTime)
	{
		TimeSpan cTime = TimeSpan.FromSeconds((double)pTime);
		this.timeText.text = string.Format("{0:D2}:{1:D2}", cTime.Minutes, cTime.Seconds);
		float value = this.progressFillBar.fillAmount + UnityEngine.Random.Range(0.05f, 0.2f);
		value = value > this.progressFillBarBg.fillAmount ? value : this.progressFillBarBg.fillAmount;
		this.progressFillBarBg.fillAmount = Mathf.Clamp(value, 0.0f, 1.0f);
	}
	/// <summary>
	/// Translates a dance index through gameData.danceAnimIndexDic for the side characters. Indexes
	/// that are missing, or a missing dictionary, pass through unchanged.
	/// </summary>
	private int GetAnimatorAnimIndex(int pIndex)
	{
		if ( this.gameData.danceAnimIndexDic == null ) {
			return pIndex;
		}
		if ( this.gameData.danceAnimIndexDic.ContainsKey(pIndex) ) {
			return this.gameData.danceAnimIndexDic[pIndex];
		}
		return pIndex;
	}
	/// <summary>
	/// Teardown. It stops the coroutines first so they cannot touch stage objects destroyed later.
	/// It then restores the main character and sound layers, hides the popup, destroys the stage
	/// and clears the data. One frame later it frees assets and returns to the main scene.
	/// </summary>
	private IEnumerator StopVideoAndBack()
	{
		if (this.ProgressBarCoro != null) {
			StopCoroutine(this.ProgressBarCoro);
		}

		this.gameData.videoIsReady = false;
		this.initVideoData = false;

		// paused is read before it is reset below, so a paused clip can send "VideoPause" through
		// handleNameButtonSignal after the first frame.
		bool tempPaused = this.paused;
		gameData.showEffectRoseSingal.Dispatch(2);
		this.animIsPlaying = false;
		this.isCameraAnimPlaying = false;

		if (this.playDanceCoro != null) {
			StopCoroutine(this.playDanceCoro);
		}
		if (this.playDanceEffectCoro != null) {
			StopCoroutine(this.playDanceEffectCoro);
		}

		// Restores the dress controller's own character as the current one.
		this.dressController.RemoveCharacterController("pNewCharacter");
		this.dressController.mCurCharacterController = this.dressController.mCharacterController;

		//23Jul15 ensure stopping the small-dancer sound
		this.soundManager.UnPauseSoundLayer(SoundLayer.Music);
		this.soundManager.StopSoundLayer(SoundLayer.Main);
		//end

		yield return new WaitForEndOfFrame();
		this.transitionParent.transform.localScale = Vector3.zero;
		this.transitionParent.transform.GetChild(0).localScale = Vector3.zero;
		if (tempPaused) {
			handleNameButtonSignal.Dispatch("VideoPause");
		}

		//add this at the video editor play
		this.gameData.processRecordVideoSignal.Dispatch(false);
		//end add

		this.showTargetParent.transform.localScale = Vector3.zero;
		if (this.hideTargetParent != null) {
			this.hideTargetParent.transform.localScale = Vector3.one;
		}

		if (this.grayBg != null) {
			this.grayBg.transform.localScale = Vector3.one;
		}

		if (shieldBg != null) {
			shieldBg.transform.localScale = Vector3.zero;
		}

		bgImageUI.transform.localScale = Vector3.zero;

		GameObject.Destroy(this.environmentParent);
		this.gameData.isPlayingRecord = false;
		this.topShieldBg.transform.localScale = Vector3.zero;

		this.closeVideo = false;
		this.timeRecord = 0;
		this.paused = false;
		// Time scale goes back to normal in case playback changed it.
		Time.timeScale = 1.0f;
		PauseAnimBgMusic(false);
		this.StopAnimBgMusic();
		this.soundManager.StopSoundLayer(SoundLayer.Main);

		this.videoRenderTexture.Release();
		if (this.dressController.mCharacterRootTrans != null) {
			((this.dressController.mCharacterRootTrans).gameObject).SetActive(true);
		}
		ClearVideoData();

		this.recordVideoData = null;

		yield return new WaitForEndOfFrame();

		// The random clip cache is cleared one frame after the stage is gone, so the next random
		// opening creates a new clip.
		this.gameData.curRandomVideoData = null;

		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		this.gameData.ChangeMainSceneIdSignal.Dispatch(GameSceneID.MainScene);
		nameButtonSignal.Dispatch("VotingClosePopup");
		this.gameData.videoPopupIsShow = false;
	}
	/// <summary>
	/// Does nothing when the music layer is muted or the stage has no music model. A prepared
	/// picked song plays through musicManager; otherwise the stage AudioSource plays from the start
	/// at full volume.
	/// </summary>
	private void PlayAnimBgMusic()
	{
		if (soundManager.IsLayerMuted(SoundLayer.Music)) {
			return;
		}
		if ( this.curMusicParent == null ) {
			return;
		}
		AudioSource ads = this.curMusicParent.GetComponentInChildren<AudioSource>();
		if (ads == null) {
			return;
		}
		//update for playing picked song
		if (PickedSongAvailable) {
			this.musicManager.MusicPlay();
			this.m_MusicIsStopped = false;
			return;
		}
		//end
		ads.volume = 1.0f;
		ads.time = 0.0f;
		ads.Play();
	}
	/// <summary>
	/// The Main sound layer is paused or resumed first, even when the music layer is muted. After
	/// that, a picked song that has not been stopped goes through musicManager; otherwise the stage
	/// AudioSource is paused or resumed.
	/// </summary>
	private void PauseAnimBgMusic(bool pPause)
	{
		if (pPause) {
			this.soundManager.PauseSoundLayer(SoundLayer.Main);
		} else {
			this.soundManager.UnPauseSoundLayer(SoundLayer.Main);
		}

		if (soundManager.IsLayerMuted(SoundLayer.Music)) {
			return;
		}
		if ( this.curMusicParent == null ) {
			return;
		}
		AudioSource ads = this.curMusicParent.GetComponentInChildren<AudioSource>();
		if ( ads == null ) {
			return;
		}
		//update for playing picked song
		if ( PickedSongAvailable && !this.m_MusicIsStopped ) {
			if ( pPause ) this.musicManager.MusicPause();
			else this.musicManager.MusicPlay();
			return;
		}
		//end
		if ( pPause ) ads.Pause();
		else ads.Play();
	}
	/// <summary>
	/// Three cases: a gradual stop fades the stage AudioSource to zero over 1 s with LeanTween; a
	/// prepared picked song stops through musicManager and is marked stopped; otherwise the stage
	/// source stops at once.
	/// </summary>
	private void StopAnimBgMusic(bool pAtOnece = false)
	{
		if (soundManager.IsLayerMuted(SoundLayer.Music)) {
			return;
		}
		if ( this.curMusicParent == null ) {
			return;
		}
		AudioSource ads = this.curMusicParent.GetComponentInChildren<AudioSource>();
		if ( ads == null ) {
			return;
		}

		Debug.LogError("RankVideoListDebug->StopAnimBgMusic: PickedSongAvailable: " + PickedSongAvailable + ", pAtOnece: " + pAtOnece);
		if ( !pAtOnece && !PickedSongAvailable ) {
			LeanTween.value(this.gameObject, 1.0f, 0.0f, 1.0f).
				setOnUpdate(ChangeAudioVolume);
		}
		else if ( PickedSongAvailable ) {
			this.musicManager.MusicStop();
			this.m_MusicIsStopped = true;
		}
		else {
			ads.Stop ();
		}
	}
	/// <summary>
	/// LeanTween update callback for the fade. It sets the volume and stops the source when the
	/// value reaches 0. A picked song is left alone.
	/// </summary>
	private void ChangeAudioVolume(float pValue)
	{
		//update for playing picked song
		if ( PickedSongAvailable ) {
			return;
		}
		//end
		if ( this.curMusicParent == null ) {
			return;
		}
		AudioSource ads = this.curMusicParent.GetComponentInChildren<AudioSource>();
		if ( ads == null ) {
			return;
		}
		ads.volume = pValue;
		if (pValue == 0) {
			ads.Stop();
		}
	}

	public GameObject viewRectPointTrans;
	/// <summary>
	/// Size of the video image in canvas units, used to size videoImage and the camera viewport.
	/// </summary>
	public Vector2 viewRectSize = new Vector2 ( 500, 380 );

	/// <summary>
	/// Converts the video area into a normalized camera viewport rect. Example: a 1000x800 canvas,
	/// a 500x380 area and a center at (400, 300) from bottomLeftAnchor give x = 0.15, y = 0.1375,
	/// width 0.5 and height 0.475. The clamp stops the origin going below 0.
	/// </summary>
	private void InitModelCameraViewportRect(Camera pCamera)
	{
		//get the parent canvas 
		RectTransform parentCanvas = this.GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
		if ( parentCanvas == null ) {
			Debug.LogError("Parent Size Not Get !");
			return;
		}

		//get the canvas width and height
		float canvasWidth = parentCanvas.rect.width;
		float canvasHeight = parentCanvas.rect.height;

		Vector3 tempPos = this.bottomLeftAnchor.transform.InverseTransformPoint ( this.viewRectPointTrans.transform.position );

		//->x
		float viewRectWidthPix = this.viewRectSize.x;
		float xNor = viewRectWidthPix / canvasWidth;
		//->y
		float viewRectHeightPix = this.viewRectSize.y;
		float yNor = viewRectHeightPix / canvasHeight;

		//->x
		float viewRectNorXPos = (Mathf.Clamp(tempPos.x - viewRectWidthPix * 0.5f, 0, float.MaxValue)) / canvasWidth;
		//->y
		float viewRectNorYPos = (Mathf.Clamp(tempPos.y - viewRectHeightPix * 0.5f, 0, float.MaxValue)) / canvasHeight;

		//init the camera rect
		Rect camRect = new Rect(viewRectNorXPos, viewRectNorYPos, xNor, yNor);
		pCamera.rect = camRect;
		pCamera.clearFlags = CameraClearFlags.Nothing;
		Debug.LogWarning("rect size " + camRect);
	}

	/// <summary>
	/// Hides the store panel once the full version is bought, and logs an impression otherwise.
	/// Then it moves the video panel's x to halfway between the store's "RightPoint" and
	/// bottomLeftAnchor, with local y 0. The refresh signal calls it again, so the layout updates
	/// after a purchase.
	/// </summary>
	private void InitStoreUI()
	{
		if (StoreData.Instance.IsPurchased(GameProductID.FullVersion)) {
			this.storeUIParent.transform.localScale = Vector3.zero;
			this.storeUIParent.transform.localPosition = Vector3.zero;
		} 
		else 
		{
			//update add log event
			this.pluginManager.LogEvent("Voting_popup_impression_with_special_offer");
			this.pluginManager.LogEvent("Special_offer_impression");
			//end update add log event
		}

		//position the store ui if adjustment needed
		//store ui pivot point located at Right: (0.5, 0, 0.5) right-middle
		//video UI pivot point  located at Right: (0.5, 0, 0.5) right-middle
		//video UI pivot point  located at Bottom: (0.5, 0.5, 0) middle-bottom
		Transform storeRightPoint = this.storeUIParent.transform.FindChild("RightPoint");
		Vector3 middleRightPos = (storeRightPoint.transform.position + this.bottomLeftAnchor.transform.position) * 0.5f;
		Vector3 tempVector3 = this.videoUIParent.transform.position;
		tempVector3.x = middleRightPos.x;
		this.videoUIParent.transform.position = tempVector3;//the correct x;
		tempVector3 = this.videoUIParent.transform.localPosition;
		tempVector3.y = 0.0f;
		this.videoUIParent.transform.localPosition = tempVector3;//the correct y;
	}

	//for the restart button click log event
	public void ClickRestartButtonEvent()
	{
		// The event name depends on whether the restart happened from the main scene.
		string logEventName = (this.gameData.CurSceneID == GameSceneID.MainScene)? "Restart_Rank_Voting_Video" : "Restart_EndShow_Voting_Video" ;
		this.pluginManager.LogEvent(logEventName);
	}

	#region Picked Song
	[Inject] public MusicSongIsPreparedToPlaySignal  songIsPreparedToPlaySignal { get; set; } //added this one in MusicManagaer
	private bool m_MusicIsPreparing = false, m_MusicIsPreparedToPlay = false;

	/// <summary>
	/// Starts the picked song through musicManager in loop mode. For songs that pickedSongInfo
	/// marks as needing preparation, it subscribes once to the prepared signal and holds playback
	/// in WaitForSongPrepare. Other songs count as ready at once.
	/// </summary>
	private void PlayPickedSong()
	{
		Debug.LogError(this.GetType () + " -> PlayPickedSong : {" + recordVideoData.pickedSongInfo + "}");
		if (recordVideoData.pickedSongInfo.IsSongFromAppleMusic) {
			songIsPreparedToPlaySignal.AddListener(OnSongIsPreparedToPlayEvent);
			m_MusicIsPreparing = true;
			m_MusicIsPreparedToPlay = false;
		}
		else {
			m_MusicIsPreparing = false;
			m_MusicIsPreparedToPlay = true;
		}

		musicManager.MusicSetLoop(true);
		musicManager.MusicPlayBySongInfo(recordVideoData.pickedSongInfo);

	}

	/// <summary>
	/// One-shot handler: it unsubscribes, ends the wait, and records the result. On failure it
	/// stops musicManager and loads a default clip into the stage AudioSource, and
	/// PickedSongAvailable then sends playback to that source.
	/// </summary>
	private void OnSongIsPreparedToPlayEvent(bool success)
	{
		Debug.LogError(this.GetType() + " -> OnSongIsPreparedToPlayEvent: " + success);
		songIsPreparedToPlaySignal.RemoveListener(OnSongIsPreparedToPlayEvent);
		m_MusicIsPreparing = false;
		m_MusicIsPreparedToPlay = success;

		if (!m_MusicIsPreparedToPlay) {
			CCLog.ShowPopMsg("This song isn't available now. use default music!", 2);
			this.musicManager.MusicStop();
			var ads = this.curMusicParent.GetComponentInChildren<AudioSource>();
			if (ads != null)
				ads.clip = Resources.Load<AudioClip>("Sounds/theatre_dance_music_01");
		}
	}

	/// <summary>
	/// Holds StartPlayDance while a song is preparing. It returns at once when nothing is
	/// preparing.
	/// </summary>
	private IEnumerator WaitForSongPrepare()
	{
		while (m_MusicIsPreparing){
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// True only when the clip uses a picked song and that song is ready. Every music method uses
	/// it to choose between musicManager and the stage AudioSource.
	/// </summary>
	private bool PickedSongAvailable 
	{ 
		get {
			if (recordVideoData == null) return false;
			return recordVideoData.isPickedSong && m_MusicIsPreparedToPlay;
		}
	}

	#endregion

	/// <summary>
	/// One timed dance effect. timeIndex counts 0.1 s ticks from the start of StartPlayDanceEffect.
	/// </summary>
	private class RecordEffectData
	{
		public int timeIndex;
		public string effectName;
		public RecordEffectData(int pIndex, string pName)
		{
			this.timeIndex = pIndex;
			this.effectName = pName;
		}
	}
}
