/*
 * Runs the home scene, where the player's character is shown, can be turned by dragging, plays
 * idle variations, and is dressed or face-morphed from grids of category items. OnRegister places
 * the camera, subscribes every handler to its signal and starts InitCharacter and the analytics
 * coroutine; OnUnRegister removes the same listeners, restores the character's scale and active
 * state, saves the name and face data, and shows again the glasses and hair-decoration renderers
 * that InitCharacter hid. A category choice travels from categoryButtonSelectSignal through
 * ProcessCategorySelectEventNew into CreateCategoryItems, which rebuilds the item grid and
 * dispatches initCategoryItemsSignal once per item. A typed name is held in curCharacterNameString
 * until "HomeEditNameOk" applies it, and "NextButton" ends the scene once, capturing an avatar
 * image and loading the main scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TabTale.Zenmenia{
	/// <summary>
	/// Every listener added in OnRegister is removed again in OnUnRegister, so a handler added to
	/// one must be added to the other.
	/// </summary>
	public class GameHomeSceneManager : GameView {

		[Inject]
		public GamePlayerDressController dressController{ get;set;}

		[Inject]
		public GameMainController mainController{ get;set;}

		[Inject]
		public DragGestureSignal dragGestureSignal{ get;set;}

		[Inject]
		public GameData gameData{ get;set;}

		[Inject]
		public UICategoryButtonSelectSignal categoryButtonSelectSignal{ get;set;}

		[Inject]
		public InitUICategoryItemButtonSignal initCategoryItemsSignal{ get;set;}

		[Inject]
		public TallenorAssetsManager tallenorAssetsManager{ get;set;}

		[Inject]
		public InitUICategoryButtonSignal initCategoryButtonSignal{ get;set;}

		[Inject]
		public GameDelayLoadLevelSignal delayLoadLevelSignal{ get;set;}

		[Inject]
		public GameRecordStateModel recordStateModel{ get;set;}

		[Inject]
		public SoundManager soundManager{ get;set;}

		[Inject]
		public GamePluginManager pluginManager{ get;set;}

		[Inject]
		public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal{ get;set;}

		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal{ get;set; }

		[Inject]
		public IModalityManager modalityManager{ get; set; }

		[Inject]
		public GameLoadLevelSignal loadLevelSignal{ get; set; }

		[Inject]
		public StoreData storeData{ get; set; }

		[Inject]
		public CCPopupViewCloseSignal closePopupSingal{ get; set;}

		/// <summary>
		/// Set on the character's Animator in InitCharacter and cleared from it in OnUnRegister.
		/// </summary>
		public RuntimeAnimatorController targetAnimController;
		private Animator characterAnimator;

		private GameCharacterController characterController;

		/// <summary>
		/// Stays Home here; it is the scene id passed to every analytics call.
		/// </summary>
		private GameSceneID mCurSceneId = GameSceneID.Home;
		private Camera mMainCamera;
		private Transform mCharacterTrans;
		/// <summary>
		/// Taken in InitCharacter before this scene changes the character, so OnUnRegister can
		/// restore the scale.
		/// </summary>
		private Vector3 mOrignCharacteLocalScale;
		private Vector3 mOrignCharacteLocalRotate;

		private bool animChanged = false;
		private float animDuration = 0;

		/// <summary>
		/// Active state the dress controller's character had before InitCharacter forced it on;
		/// OnUnRegister puts it back.
		/// </summary>
		private bool characterActiveStatus;
		/// <summary>
		/// Name typed in the edit dialog, held until "HomeEditNameOk" copies it into gameData.
		/// </summary>
		private string curCharacterNameString = string.Empty;

		//initial the ui_function
		public Text characterNameText;
		public Camera avatarCamera;

	    public GameObject designFaceTip;
		public GameObject editNameTip;
		public GameObject effectParticlePrefab;
		
		private GameObject nextButton;
		/// <summary>
		/// Time.time before which Update picks no new idle variation.
		/// </summary>
		private float currentTime = 0f;	
		private float animRandomIndex = 0f;
		/// <summary>
		/// Latched when a drag starts, so a drag that began on UI never turns the model, even after
		/// the pointer leaves the UI.
		/// </summary>
		private bool isUGUITouched = false;
		/// <summary>
		/// Reused for both the glasses and the hair-decoration dressup references.
		/// </summary>
		TallenorAssetData glass;
		protected override void OnRegister()
		{
			base.OnRegister();
			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

			// Raised here and lowered in InitCharacter once every cloth piece is ready.
			delayLoadLevelSignal.Dispatch (true);
			mMainCamera = Camera.main;
			// Fixed framing of the character for this scene; the camera is reset on every entry.
			mMainCamera.transform.localPosition = new Vector3 (-0.08f, 1.125f, 0.6f);
			mMainCamera.transform.localEulerAngles = new Vector3 (5f, 180f, 0f);
			mMainCamera.transform.localScale = Vector3.one;
			mMainCamera.fieldOfView = 30f;

			dragGestureSignal.AddListener(ProcessDragGesture);
			gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
			gameData.curDesignFaceItemSelectSignal.AddListener(ProcessItemSelectEvent);
			gameData.ChangeSkinOtherSignal.AddListener(ProcessItemSkinOther);
			nameButtonSignal.AddListener (processNameButtonClick);
			gameData.characterNameChangeSingal.AddListener (ProcessCharacterNameChangeEvent);

			gameData.curDanceButtonUIPressSignal.AddListener (ProcessDesignFaceUIItemPressEvent);

			categoryButtonSelectSignal.AddListener (ProcessCategorySelectEventNew);
			characterNameText.text = gameData.curCharacterName;
			// Zero scale hides the image until the editor debug key loads a saved avatar into it.
			targetImage.transform.localScale = Vector3.zero;
			// Runs after all listeners are added, so the category dispatch inside InitCharacter
			// reaches ProcessCategorySelectEventNew.
			StartCoroutine (InitCharacter ());
			gameData.GameOver.AddListener (GameIsOver);
			StartCoroutine (StartFlurryEvent ());
			giftGoldMoveFinishSignal.AddListener (SceneTimesAdd);
		}

		/// <summary>
		/// Losing focus and quitting both report a close event, so both can fire for one session.
		/// </summary>
		void OnApplicationFocus(bool focus)
		{	
			if (!focus) {
				pluginManager.StartAppCloseFlurry (storeData.IsCurSceneLock, mCurSceneId);
			}
		}

		void OnApplicationQuit()
		{
			pluginManager.StartAppCloseFlurry (storeData.IsCurSceneLock, mCurSceneId);
		}

		IEnumerator StartFlurryEvent()
		{
			// Entry and duration events are sent only after the scene transition has finished.
			while (!mainController.SceneTranstionFinished) {
				yield return new WaitForEndOfFrame ();
			}
			pluginManager.SceneEntryRecord (mCurSceneId, StoreData.Instance.IsCurSceneLock);
			pluginManager.StartSceneEntryFlurry (storeData.IsCurSceneLock, mCurSceneId);
			//add duration flurry event
			if (storeData.IsCurSceneLock) {
				pluginManager.StartCurSceneDurationFlurry (mCurSceneId, true);
				// Started by name so OnUnRegister can stop it with StopCoroutine by the same
				// string; Unity stops only string-started coroutines that way.
				StartCoroutine ("waitSceneUnlock");
			} else {
				pluginManager.StartCurSceneDurationFlurry (mCurSceneId, false);
			}
		}

		IEnumerator waitSceneUnlock()
		{
			// Polls each frame until the scene unlocks, then switches the running duration event
			// over.
			while (storeData.IsCurSceneLock) {
				yield return new WaitForEndOfFrame ();
			}
			pluginManager.ChangeCurSceneDurationFlurry ();
		}

		protected override void OnUnRegister()
		{
			// Popups are closed first, before the character and listeners are torn down.
			closePopupSingal.Dispatch ();

			mMainCamera = null;
			mCharacterTrans = null;
			if (characterAnimator != null) {
				characterAnimator.runtimeAnimatorController = null;
			}
			targetAnimController = null;

			// Scale and active state are restored only if the dress controller still holds a
			// character.
			if (dressController.mCharacterTrans != null) {
				dressController.mCharacterTrans.localScale = mOrignCharacteLocalScale;
				dressController.mCharacterTrans.gameObject.SetActive (characterActiveStatus);
			}

			gameData.SetSceneValue (GameSceneID.Home, 0f);
			recordStateModel.SetFirstEnteredScene(GameSceneID.Home, false);

			dragGestureSignal.RemoveListener(ProcessDragGesture);
			gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
			gameData.curDesignFaceItemSelectSignal.RemoveListener(ProcessItemSelectEvent);
			gameData.ChangeSkinOtherSignal.RemoveListener(ProcessItemSkinOther);
			nameButtonSignal.RemoveListener (processNameButtonClick);
			gameData.characterNameChangeSingal.RemoveListener (ProcessCharacterNameChangeEvent);

			gameData.curDanceButtonUIPressSignal.RemoveListener (ProcessDesignFaceUIItemPressEvent);
			giftGoldMoveFinishSignal.RemoveListener (SceneTimesAdd);
			gameData.GameOver.RemoveListener (GameIsOver);
			categoryButtonSelectSignal.RemoveListener (ProcessCategorySelectEventNew);
			//end duration flurry event
			if (StoreData.Instance.IsCurSceneLock) {
				StopCoroutine ("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry (mCurSceneId, true);
			} else {
				pluginManager.EndCurSceneDurationFlurry (mCurSceneId, false);
			}
			recordStateModel.SetData (gameData.characterNameKey, gameData.curCharacterName);

			recordStateModel.GetCharacterFaceRecordList = gameData.GetDesingFaceDataList ();

			// Undoes InitCharacter: glasses and hair-decoration renderers are enabled again, and
			// ChangeHair(true) is called only when a hair decoration is worn.
			glass = dressController.mCharacterController.GetDressupStatusRef(AssetCategoryType.Dressup_Glasses);
			if(glass != null){
				foreach (SkinnedMeshRenderer smr in glass.targetSMRs) {
					smr.enabled = true;
				}
			}
			//hair add
			glass = dressController.mCharacterController.GetDressupStatusRef(AssetCategoryType.Dressup_Hairdeco);
			if(glass != null){
				foreach (SkinnedMeshRenderer smr in glass.targetSMRs) {
					smr.enabled = true;
				}
				dressController.mCharacterController.ChangeHair(true);
			}

			base.OnUnRegister ();
		}

		//blend the actions
		private void Update()
		{	
			// The animator is null until InitCharacter assigns it, so Update does nothing before
			// then.
			if(characterAnimator == null){
				return;
			}

			if(characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				// Near the end of an Idle loop (over 95 percent) and past the cooldown, the next
				// check is put 2 to 4 seconds ahead; at Time.time 10, currentTime lands between 12
				// and 14.
				if (characterAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime > 0.95f && currentTime < Time.time) {
					currentTime = Time.time + UnityEngine.Random.Range (2f, 4f);
					// About 40 percent of checks play a variation; the integer Range gives Blend 0
					// to 4, its upper bound being exclusive.
					if (UnityEngine.Random.value > 0.6f) {
						characterAnimator.SetFloat ("Blend",(float)UnityEngine.Random.Range (0, 5));
						characterAnimator.Play ("Blend Tree", 0, 0);
					}
				}
			}

			// The keys below work only in the macOS editor: Y loads the saved avatar into
			// targetImage, A plays the greeting.
			if (Application.platform != RuntimePlatform.OSXEditor) {
				return;
			}

			//load the saved avatar
			if (UnityEngine.Input.GetKeyDown (KeyCode.Y)) {
				string pPath = pluginManager.GetTexturePersistentDataPath (pluginManager.characterAvatarImagePath);
				StartCoroutine (pluginManager.ProcessDownloadImage (pPath, ProcessImageDownloadFinished));
			}

			if (Input.GetKeyDown(KeyCode.A)) {
				characterAnimator.Play ("face_hi", 0, 0);
			}
		}

		//rotate the model
		private void ProcessDragGesture(DragGesture pDragGesture)
		{
			// Only horizontal drag is used, and only while the character does not face the camera.
			switch (pDragGesture.Phase) {
			case ContinuousGesturePhase.Started:
				isUGUITouched = mainController.IsUGUITouched;
				if (!isUGUITouched) {
					gameData.isTipShow = false;
				}
				break;
			case ContinuousGesturePhase.Updated:
				if (!isUGUITouched && !dressController.mCurCharacterController.IsFacingCamera) {
					// A 100-pixel drag to the right turns the model 50 degrees around Y in the
					// negative direction.
					mCharacterTrans.Rotate (0, -pDragGesture.DeltaMove.x * 0.5f, 0);
				}
				break;
			case ContinuousGesturePhase.Ended:
				isUGUITouched = false;
				break;
			}
		}

		private IEnumerator InitCharacter()
		{
			// Builds the character, resets root and model position, faces it to the camera, then
			// waits for its clothes before showing it.
			characterController = dressController.CreateMainCharacter(true);

			mCharacterTrans = characterController.mCharacterTrans;

			mOrignCharacteLocalScale = mCharacterTrans.localScale;
			mOrignCharacteLocalRotate = mCharacterTrans.localEulerAngles;

			dressController.mCharacterRootTrans.localPosition = Vector3.zero;
			dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
			mCharacterTrans.localPosition = Vector3.zero;

			characterController.MakeCharacterFaceToCamera (mMainCamera.transform);

			characterAnimator = mCharacterTrans.GetComponent<Animator> ();
			characterAnimator.runtimeAnimatorController = targetAnimController;
	
			// Face-morph handlers ignore events until this is set.
			morphController = characterController.mCharacterTrans.GetComponent<GameMorphController>();

			// The category UI is built alongside the cloth loading rather than after it.
			StartCoroutine(InitHomeCategotiesUI());

			while(!characterController.IsAllClothReady){
				yield return new WaitForEndOfFrame();
			}

			if (dressController.mCharacterTrans != null) {
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
				dressController.mCharacterTrans.gameObject.SetActive (true);
			}

			delayLoadLevelSignal.Dispatch (false);

			yield return new WaitForEndOfFrame();
			// The avatar camera stays off until TakeCharacterAvatarImage needs it.
			avatarCamera.gameObject.SetActive(false);

			// Selects the second Home category stored in bei, so its items are built through
			// ProcessCategorySelectEventNew.
			categoryButtonSelectSignal.Dispatch (bei);

			//glass init
			if (dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Glasses) != null) {
				glass = dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Glasses);
			}
			if(glass != null){
				foreach (SkinnedMeshRenderer smr in glass.targetSMRs) {
					smr.enabled = false;
				}
			}
			//hair add
			glass = null;
			// glass was cleared just before, so the glasses reference cannot be taken for a hair
			// decoration here.
			if (dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Hairdeco) != null) {
				glass = dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Hairdeco);
			}
			if(glass != null){
				foreach (SkinnedMeshRenderer smr in glass.targetSMRs) {
					smr.enabled = false;
				}
				dressController.mCharacterController.ChangeHair(false);
			}

			//wait scene tranisition is finished
			while (!mainController.SceneTranstionFinished) {
				yield return new WaitForEndOfFrame ();
			}
		}
		TallenorUICategoryData bei;
		private IEnumerator InitHomeCategotiesUI()
		{
			// Keeps only categories aimed at Home; entry 0 is set up first, then the eye-colour
			// panel under colorUI, then entry 1, which is also kept in bei.
			List<TallenorUICategoryData> pBigCategoryGroup = gameData.SceneUIBigCategoryGroup;
			if (pBigCategoryGroup.Count == 0) {

			} else {
				List<TallenorUICategoryData> pTargetSceneBigCategoryGroup = new List<TallenorUICategoryData> ();
				foreach (TallenorUICategoryData pData in pBigCategoryGroup) {
					if (pData.targetSceneId == GameSceneID.Home) {
						pTargetSceneBigCategoryGroup.Add (pData);
					}
				}
				
				initCategoryButtonSignal.Dispatch (pTargetSceneBigCategoryGroup [0]);

				yield return new WaitForEndOfFrame ();
				GameObject EyeColorUI = Resources.Load ("UIPrefabs/Makeup_Category_EyeColor1",typeof(GameObject)) as GameObject; 
				GameObject go = GameObject.Instantiate<GameObject> (EyeColorUI);
				go.transform.SetParent (colorUI);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				initCategoryButtonSignal.Dispatch (pTargetSceneBigCategoryGroup [1]);
				bei = pTargetSceneBigCategoryGroup[1];
			}
		}

		/// <summary>
		/// Runs once: it hides Image_HomeButton, spawns the particle effect at its position, pops
		/// it in with an elastic ease over 1 second, then PingpongAnim loops its scale between 1
		/// and 1.1; the listener removes itself.
		/// </summary>
		private void GameIsOver()
		{
			nextButton = GameObject.Find("Image_HomeButton").gameObject;
			nextButton.transform.localScale = Vector3.zero;

			GameObject go = GameObject.Instantiate<GameObject> (effectParticlePrefab);
			go.layer = nextButton.layer;
			go.transform.localScale = Vector3.one;
			go.transform.position = nextButton.transform.position;

			LeanTween.scale(nextButton,Vector3.one * 1.0f,1.0f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
			gameData.GameOver.RemoveListener(GameIsOver);
		}

		private void PingpongAnim()
		{
			LeanTween.scale(nextButton,Vector3.one * 1.1f,1.0f).setLoopPingPong();
		}

		private void SceneTimesAdd()
		{
		}
			
			/// <summary>
			/// Acts only on the Start step with a non-empty prefab path.
			/// </summary>
			private void ProcessCategorySelectEvent(DanceStep pStep, string pName)
			{
				if (pStep != DanceStep.Start || string.IsNullOrEmpty (pName)) {
					return;
				}
				StartCoroutine (CreateItemsPrefab (pName));
			}

			/// <summary>
			/// The old grid slides down 2000 units over 0.2 seconds and is destroyed, the children
			/// of Gride_CategoryItems are cleared, and the prefab at pName is placed 223.5 units
			/// left and its grid started at y -1200.
			/// </summary>
			IEnumerator CreateItemsPrefab (string pName) 
			{
				characterController.MakeCharacterFaceToCamera (mMainCamera.transform);
				//clear old gride items
				if (targetItemsParent != null) {
					GridLayoutGroup pGrideLayout = targetItemsParent.GetComponentInChildren<GridLayoutGroup> ();
					if (pGrideLayout != null) {
						LeanTween.moveLocalY (pGrideLayout.gameObject, -2000, 0.2f);
						yield return new WaitForSeconds (0.2f);
					}
					GameObject.Destroy (targetItemsParent);
				}


				//clear old gride items
				List<Transform> pOldItems = GameObject.Find ("Gride_CategoryItems").transform.GetChildren ().ToList ();
				if (pOldItems != null) {
					foreach (Transform pTrans in pOldItems) {
						Destroy (pTrans.gameObject);
					}
				}

				//create new gride items
				GameObject pItemPrefab = Resources.Load (pName,typeof(GameObject)) as GameObject; 
				if (pItemPrefab == null) {
					yield break;
				}
				
				targetItemsParent = GameObject.Instantiate<GameObject> (pItemPrefab);
				if (targetItemsParent == null) {
					Debug.LogError("Prefab is not exit ! path : "+ pName);
					yield break;
				}
				targetItemsParent.transform.SetParent (targetUICreateParentTrans);

				//retest pos
				targetItemsParent.transform.localPosition = Vector3.left * 223.5f;
				targetItemsParent.transform.localScale = Vector3.one;

				GridLayoutGroup pGrideLayoutNew = targetItemsParent.GetComponentInChildren<GridLayoutGroup> ();
				if (pGrideLayoutNew == null) {
					yield break;
				}
				Vector3 newPos1 = pGrideLayoutNew.transform.localPosition;
				newPos1.y = - 1200;
				pGrideLayoutNew.transform.localPosition = newPos1;
				int childNum11 = pGrideLayoutNew.transform.childCount;
				if (childNum11 > 0) {
					// Height fits one column: 4 cells of height 150 with spacing 10 give 4×150 +
					// 3×10 = 630.
					float contentHeight = pGrideLayoutNew.cellSize.y * childNum11 + pGrideLayoutNew.spacing.y * (childNum11 -1);
					pGrideLayoutNew.GetComponent<RectTransform> ().SetHeight (contentHeight);
				}
			}

			private void ProcessCategorySelectEventNew(TallenorUICategoryData pCategoryData)
			{
				// Categories without an item prefab name build no grid.
				if (string.IsNullOrEmpty (pCategoryData.itemPrefabName)) {
					return;
				}
				StartCoroutine (CreateCategoryItems (pCategoryData));
			}

			TallenorUICategoryData mCurCateforyData;
			/// <summary>
			/// Rebuilds Gride_CategoryItems for one category: old items slide away, one item is
			/// made per asset holder, and the grid is then sized and given back to the scroll view.
			/// </summary>
			IEnumerator CreateCategoryItems(TallenorUICategoryData pCategoryData) 
			{
				mCurCateforyData = pCategoryData;

				OnDressupItemsCreateEvent (pCategoryData);

				GridLayoutGroup pTargetGridLayout = GameObject.Find ("Gride_CategoryItems").GetComponent<GridLayoutGroup> ();
				ScrollRect pParentScroll = pTargetGridLayout.GetComponentInParent<ScrollRect> ();

				//test setcontent height
				pParentScroll.content = null;
				pRectTrans = pTargetGridLayout.GetComponent<RectTransform> ();

				//old item widget will deleted when create the new items
				oldItems = pTargetGridLayout.transform.GetChildren().ToList();
				if (oldItems.Count > 0 )
				{
					GameObject pParent = new GameObject ("OldItems_" + oldItems.Count);
					pParent.transform.SetParent (pRectTrans.parent);
					pParent.layer = pRectTrans.gameObject.layer;
					pParent.transform.localPosition = pRectTrans.localPosition;
					for (int i = 0; i < oldItems.Count; i++) {
						oldItems [i].transform.SetParent (pParent.transform);
					}

					float posY = -pRectTrans.GetHeight () * 1.5f;
					LeanTween.moveLocalY (pParent, posY , 0.2f);
					Destroy (pParent, 0.2f);
				}

				if (targetItemsParent != null) {
					GridLayoutGroup pGrideLayout = targetItemsParent.GetComponentInChildren<GridLayoutGroup> ();
					if (pGrideLayout != null) {
						LeanTween.moveLocalY (pGrideLayout.gameObject, -2000, 0.2f);
						yield return new WaitForSeconds (0.2f);
					}
					GameObject.Destroy (targetItemsParent);
				}
				// Zero height and y -10000 keep the grid out of view until it has been laid out.
				pRectTrans.SetHeight (0);

				Vector3 newPos = pTargetGridLayout.transform.localPosition;
				newPos.y = -10000;
				pTargetGridLayout.transform.localPosition = newPos;

				int childNum = 0;
				// Each asset category type adds its holders in turn; MakeUp holders are sorted by
				// index, others keep their list order, and when GlobalConfigInit is false no items
				// are made.
				GameObject pItemPrefab = Resources.Load (pCategoryData.itemPrefabName,typeof(GameObject)) as GameObject; 
				AssetCategoryType[] ways = pCategoryData.assetCategoryTypes;
				for (int i = 0; i < ways.Length; i++) {
					AssetCategoryType way = ways [i];
					List<TallenorAssetsHolder> pHolderList = new List<TallenorAssetsHolder>();
					
					switch (pCategoryData.targetSceneId) {
					case GameSceneID.MakeUp:
						if (tallenorAssetsManager.GlobalConfigInit) {
							
							TallenorDressCategoryConfigHolder pClothCategoryHolder = tallenorAssetsManager.GetTargetCategoryHolder (way);
							if (pClothCategoryHolder != null) {
								pHolderList = pClothCategoryHolder.assetsHolderList.OrderBy (item => item.index).ToList ();
							}
						}
						break;
					default:
						if (tallenorAssetsManager.GlobalConfigInit) {
							
							TallenorDressCategoryConfigHolder pDressCategoryHolder = tallenorAssetsManager.GetTargetCategoryHolder (way);
							if (pDressCategoryHolder != null) {
								pHolderList = pDressCategoryHolder.assetsHolderList.ToList ();
							}
						}
						break;

					}

					foreach (TallenorAssetsHolder pItemHolder in pHolderList) {
						childNum = childNum + 1;
						// Each item is named by its holder id, its changeImage is scaled to 0.8,
						// and its data is dispatched for the item to set itself up.
						GameObject go = GameObject.Instantiate<GameObject> (pItemPrefab); 
						go.transform.SetParent (pTargetGridLayout.transform);
						go.transform.localScale = Vector3.one;
						go.name = pItemHolder.id;
						go.transform.FindChild ("changeImage").transform.localScale = Vector3.one * 0.8f;
						TallenorAssetData pItemData = new TallenorAssetData ();
						pItemData.InitAssetData (pItemHolder);
						initCategoryItemsSignal.Dispatch (pItemData);

					}
				}
				pTargetGridLayout.cellSize = Vector2.zero;
				gameData.processNewCategoryItem = false;
				if (null == pParentScroll || null == pTargetGridLayout || null == this.pRectTrans)
					yield break;
				
				// Cell size, spacing and x come from the category data.
				pTargetGridLayout.cellSize = pCategoryData.itemGrideCellVec;
				pTargetGridLayout.spacing = pCategoryData.itemGrideSpace;
				Vector3 pos = pTargetGridLayout.transform.localPosition;
				pos.x = pCategoryData.itemGrideX;
				pTargetGridLayout.transform.localPosition = pos;

				// Rows are rounded up: 7 items with 3 columns give 3 rows; with cell height 200
				// and spacing 10 the height is 600 + 20 + 20 = 640.
				int rowNum = Mathf.CeilToInt ((float)childNum / pTargetGridLayout.constraintCount);
				float contentHeightNew = rowNum * pTargetGridLayout.cellSize.y + (rowNum-1) * pTargetGridLayout.spacing.y + 20;
				
				// The grid is never shorter than 700, so the 640 above becomes 700; a taller grid
				// is also moved down to 1.5 times its height.
				if (contentHeightNew > 700) {
					pRectTrans.SetHeight (contentHeightNew);
					Vector3 newPosX1 = pRectTrans.localPosition;
					newPosX1.y = -pRectTrans.GetHeight () * 1.5f;
					pRectTrans.localPosition = newPosX1;
				} else {
					pRectTrans.SetHeight (700);
				}
				
				
				// When items were replaced, the grid also starts at 1.5 times its height below,
				// whatever its size.
				if (oldItems.Count > 0) {
					Vector3 newPosX = pRectTrans.localPosition;
					newPosX.y = -pRectTrans.GetHeight () * 1.5f;
					pRectTrans.localPosition = newPosX;
				}
				
				pParentScroll.content = pRectTrans;

			}

			private void OnDressupItemsCreateEvent(TallenorUICategoryData pTargetData)
			{
				if (characterController != null) {
					characterController.MakeCharacterFaceToCamera (mMainCamera.transform);
				}
			}
	
			/// <summary>
			/// Applies the morph and records it through AddDesignFaceData, so OnUnRegister saves it
			/// with the face data list.
			/// </summary>
			private void ProcessItemSelectEvent(DesignFaceStep pStep, string pItemName, int pIndex)
			{
				if (string.IsNullOrEmpty (pItemName) || morphController == null) {
					return;
				}
				characterController.MakeCharacterFaceToCamera (mMainCamera.transform);
				morphController.SetMorphValue (pStep, pIndex);
				gameData.AddDesignFaceData (pStep, pIndex);
				string pSoundName = pStep.ToString();
				if (pStep == DesignFaceStep.Eye) {
					pSoundName = pSoundName + "s";
				} 
			}
			/// <summary>
			/// Same morph as ProcessItemSelectEvent, but not recorded in the face data.
			/// </summary>
			private void ProcessItemSkinOther(DesignFaceStep pStep, string pItemName, int pIndex)
			{
				if (string.IsNullOrEmpty (pItemName) || morphController == null) {
					return;
				}
				characterController.MakeCharacterFaceToCamera (mMainCamera.transform);
				morphController.SetMorphValue (pStep, pIndex);
			}
		
		//edit name part
		private void processNameButtonClick(string pName) {
			switch (pName) {
			case "HomeEditNameButton":
				// Opens the masked name dialog and marks the edit-name tip as seen.
				modalityManager.Add(new AppModalHandle("UIPrefabs/HomeEditNameUIPrefab",IModalMaskType.Masked),true,false);
				recordStateModel.SetData ("HomeEditNameTip",true);
				break;
			case "HomeEditNameOk":
				// An empty buffer leaves the current name unchanged.
				if (!string.IsNullOrEmpty (curCharacterNameString)) {
					gameData.curCharacterName = curCharacterNameString;
					characterNameText.text = gameData.curCharacterName;
				}
				recordStateModel.SetData ("FirstFlowEnteredHome",true);
				break;
			case "HomeEditNameClose":
				recordStateModel.SetData ("FirstFlowEnteredHome",true);
				break;
			case "NextButton":
				EndHomeScene ();
				break;
			}
		}

		bool isEndHomeScene = false;
		/// <summary>
		/// The flag makes repeated NextButton presses start the capture and level load only once.
		/// </summary>
		private void EndHomeScene () 
		{
			if (!isEndHomeScene) {
				isEndHomeScene = true;
				recordStateModel.SetData ("FirstFlowEnteredHome", true);
				recordStateModel.SetData ("FansBar", true);
				// The capture coroutine starts in the same frame that the main-scene load is
				// dispatched.
				StartCoroutine (TakeCharacterAvatarImage ());
				loadLevelSignal.Dispatch (GameSceneID.MainScene);
			}
		}
		//design head tip 
		private void ProcessDesignFaceUIItemPressEvent(string pName)
		{
			if (string.IsNullOrEmpty (pName)) {
				return;
			}
			designFaceTip.SetActive (false);
			recordStateModel.SetData ("HomeDesignFaceTip",true);
		}

		private void ProcessCharacterNameChangeEvent(string pName)
		{
			// gameData.curCharacterName is not changed here; only "HomeEditNameOk" applies the
			// buffer.
			curCharacterNameString = pName;
			recordStateModel.SetData (gameData.characterNameKey, gameData.curCharacterName);
		}
		private static Dictionary<string, int> blk = new Dictionary<string, int>();
		private IEnumerator TakeCharacterAvatarImage()
		{
			// Resets rotation and plays Idle, waits a frame, turns on the avatar camera and waits
			// another, then captures 80 by 80 pixels, masks them and saves the result with the
			// cloth record.
			mCharacterTrans.localEulerAngles = Vector3.zero;
			//change the animator
			characterAnimator.Play("Idle", 0, 0);
			yield return new WaitForEndOfFrame ();
			avatarCamera.gameObject.SetActive (true);
			yield return new WaitForEndOfFrame ();
			//gen the screencapture
			Texture2D pTex = pluginManager.TakeCameraScreenCapture (avatarCamera, 80, 80);

			Color[] pColors = pTex.GetPixels ();
			Texture2D pMaskTex = Resources.Load ("brush/AvatarMask", typeof(Texture)) as Texture2D;
			Color[] pMaskColors = pMaskTex.GetPixels ();
			Texture2D pNewTex = new Texture2D (80, 80, TextureFormat.ARGB32, false);
			//add alpha channel
			for (int i = 0; i < pColors.Length; i++) {
				if (pMaskColors [i].a == 0) {
					pColors [i].a = 0f;
				} 
			}
			pNewTex.SetPixels (pColors);
			pNewTex.Apply ();
			pluginManager.SaveTextureToPersistentDataPath (pNewTex, pluginManager.characterAvatarImagePath);
			recordStateModel.SetData (gameData.characterNameKey, gameData.curCharacterName);
			dressController.SaveMainCharacterClothRecord ();
			yield return new WaitForEndOfFrame ();
			avatarCamera.gameObject.SetActive (false);

			if (gameData.isRankPopPlayerIconClick) {
				gameData.isRankPopPlayerIconClick = false;
			}
		}

		public RawImage targetImage;
		public Transform colorUI;
		public Transform targetUICreateParentTrans;
		private GameObject targetItemsParent;

		List<Transform> oldItems;
		RectTransform pRectTrans;

		private GameMorphController morphController;
		private bool isEditName = false;

		/// <summary>
		/// Receives the avatar loaded by the editor Y key.
		/// </summary>
		private void ProcessImageDownloadFinished(Texture2D pTex)
		{
			targetImage.texture = pTex;
		}
	}
}
