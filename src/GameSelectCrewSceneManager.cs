/*
 * Builds and runs the crew selection screen, where a camera slides sideways across a row of crew
 * groups and the player confirms one group and its two skin colors. OnRegister wires the signals,
 * places the camera at the saved group index and creates the main character. Start then runs
 * CreateAllCrew, which starts one CreateCrews coroutine per group and waits until every group is
 * registered in CrewsDic and crewLockControlDic before it builds the page bar, color bars and
 * buttons. Dragging and the arrow buttons both change mCurIndex, the shared selection that the
 * page marker, arrows, color bars and Select button read. Confirming stores the colors and group
 * index in recordStateModel and loads the next scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;

public class GameSelectCrewSceneManager : GameView {
	#region All Crew Info
	/// <summary>
	/// Maps a group index to its characters, in the order of that group's role list. CreateCrews
	/// fills it asynchronously, so its count tells CreateAllCrew when all groups exist.
	/// clearCrewInfo sets it to null.
	/// </summary>
	private Dictionary<int, GameCharacterController[]> CrewsDic;
	/// <summary>
	/// Lock panel control for each group index, using the same keys as CrewsDic; it decides whether
	/// Select works for the current group.
	/// </summary>
	private Dictionary<int, CrewGroundControl> crewLockControlDic;
	#endregion

	public RuntimeAnimatorController targetAnimController;
	/// <summary>
	/// The boy and girl controllers below are given to crew members according to each role's isGirl
	/// flag.
	/// </summary>
	public RuntimeAnimatorController mBoyAnimController;
	public RuntimeAnimatorController mGirlAnimController;

	[SerializeField]
	private float mDistance;
	[SerializeField]
	private SkinColorBarControl skinbarLeft;
	[SerializeField]
	private SkinColorBarControl skinbarRight;
	[SerializeField]
	private GameObject pages;
	[SerializeField]
	private GameObject pageSelect;
	[SerializeField]
	private GameObject mCrewLockPanel;

	[Inject]
	public GamePlayerDressController dressController { get; set; }

	[Inject]
	public TapGestureSignal tapGestureSignal { get; set; }

	[Inject]
	public GameMainController mainCtrl { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GameCommonNameButtonSignal nameButtonSignal { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	[Inject]
	public GameLoadLevelSignal loadLevelSignal { get; set; }

	[Inject]
	public SelectCrewSignal mSelectCrewSignal { get; set; }

	[Inject]
	public SelectCrewColorSignal mSelectCrewColorSingal { get; set; }

	[Inject]
	public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

	[Inject]
	public DragGestureSignal dragGestureSignal { get; set; }

	/// <summary>
	/// Visible width in world units at mDistance; crewPos divides it by ScreenRatio to space the
	/// groups.
	/// </summary>
	private float screenwidthInGolbal;
	private Transform CameraRoot;
	/// <summary>
	/// Currently selected group; during a drag it follows the nearest group before the camera
	/// settles.
	/// </summary>
	private int mCurIndex;
	private int mCrewGroundCount;
	/// <summary>
	/// Main character from initCharacter; it is put back as the dress controller's current
	/// character after each group is built and when the scene ends.
	/// </summary>
	private GameCharacterController characterController {get;set;}

	#region SceneIds
	/// <summary>
	/// Scene id passed to every analytics call in this class.
	/// </summary>
	private GameSceneID mCurSceneId = GameSceneID.SelectCrew;
	[Inject]
	public GameMainController gameMainController { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	[Inject]
	public StoreData storeData{get;set;}

	[Inject]
	public RequestRefreshButtonRvSignal refreshRvSignal{get;set;}

	#endregion

	protected override void OnRegister ()
	{
		base.OnRegister ();
		dragGestureSignal.AddListener (ProcessDragGesture);
		// The delay-load signal is dispatched with true here and with false once CreateAllCrew has
		// finished.
		delayLoadLevelSignal.Dispatch (true);
		nameButtonSignal.AddListener (OnButtonClick);
		gameData.endSceneSignal.AddListener (clearCrewInfo);
		
		CameraRoot = Camera.main.transform;
		// Must be set before SetCameraPosX, because crewPos depends on it.
		screenwidthInGolbal = CCTool.GetSceneSize (Camera.main, mDistance).x;
		// A negative saved index is clamped to the first group before the camera is placed.
		if (recordStateModel.curCrewGroupIndex < 0)
			recordStateModel.curCrewGroupIndex = 0;

		SetCameraPosX (recordStateModel.curCrewGroupIndex);
		mCurIndex = recordStateModel.curCrewGroupIndex;

		// The dictionaries are created here, before Start launches CreateAllCrew, which polls
		// CrewsDic.Count.
		CrewsDic = new Dictionary<int, GameCharacterController[]> ();
		crewLockControlDic = new Dictionary<int, CrewGroundControl> ();
		initCharacter ();
		if (!gameData.isGuideOver (recordStateModel.curGuideIndex))
			pluginManager.LogEvent ("First_Time_Flow_6_Select_Crew_Scene_Start");
		else
			pluginManager.LogEvent ("Select_Crew_Scene_Start_After_1st_Time_Flow");
	}

	protected override void OnUnRegister ()
	{
		// The unlock wait only runs if the scene was locked when timing started; it was started by
		// name, so it can be stopped by name here.
		if(StoreData.Instance.IsCurSceneLock)
		{
			StopCoroutine("waitSceneUnlock");
			pluginManager.EndCurSceneDurationFlurry(mCurSceneId,true);
		}
		else
		{
			pluginManager.EndCurSceneDurationFlurry(mCurSceneId,false);
		}
		base.OnUnRegister ();
		nameButtonSignal.RemoveListener (OnButtonClick);
		dragGestureSignal.RemoveListener(ProcessDragGesture);
		gameData.endSceneSignal.RemoveListener (clearCrewInfo);
		// Removes the random animation component that initCharacter added.
		if (animRandomControl != null) {
			Destroy (animRandomControl);
			animRandomControl = null;
		}
	}

	private void initCharacter() {
		characterController = dressController.CreateMainCharacter (true);
		mCharacterTrans = dressController.mCharacterTrans;
		mCharacterTrans.localScale = Vector3.one;

		float mcDistance = CCTool.GetSceneSize (CharacterCamera.GetComponent<Camera> (), characterDistance).x;
		float posx = CharacterCamera.transform.position.x + mcDistance * 3.5f / 10;
		// Places the main character at the character camera's x, slightly above ground and at
		// characterDistance depth, facing that camera.
		mCharacterTrans.position = new Vector3 (CharacterCamera.transform.position.x, 0.01f, characterDistance);
		var anim = mCharacterTrans.GetComponent<Animator> ();
		anim.runtimeAnimatorController = targetAnimController;
		characterController.MakeCharacterFaceToCamera (CharacterCamera.transform, null);
		
		// SelectCrewCameraAnim later calls ShowPose on this component.
		animRandomControl = mCharacterTrans.gameObject.AddComponent<RandomControlControl> ();
		animRandomControl.mAnimator = anim;
		animRandomControl.CanRandomAnim = true;
	}

	/// <summary>
	/// Runs once, after all groups exist. If the group has fewer than two members, it skips color
	/// setup and leaves curCrewsControl null.
	/// </summary>
	private void InitCameraAndSelectdCrew() {
		SetCameraPosX (recordStateModel.curCrewGroupIndex);
		//Init SkinColor BarState
		curCrewsControl = CrewsDic [mCurIndex];
		if (curCrewsControl.Length < 2) {
			curCrewsControl = null;
			return;
		}

		GameCrewRoleController pCrewController = curCrewsControl [0].gameObject.AddComponent<GameCrewRoleController> ();
		pCrewController.SetSkinColor (recordStateModel.curCrewSkinColorIndex[0]);
		pCrewController = curCrewsControl [1].gameObject.AddComponent<GameCrewRoleController> ();
		pCrewController.SetSkinColor (recordStateModel.curCrewSkinColorIndex[1]);

		CharacterColorControl colorleftCtrl = curCrewsControl [0].gameObject.GetComponent<CharacterColorControl> ();
		// Saved colors are real ids, and realIdToIndex converts them to a button index from 0 to
		// 2; for example, a saved 5 becomes 2, which sets both the character's ColorIndex and the
		// bar.
		int colorindex = realIdToIndex (recordStateModel.curCrewSkinColorIndex[0]);
		colorleftCtrl.ColorIndex = colorindex;
		skinbarLeft.SetColorType (colorindex);
		colorleftCtrl.RecordColors ();
		CharacterColorControl colorrightCtrl = curCrewsControl [1].gameObject.GetComponent<CharacterColorControl> ();
		colorindex = realIdToIndex (recordStateModel.curCrewSkinColorIndex[1]);
		colorrightCtrl.ColorIndex = colorindex;
		colorrightCtrl.RecordColors ();
		skinbarRight.SetColorType (colorindex);
	}

	/// <summary>
	/// Runs on the scene-end signal. It drops every crew character from the dress controller by
	/// name, then nulls CrewsDic so a repeated call returns early.
	/// </summary>
	private void clearCrewInfo(GameSceneID id) {
		if (CrewsDic == null)
			return;
		foreach (GameCharacterController[] crews in CrewsDic.Values) {
			foreach (GameCharacterController crew in crews) {
				crew.ClearDressupStatusRef ();
				dressController.RemoveCharacterController(crew.selfCharacterName);
			}
		}
		CrewsDic.Clear ();
		CrewsDic = null;
		
		// Restores the main character as the dress controller's current character once the crews
		// are released.
		dressController.mCurCharacterController = characterController;
	}

	protected override void Start ()
	{
		soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.MapBgMusic,SoundLayer.Music,true);
		base.Start ();
		// Clears the first-visit flag for this scene.
		if(recordStateModel.firstEnterScene(GameSceneID.SelectCrew)) 
			recordStateModel.SetFirstEnteredScene(GameSceneID.SelectCrew,false);

		StartCoroutine (CreateAllCrew ());
		StartCoroutine(StartFlurryEvent());
	}
	
	void OnApplicationFocus(bool focus)
	{
		// Losing focus is recorded the same way as quitting, together with the current lock state.
		if(!focus) pluginManager.StartAppCloseFlurry(storeData.IsCurSceneLock,mCurSceneId);
	}

	void OnApplicationQuit()
	{
		pluginManager.StartAppCloseFlurry(storeData.IsCurSceneLock,mCurSceneId);
	}

	IEnumerator StartFlurryEvent()
	{
		// Polls once per frame until the scene transition ends, then records entry and starts
		// duration timing.
		while(!gameMainController.SceneTranstionFinished)
		{
			yield return new WaitForEndOfFrame ();
		}
		pluginManager.SceneEntryRecord(mCurSceneId,StoreData.Instance.IsCurSceneLock);
		pluginManager.StartSceneEntryFlurry (storeData.IsCurSceneLock,mCurSceneId);
		if(storeData.IsCurSceneLock)
		{
			pluginManager.StartCurSceneDurationFlurry(mCurSceneId,true);
			// Started by name so that OnUnRegister can stop it.
			StartCoroutine("waitSceneUnlock");
		}
		else
		{
			pluginManager.StartCurSceneDurationFlurry(mCurSceneId,false);
		}
	}

	IEnumerator waitSceneUnlock()
	{
		while(storeData.IsCurSceneLock)
		{
			yield return new WaitForEndOfFrame();
		}
		// Once unlocked, the duration timing is switched only if the game is still in this scene.
		if(gameData.CurSceneID!=mCurSceneId) yield break;
		pluginManager.ChangeCurSceneDurationFlurry();
	}
	
	#region SelectPage and Camera Move
	private bool isUGUITouched;
	private void ProcessDragGesture (DragGesture pDragGesture)
	{
		if(!mainCtrl.SceneTranstionFinished)
		{
			return;
		}
		switch (pDragGesture.Phase) {
		case ContinuousGesturePhase.Started:
			// Whether the drag began on UI is captured once and kept for the whole drag, so a drag
			// that starts on a button never moves the camera.
			isUGUITouched = mainCtrl.IsUGUITouched;
			break;

		case ContinuousGesturePhase.Updated:

			if (!isUGUITouched)
			{
				// The camera moves by drag delta times frame time times 0.15; for example, 200
				// pixels at 1/60 s moves it 0.5 units.
				CameraRoot.position += Vector3.right * pDragGesture.DeltaMove.x * Time.deltaTime * 0.15f;
			}

			// The index is recomputed even when the camera did not move, so the selection still
			// tracks the camera's position.
			int crewindex = GetIndexByCameraPos (CameraRoot.position.x);
			if (mCurIndex != crewindex) {
				mCurIndex = crewindex;
				UpdatePageSelectPos (mCurIndex);
				mSelectCrewSignal.Dispatch (mCurIndex);
				UpdateColorBar ();
				UpdateSlectBtn ();
			}
			break;

		case ContinuousGesturePhase.Finished:
			// On release the camera snaps to mCurIndex, with showflurry false.
			if (!isUGUITouched)
				StartCoroutine (SelectCrewCameraAnim (false));

			break;
		}
	}

	private void SetCameraPosX (int index)
	{
		// Only x changes; the camera keeps its height and depth.
		Vector3 pos = CameraRoot.position;
		pos.x = crewPos (index);
		CameraRoot.position = pos;
	}

	//根据摄像机的具体位置获得他所在的Index
	private int GetIndexByCameraPos (float posX)
	{
		// Groups lie at decreasing x, so any position at or right of 0 is group 0. The loop finds
		// the first neighbor at or left of posX and returns the nearer of the pair, with ties
		// going to the lower index. With a spacing of 2, posX -2.6 lies between -2 and -4 and
		// returns 1.
		if (posX >= 0)
			return 0;
		for (int i=0; i<mCrewGroundCount-1; i++) {
			float nextpos = crewPos (i + 1);
			if (posX >= nextpos) {
				float curpos = crewPos (i);
				if (Mathf.Abs (nextpos - posX) >= Mathf.Abs (curpos - posX))
					return i;
				else
					return i + 1;
			}
		}
		// Positions left of the last group select the last group.
		return mCrewGroundCount - 1;
	}
	#endregion

	#region CrewGround Button Events BeginowS

	[SerializeField]
	private GameObject[] leftbtn;
	[SerializeField]
	private GameObject[] rightbtn;
	[SerializeField]
	private TallenorNameButtonView mSelectBtn;
	[SerializeField]
	private Sprite[] selectBtnState;
	/// <summary>
	/// Groups are spaced at the visible width divided by this value, so about 2.9 spacings span the
	/// screen.
	/// </summary>
	private float ScreenRatio = 2.9f;
	private GameCharacterController[] curCrewsControl;

	private void OnButtonClick (string btnName)
	{
		switch (btnName) {
		case "LeftBtn":
			// Left and right are clamped to the range from 0 to count-1, and the camera animates
			// only if the index actually changes.
			int crewindex = Mathf.Max (0, mCurIndex - 1);
			if (mCurIndex != crewindex) {
				mCurIndex = crewindex;
				StartCoroutine (SelectCrewCameraAnim ());
			}
			break;
		case "RightBtn":
			crewindex = Mathf.Min (mCrewGroundCount - 1, mCurIndex + 1);
			if (mCurIndex != crewindex) {
				mCurIndex = crewindex;
				StartCoroutine (SelectCrewCameraAnim ());
			}
			break;
		case "Select":
			// Select does nothing while the current group is locked. Otherwise it stores both
			// members' colors as real ids and the group index, then picks the next scene from the
			// guide state.
			if (!crewLockControlDic [mCurIndex].IsUnLocked)
				return;
			List<int> selectSkinIndexList = new List<int> ();
			selectSkinIndexList.Add (indexTorealId (curCrewsControl [0].GetComponent<CharacterColorControl> ().ColorIndex));
			selectSkinIndexList.Add (indexTorealId (curCrewsControl [1].GetComponent<CharacterColorControl> ().ColorIndex));
			recordStateModel.curCrewSkinColorIndex = selectSkinIndexList;
			recordStateModel.curCrewGroupIndex = mCurIndex;
			if(gameData.isGuideOver(recordStateModel.curGuideIndex))
				loadLevelSignal.Dispatch (GameSceneID.Show);
			else
				loadLevelSignal.Dispatch (GameSceneID.MainScene);
			break;
		// Each color button name maps to a bar (0 is left, 1 is right) and a color index from 0 to
		// 2.
		case "color1_L":
			OnColorBtnClick (0, 0);
			break;
		case "color2_L":
			OnColorBtnClick (0, 1);
			break;
		case "color3_L":
			OnColorBtnClick (0, 2);
			break;
		case "color1_R":
			OnColorBtnClick (1, 0);
			break;
		case "color2_R":
			OnColorBtnClick (1, 1);
			break;
		case "color3_R":
			OnColorBtnClick (1, 2);
			break;
		}
	}

	IEnumerator CreateAllCrew() {
		float starttime = Time.realtimeSinceStartup;
		// Touch stays disabled until every group is built and the UI is initialized.
		mainCtrl.SetTouchEnable (false);
		
		mCrewGroundCount = gameData.crewGroupsList.Count;
		for (int index=0; index<mCrewGroundCount; index++) {
			// All groups are built in parallel; each one adds itself to CrewsDic when it finishes.
			StartCoroutine(CreateCrews(index));
		}
		while(CrewsDic.Count<mCrewGroundCount) {
			yield return new WaitForEndOfFrame();
		}
		mSelectCrewSignal.Dispatch (recordStateModel.curCrewGroupIndex);
		InitPageBar ();

		// Waits one more frame before the selection UI is initialized.
		yield return new WaitForEndOfFrame ();

		InitCameraAndSelectdCrew ();
		UpdatePageSelectPos (mCurIndex, true);
		UpdateSlectBtn ();
		mainCtrl.SetTouchEnable (true);

		delayLoadLevelSignal.Dispatch (false);
		// Logs how long the build took, in real seconds.
		Debug.LogWarning ("open time ----------" + (Time.realtimeSinceStartup - starttime));
	}

	private void OnColorBtnClick (int barindex, int colorIndex)
	{
		// Sets the bar's and the color control's index, applies the matching real id to the
		// character, then records the colors.
		SkinColorBarControl pSkinBar = barindex == 0 ? skinbarLeft : skinbarRight;
		CharacterColorControl pColorCtrl = curCrewsControl [barindex].gameObject.GetComponent<CharacterColorControl> ();
		pColorCtrl.ColorIndex = colorIndex;
		pSkinBar.SetColorType (colorIndex);
		
		GameCrewRoleController pCrewController = curCrewsControl [barindex].gameObject.AddComponent<GameCrewRoleController> ();
		int color = indexTorealId (colorIndex);
		pCrewController.SetSkinColor (color);
		pColorCtrl.RecordColors ();
	}

	//Realid 0白 1红 2黄 3蓝 4黑 5紫 6绿 7橙
	public int indexTorealId (int id)
	{
		// Maps button indices 0, 1 and 2 to real ids 0, 2 and 5; any other input gives 0.
		int realid = 0;
		switch(id) {
		case 0:
			realid = 0;
			break;
		case 1:
			realid = 2;
			break;
		case 2:
			realid = 5;
			break;
		}
		return realid;
	}

	/// <summary>
	/// Reverse of indexTorealId; any real id other than 0, 2 or 5 maps to index 0, so for example 3
	/// gives 0.
	/// </summary>
	public int realIdToIndex (int id)
	{
		int index = 0;
		switch (id) {
		case 0:
			index = 0;
			break;
		case 2:
			index = 1;
			break;
		case 5:
			index = 2;
			break;
		default:
			index = 0;
			break;
		}
		return index;
	}

	private List<GameObject> pageitems;

	/// <summary>
	/// Uses the existing page0 as a template and clones count-1 copies named page1 onward,
	/// appending all of them to pageitems.
	/// </summary>
	private void InitPageBar ()
	{
		if (pageitems == null) {
			pageitems = new List<GameObject> ();
		}
		GameObject item = pages.transform.FindChild ("page0").gameObject;
		pageitems.Add (item);
		for (int i=1; i<mCrewGroundCount; i++) {
			GameObject newitem = CCTool.AddChild (pages, item);
			newitem.name = "page" + i;
			pageitems.Add (newitem);
		}
	}

	private void UpdatePageSelectPos (int itemindex, bool showFlurry=true)
	{
		// Ignores indices with no page item yet, such as calls made before InitPageBar.
		if (pageitems == null || pageitems.Count <= itemindex)
			return;
		pageSelect.transform.position = pageitems [itemindex].transform.position;
	}

	/// <summary>
	/// Also called by every lock control through refeshStateCallBack, so the Select button follows
	/// unlock changes.
	/// </summary>
	private void UpdateSelectBtn ()
	{
		// The keys run from 0 to count-1, so the count serves as the upper bound.
		if (crewLockControlDic == null || mCurIndex >= crewLockControlDic.Count)
			return;
		CrewGroundControl curCrewGround = crewLockControlDic [mCurIndex];
		if (curCrewGround == null) {
			return;
		}
		
		if (!curCrewGround.IsUnLocked) {
			mSelectBtn.gameObject.GetComponent<Image> ().sprite = selectBtnState [1];
			mSelectBtn.enabled = false;
		} else {
			mSelectBtn.gameObject.GetComponent<Image> ().sprite = selectBtnState [0];
			mSelectBtn.enabled = true;
		}
	}

	/// <summary>
	/// Each arrow has two objects: [0] is shown when moving that way is possible and [1] is shown
	/// at the edge. The defaults are set first, then each end overrides them.
	/// </summary>
	private void UpdateSlectBtn ()
	{
		leftbtn [0].SetActive (true);
		leftbtn [1].SetActive (false);
		rightbtn [0].SetActive (true);
		rightbtn [1].SetActive (false);
		if (mCurIndex <= 0) {
			leftbtn [0].SetActive (false);
			leftbtn [1].SetActive (true);
			rightbtn [1].SetActive (false);
		}
		if (mCurIndex >= mCrewGroundCount - 1) {
			leftbtn [1].SetActive (false);
			rightbtn [0].SetActive (false);
			rightbtn [1].SetActive (true);
		}
		UpdateSelectBtn ();
	}

	private float crewPos(int index) {
		// Groups extend to the left; for example, a width of 8.7 places index 2 at -6.
		return -index * screenwidthInGolbal / ScreenRatio;
	}

	private IEnumerator SelectCrewCameraAnim (bool showflurry=true)
	{
		// Touch is blocked for the 0.5 s tween, and the color bar is refreshed only after the
		// camera arrives.
		mainCtrl.SetTouchEnable (false);
		UpdatePageSelectPos (mCurIndex, showflurry);
		UpdateSlectBtn();
		float posx = crewPos(mCurIndex);
		LeanTween.moveX(CameraRoot.gameObject, posx,0.5f).setEase(LeanTweenType.easeInOutQuad);
		mSelectCrewSignal.Dispatch (mCurIndex);
		animRandomControl.ShowPose();
		yield return new WaitForSeconds (0.5f);
		mainCtrl.SetTouchEnable (true);
		UpdateColorBar ();
	}

	private void UpdateColorBar ()
	{
		// Reads the colors the members already hold, so the bars show each group's current choice.
		curCrewsControl = CrewsDic [mCurIndex];
		if (curCrewsControl.Length < 2) {
			curCrewsControl = null;
			return;
		}

		CharacterColorControl pCcrewleftColor = curCrewsControl [0].gameObject.GetComponent<CharacterColorControl> ();
		skinbarLeft.SetColorType (pCcrewleftColor.ColorIndex);

		CharacterColorControl pCcrewrightColor = curCrewsControl [1].gameObject.GetComponent<CharacterColorControl> ();
		skinbarRight.SetColorType (pCcrewrightColor.ColorIndex);
	}

	#endregion

	IEnumerator CreateCrews(int index)
	{
		List<CrewRoleData> pCrewRoles = gameData.crewGroupsList [index];
		GameCharacterController[] crewCharacterControl = new GameCharacterController[pCrewRoles.Count];

		// The group's root object is named Crew plus the index, and the same name prefixes its
		// members' character names and the lock control's crewName.
		string ground = "Crew" + index;
		GameObject crewGround = new GameObject (ground);
		float crewX = crewPos (index);
		crewGround.transform.position = new Vector3 (crewX, 0, mDistance);

		// Each group gets its own lock item, built from a Resources prefab under the lock panel.
		GameObject crewLock = CCTool.AddChild (mCrewLockPanel, Resources.Load ("SelectCrew/CrewLockItem") as GameObject);

		for (int i=0; i<pCrewRoles.Count; i++) {
			DressPersonType type = DressPersonType.none;
			type = (pCrewRoles [i].isGirl) ? DressPersonType.tallenor : DressPersonType.mrman;
			crewCharacterControl [i] = dressController.CreateNewCharaterTrans (ground + "_TempRole_" + (i + 1).ToString (), type, 0);
			// The character's parent object is moved under the group root at its origin, so
			// members share the group's position.
			crewCharacterControl[i].transform.parent.SetParent(crewGround.transform);
			crewCharacterControl[i].transform.parent.localPosition = Vector3.zero;
			string[] pAssetsArray = pCrewRoles [i].allCloths.ToArray ();
			for (int j=0; j<pAssetsArray.Length; j++) 
				crewCharacterControl [i].RequestNewClothByDesign (pAssetsArray [j],false);
			
			GameCrewRoleController pCrewController = crewCharacterControl [i].gameObject.AddComponent<GameCrewRoleController> ();
			Animator anim = crewCharacterControl [i].GetComponent<Animator> ();

			if (type == DressPersonType.tallenor) {
				anim.runtimeAnimatorController = mGirlAnimController;
			} else {
				anim.runtimeAnimatorController = mBoyAnimController;
			}
			// Waits two frames after assigning the animator controller before setting the Left and
			// Right parameters.
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
			// The first member is marked Left; every later member is marked Right.
			if (i == 0)
				anim.SetBool ("Left", true);
			else
				anim.SetBool ("Right", true);

			CharacterColorControl colorcontrol = crewCharacterControl [i].gameObject.AddComponent<CharacterColorControl> ();
			colorcontrol.GroundIndex = index;
			colorcontrol.directionIndex = i;
			colorcontrol.ColorIndex = pCrewRoles [i].colorIndex;
			
			pAssetsArray = pCrewRoles [i].allMakeupTools.ToArray ();
			for (int j=0; j<pAssetsArray.Length; j++) 
				pCrewController.SetMakeupData (pAssetsArray [j]);
			
			// Role data stores a button index, which is converted to a real id before the skin is
			// set.
			int colorindex = indexTorealId (pCrewRoles [i].colorIndex);
			pCrewController.SetSkinColor (colorindex);
			yield return new WaitForEndOfFrame ();

			colorcontrol.init ();
		}
		
		CrewGroundControl lockcontrl = crewLock.GetComponent<CrewGroundControl> ();
		lockcontrl.flowTransform = crewGround.transform;
		lockcontrl.crewName = ground;
		// The whole group's lock state comes from the first role only.
		lockcontrl.isNeverLock = !pCrewRoles [0].isLock;
		lockcontrl.crewIndex = index;
		lockcontrl.refeshStateCallBack += UpdateSelectBtn;
		lockcontrl.Init ();

		// Registration happens last, so the group counts as complete only after all members and
		// the lock control are set up.
		CrewsDic.Add (index, crewCharacterControl);
		crewLockControlDic.Add (index, lockcontrl);

		// Creating crew members changes the dress controller's current character, so the main one
		// is restored.
		dressController.mCurCharacterController = characterController;
	}

	#region Character
	#region 更换模型TEST 
	/// <summary>
	/// Depth in front of CharacterCamera where the main character is placed.
	/// </summary>
	private float characterDistance = -3.2f;
	Transform mCharacterTrans;	// 卡通人的Transform
	[SerializeField]
	private GameObject CharacterCamera;
	#endregion

	private RandomControlControl animRandomControl;
	#endregion
}
