/*
 * Runs the photo studio scene. On registration it starts the room music, hooks up the button,
 * gesture and album-pick signals and places the camera. A coroutine then builds the dressed
 * character at ten times scale, waits for its clothes and for three asset-icon results, and only
 * then dispatches the delayed level-load signal. A one-finger drag moves the character root when
 * it starts on the character and pans the background image otherwise. Two-finger drags spin the
 * character, pinches move the camera closer or farther, swipes pan the background, and gesture
 * tips hide for good once used. OnUnRegister undoes the transform, shadow, multi-touch and
 * listener changes made here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class GamePhotoSceneManager : GameView
	{
		[Inject] public GamePlayerDressController dressController{ set; get;}
		[Inject] public GameMainController gameMainController { get; set; }
		[Inject] public TallenorAssetsManager tallenorAssetsManager { get; set; }
		[Inject] public GameData gameData { get; set; }	

		/// <summary>
		/// These signals are subscribed in OnRegister and unsubscribed in OnUnRegister, except
		/// resultIAssetIconSignal, which is added in Start.
		/// </summary>
		[Inject] public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }	
		[Inject] public DragGestureSignal dragGestureSignal { get; set; }
		[Inject] public SwipeGestureSignal swipeGestureSignal { get; set; }
		[Inject] public TwoFingerDragGestureSignal twoFingerDragGestureSignal { get; set; }
		[Inject] public PinchGestureSignal pinchGestureSignal { get; set; }
		
		/// <summary>
		/// Outgoing signals. The first carries a move vector and a flag that is true for a finished
		/// drag or a swipe. The second carries a background type and a force flag.
		/// </summary>
		[Inject] public PhotoStudioBgImageMoveSignal photoBgImageMoveSignal { get; set; }
		[Inject] public PhotoInitBgImageByTypeSignal initBgImageSignal { get; set; }
		[Inject] public RequestPickImageByAlbumSignal requestPickImageSignal{ get; set; }
		[Inject] public ResultPickImageByAlbumSignal resultPickImageSignal{ get; set; }
		[Inject] public TallenorAssetData tallenorAssetData { get;set;}
		[Inject] public RequestPlayAnimSignal requestAnimSignal { get;set;}
		[Inject] public GameDelayLoadLevelSignal delayLoadLevelSignal{ get; set; }
		[Inject] public IModalityManager modalityManager{ get; set; }
		[Inject] public GameRecordStateModel recordStateModel{ get; set; }
		[Inject] public ResultAssetIconSignal resultIAssetIconSignal { get; set; }

		[Inject] public SoundManager soundManager { get; set; }
		[Inject] public GamePluginManager pluginManager { get; set; }
		[Inject] public StoreData storeData { get; set; }
		
		private Camera mMainCamera;
		/// <summary>
		/// mCharacterTrans is the character model that is scaled and spun, while mSceneRootTrans is
		/// its root, which one-finger drags move.
		/// </summary>
		private Transform mCharacterTrans;
		private Transform mSceneRootTrans;

		private GameObject mSwitchCameraModeObj;
		private GameObject mChangeCameraObj;
		/// <summary>
		/// Last camera background chosen, either back or front camera.
		/// </summary>
		private PhotoBgType mCurPhotoType;

		private GameObject mSwitchImageModeObj;
		private GameObject mPickImageObj;
		
		/// <summary>
		/// Character scale captured before InitCharacter enlarges it tenfold, restored in
		/// OnUnRegister.
		/// </summary>
		private Vector3 mOrignCharacteLocalScale;
		/// <summary>
		/// Toggled by the change-camera button; the camera-mode button resets it to the back
		/// camera.
		/// </summary>
		private bool mIsBackCamera = true;
		/// <summary>
		/// Scene id passed to every plugin-manager record made here.
		/// </summary>
		private GameSceneID mCurSceneId = GameSceneID.PhotoStudio;
		
		private GameCharacterController characterController;
		public RuntimeAnimatorController targetAnimController;
		private Animator characterAnimator;
		/// <summary>
		/// Holds the Time.time after which Update may roll for another idle variation, not a length
		/// of time.
		/// </summary>
		private float animDuration = 0f;
		/// <summary>
		/// Set to the full path hash of the layer-0 animator state once the scene has finished
		/// loading.
		/// </summary>
		private int recordAnimIndex = 0;
		private bool starPlayPose = false;
		private bool animChanged = false;
		private float currentTime = 0f;
		private float randomTime = 0f;
		float pValue = 0f;

		/// <summary>
		/// Shadow offset from before the photo layout, put back in OnUnRegister.
		/// </summary>
		private Vector3 recordShadowOffSet = Vector3.zero;
		/// <summary>
		/// Screen size relative to a 1024x768 reference, recomputed in OnRegister. For example, a
		/// 2048-wide screen gives 2, so the drag clamp keeps 80 px on the left and 200 px on the
		/// right.
		/// </summary>
		private float pRatioX = 100f;
		private float pRatioY = 40f;

		//Photo Particle
		public ParticleSystem[] photoParticleEffects;
		public GameObject oneFingerDragTip, TwoFingerDragTip, pinchTip, bgTip;
		public GameLoadLevelButtonView gameLoadButton;

		private int recordAntiAliasing;

		//Button Shield
		public GameObject buttonShield;
		/// <summary>
		/// Value of Input.multiTouchEnabled before this view forced it on, restored on unregister.
		/// </summary>
		private bool multiTouchEnable;
		/// <summary>
		/// While true, button clicks are ignored. It is set for 0.3 seconds after a guarded click.
		/// </summary>
		private bool canTouchUI = false;

		protected override void Start()
		{
			base.Start();
			randomTime = UnityEngine.Random.Range(3.0f, 5.0f);

			// The listener is added before InitBgTexturePath dispatches the first background
			// request, so any result raised during that dispatch is counted.
			resultIAssetIconSignal.AddListener(ResultDownloadImage);
			// InitBgTexturePath toggles the button objects that OnRegister finds, so it has to run
			// after them.
			InitBgTexturePath();
			buttonShield.SetActive(false);
		}

		void Update()
		{
			if(characterAnimator == null ||
			   characterAnimator.runtimeAnimatorController == null)
				return;

			// Every 5 to 8 seconds, a character standing in Idle has a 30% chance to play a random
			// Blend Tree pose.
			if(animDuration < Time.time)
			{
				animDuration = Time.time + UnityEngine.Random.Range(5.0f, 8.0f);
				if (characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle") &&
					UnityEngine.Random.value < 0.3f)
				{
					// The int overload of Random.Range excludes its maximum, so Blend gets a whole
					// value from 0 to 5.
					characterAnimator.SetFloat("Blend",UnityEngine.Random.Range(0,6));
					characterAnimator.Play("Blend Tree",0,0f);
				}
			}			
		}

		protected override void OnRegister()
		{
			base.OnRegister();
			// Replaces whatever music was playing with the looping room music.
			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
			pRatioX = (float)Screen.width / 1024f;
			pRatioY = (float)Screen.height / 768f;

			commonIdButtonSignal.AddListener(ProcessButtonClicks);
			dragGestureSignal.AddListener(ProcessDragGesture);
			swipeGestureSignal.AddListener(ProcessSwipeGesture);
			twoFingerDragGestureSignal.AddListener(ProcessTwoFingerDragGesture);
			pinchGestureSignal.AddListener(ProcessPinchGesture);
			resultPickImageSignal.AddListener(ResultPickImageFromAlbum);
			
			mMainCamera = Camera.main;
			// Puts the camera 25 units along z and turns it 180 degrees about y, so it looks back
			// toward the origin where the character root sits.
			mMainCamera.transform.localPosition = new Vector3(0, 10, 25);
			mMainCamera.transform.localEulerAngles = new Vector3(10, -180, 0);
			
			// GameObject.Find only returns active objects, so these four buttons must be active
			// when the view registers.
			mSwitchCameraModeObj = GameObject.Find("Button_SwitchToCameraImageBg");
			mChangeCameraObj = GameObject.Find("Button_ChangeFrontOrBackCamera");
			mSwitchImageModeObj = GameObject.Find("Button_SwitchToImageBg");
			mPickImageObj = GameObject.Find("Button_PickImageFromAlbum");

			InitGestureTips();
			// Multi-touch is saved and then forced on, because the two-finger drag and pinch
			// handlers need it.
			multiTouchEnable = Input.multiTouchEnabled;
			Input.multiTouchEnabled = true;
			StartCoroutine(InitCharacter());
			StartCoroutine(StartFlurryEvent());
		}

		void OnApplicationFocus(bool focus)
		{
			// Losing focus is recorded the same way as quitting, with the current lock state.
			if(!focus)
				pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
		}

		void OnApplicationQuit()
		{
			pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
		}

		/// <summary>
		/// Waits until the scene transition finishes, then records the scene entry and starts a
		/// duration record flagged by whether the scene is locked.
		/// </summary>
		IEnumerator StartFlurryEvent()
		{
			while(!gameMainController.SceneTranstionFinished)
			{
				yield return new WaitForEndOfFrame();
			}

			pluginManager.SceneEntryRecord(mCurSceneId, StoreData.Instance.IsCurSceneLock);
			pluginManager.StartSceneEntryFlurry(storeData.IsCurSceneLock, mCurSceneId);
			if(storeData.IsCurSceneLock)
			{
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
				// Started by name so that OnUnRegister can stop it with StopCoroutine using the
				// same string.
				StartCoroutine("waitSceneUnlock");
			}
			else	
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);

		}

		/// <summary>
		/// Polls once per frame until the scene unlocks. If the current scene id has changed by
		/// then, it exits without changing the duration record.
		/// </summary>
		IEnumerator waitSceneUnlock()
		{
			while(storeData.IsCurSceneLock)
			{
				yield return new WaitForEndOfFrame();
			}

			if(GameData.Instance.CurSceneID != mCurSceneId)
				yield break;

			pluginManager.ChangeCurSceneDurationFlurry();
		}

		protected override void OnUnRegister()
		{
			Input.multiTouchEnabled = multiTouchEnable;

			// Returns the dress controller's character and its root to identity transforms and
			// puts back the shadow offset recorded in InitCharacter.
			if(dressController.mCharacterController != null)
			{
				dressController.mCharacterController.mCharacterTrans.localScale = Vector3.one;
				dressController.mCharacterController.mCharacterTrans.localPosition = Vector3.zero;
				dressController.mCharacterController.mCharacterTrans.localEulerAngles = Vector3.zero;

				dressController.mCharacterController.mCharacterRootTrans.localScale = Vector3.one;
				dressController.mCharacterController.mCharacterRootTrans.localPosition = Vector3.zero;
				dressController.mCharacterController.mCharacterRootTrans.localEulerAngles = Vector3.zero;

				GamePlayerShadowController pShadowController = dressController.mCharacterController.GetComponent<GamePlayerShadowController>();
				if(pShadowController != null)
				{
					pShadowController.offsetPos = recordShadowOffSet;
				}
			}
			
			// Particle effects were reparented under the character root in InitCharacter, so here
			// they are stopped and detached before the references are dropped.
			if(photoParticleEffects != null)
			{
				for(int i=0; i<photoParticleEffects.Length; i++)
				{
					if(photoParticleEffects[i] == null)
						continue;

					photoParticleEffects[i].Stop();
					photoParticleEffects[i].transform.SetParent(null);
					Destroy(photoParticleEffects[i]);
					photoParticleEffects[i] = null;
				}
			}

			if(gameData.listPhotoImageData != null)
			    gameData.listPhotoImageData.Clear();

			characterAnimator.runtimeAnimatorController = null;
			targetAnimController = null;

			resultIAssetIconSignal.RemoveListener(ResultDownloadImage);

			pinchGestureSignal.RemoveListener(ProcessPinchGesture);
			twoFingerDragGestureSignal.RemoveListener(ProcessTwoFingerDragGesture);
			swipeGestureSignal.RemoveListener(ProcessSwipeGesture);
			dragGestureSignal.RemoveListener(ProcessDragGesture);
			resultPickImageSignal.RemoveListener(ResultPickImageFromAlbum);

			// Restores the scale captured in InitCharacter before it was multiplied by ten.
			mCharacterTrans.localScale = mOrignCharacteLocalScale;

			commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
			// waitSceneUnlock is only stopped while the scene is still locked, because once the
			// scene unlocks that loop has already ended.
			if(StoreData.Instance.IsCurSceneLock)
			{
				StopCoroutine("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
			}
				
			else
				pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);

			mCharacterTrans.localEulerAngles = Vector3.zero;
			mSceneRootTrans.localEulerAngles = Vector3.zero;
			mMainCamera = null;
			mCharacterTrans = null;
			mSceneRootTrans = null;
			characterController = null;
			mSwitchCameraModeObj = null;
			mChangeCameraObj = null;
			mSwitchImageModeObj = null;
			mPickImageObj = null;
			for(int i=0; i<photoParticleEffects.Length; i++)
				photoParticleEffects[i] = null;
			oneFingerDragTip = null;
			TwoFingerDragTip = null;
			pinchTip = null;
			bgTip = null;
			gameLoadButton = null;
			base.OnUnRegister();
		}

		/// <summary>
		/// Creates the main character, enlarges it tenfold, zeroes the root and turns the character
		/// to face the camera. It then parents the particle effects under the root so they move
		/// with drags. Next it waits one frame at a time, first for every cloth to be ready and
		/// then for three asset-icon results. After one more frame it dispatches
		/// delayLoadLevelSignal(false).
		/// </summary>
		private IEnumerator InitCharacter()
		{			
			characterController = dressController.CreateMainCharacter(true);
			mCharacterTrans = dressController.mCharacterTrans;
			mOrignCharacteLocalScale = mCharacterTrans.localScale;
			mCharacterTrans.localScale = Vector3.one * 10f;
			mSceneRootTrans = dressController.mCharacterRootTrans;
			dressController.mCharacterRootTrans.localPosition = Vector3.zero;
			dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
			mCharacterTrans.localPosition = new Vector3(0.05f,0.05f, 0);
			mCharacterTrans.localEulerAngles = Vector3.zero;
			dressController.mCurCharacterController.MakeCharacterFaceToCamera(mMainCamera.transform,null);

			characterAnimator = mCharacterTrans.GetComponent<Animator>();
			characterAnimator.runtimeAnimatorController = targetAnimController;
			if(photoParticleEffects != null)
			{
				for(int i=0; i<photoParticleEffects.Length; i++)
				{
					photoParticleEffects[i].transform.SetParent(mSceneRootTrans);
				}
			}

			while(!characterController.IsAllClothReady)
			{
				yield return new WaitForEndOfFrame();
			}			

			GamePlayerShadowController pShadowController = characterController.GetComponent<GamePlayerShadowController>();
			if(pShadowController != null)
			{
				recordShadowOffSet = pShadowController.offsetPos;
				Vector3 pOffSet = pShadowController.offsetPos;
				// The shadow's x offset is set to 0.05 to match the character's local x of 0.05
				// set above.
				pOffSet.x = 0.05f;
				pShadowController.offsetPos = pOffSet;
			}

			while(initImageBgNum < 3)
			{
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame();

			recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
			starPlayPose = true;
			
			delayLoadLevelSignal.Dispatch(false);
		}

		private void ProcessButtonClicks(GameButtonID pTargetId)
		{
			//make sure the player will not spam too may clicks
			if(canTouchUI)
				return;

			// Camera, image and album buttons raise the 0.3-second guard, while the screenshot and
			// particle buttons do not.
			switch (pTargetId)
			{
			case GameButtonID.Photo_SwitchToCamera:
				EnableButtonShield();
				// Switches to the back camera only when the camera permission is granted; a denial
				// leaves the background unchanged.
				StartCoroutine(pluginManager.RequestPremission("android.permission.CAMERA", GameLocalization.Get("txt_permission_rationale_use_camera"), (bool passed)=>{
					if(passed){
						mIsBackCamera = true;
						mCurPhotoType = PhotoBgType.RealBg_BackCamera;
						ProcessBgStatus(mCurPhotoType);
					}
				}));
                
				break;
			case GameButtonID.Photo_ChangeCamera:
				EnableButtonShield();
				mIsBackCamera = !mIsBackCamera;
				mCurPhotoType = mIsBackCamera? PhotoBgType.RealBg_BackCamera : PhotoBgType.RealBg_FrontCamera;
				ProcessBgStatus(mCurPhotoType);
				break;
			case GameButtonID.Photo_SwitchToImageBg:
				EnableButtonShield();
				ProcessBgStatus(PhotoBgType.ImageBg);
				break;
			case GameButtonID.Photo_PickImageByAlbum:
				EnableButtonShield();
				requestPickImageSignal.Dispatch();
				break;
			case GameButtonID.Photo_ScreenShot:
				Debug.LogWarning("Photo_ScreenShot_Click " + Time.unscaledTime);
				modalityManager.Add(new AppModalHandle("UIPrefabs/PhotoStudio_Photo_Prefab"), true, false);
				break;
			case GameButtonID.Photo_ParticleEffect:
				photoSceneEffectController();
				break;
			default:
				break;
			}

		}

		private void EnableButtonShield()
		{
			canTouchUI = true;
			// Invoke is called by method name, so renaming DisableButtonShield would leave the
			// guard stuck on.
			Invoke("DisableButtonShield", 0.3f);
		}

		private void DisableButtonShield()
		{
			canTouchUI = false;
		}

		int mLastRandom = 0;
		private void photoSceneEffectController()
		{
			soundManager.PlaySound(CustomSoundMapping.Map.CoverShootParticle, SoundLayer.Main);
			// Draws a random index until it differs from the previous one. Because mLastRandom
			// starts at 0, the first pick is never index 0; with three effects it is 1 or 2.
			int num = UnityEngine.Random.Range(0, photoParticleEffects.Length);
			while(mLastRandom == num)
			{
				num = UnityEngine.Random.Range(0, photoParticleEffects.Length);
			}
			mLastRandom = num;
			Debug.Log(num);
			photoParticleEffects[num].Play();
		}

		private void ProcessBgStatus(PhotoBgType pTargetType, bool pForceOrder = false)
		{
			// Image mode shows the switch-to-camera and album buttons, while camera mode shows the
			// flip-camera and back-to-image buttons. pForceOrder is true only after an album pick.
			initBgImageSignal.Dispatch(pTargetType, pForceOrder);
			if(pTargetType == PhotoBgType.ImageBg)
			{
				mSwitchCameraModeObj.SetActive(true);
				mChangeCameraObj.SetActive(false);
				mSwitchImageModeObj.SetActive(false);
				mPickImageObj.SetActive(true);
			}
			else
			{
				mSwitchCameraModeObj.SetActive(false);
				mChangeCameraObj.SetActive(true);
				mSwitchImageModeObj.SetActive(true);
				mPickImageObj.SetActive(false);
			}
		}

		private bool isOperateCharacter = false;
		/// <summary>
		/// Set at the start of a one-finger drag or a pinch and kept for that gesture's later
		/// phases; both handlers write this same field.
		/// </summary>
		private bool isUGUITouched = false;
		private Vector3 mHitPointPos = Vector3.zero;
		private Vector3 mHitPointOffset = Vector3.zero;
		private void ProcessDragGesture(DragGesture gesture)
		{
			switch (gesture.Phase)
			{
			case ContinuousGesturePhase.Started:
				isOperateCharacter = false;
				isUGUITouched = gameMainController.IsUGUITouched;
				if (!isUGUITouched)
				{
					var ray = mMainCamera.ScreenPointToRay(gesture.Position);
					RaycastHit hitInfo;
					// Casts up to 300 units against the camera's culling mask, and only a hit
					// whose transform is the character itself starts a character drag.
					if(Physics.Raycast(ray, out hitInfo, 300, mMainCamera.cullingMask))
					{
						if(hitInfo.transform == mCharacterTrans)
						{
							isOperateCharacter = true;
							Debug.Log(hitInfo.collider.transform.name);
							// The grab point lies on the plane at the character's depth, with its
							// x replaced by the character's x. The stored offset keeps the
							// vertical grab distance, so the character does not jump to the
							// finger.
							mHitPointPos = GetWorldPos(mMainCamera, gesture.Position, mCharacterTrans.position.z);
							mHitPointPos.x = mCharacterTrans.position.x;
							mHitPointOffset = mHitPointPos - mCharacterTrans.position;
						}
					}
				}
				break;
			case ContinuousGesturePhase.Updated:
				if (!isUGUITouched)
				{
					if(isOperateCharacter)
					{
						Vector2 pDrawGesturePos = gesture.Position;
						// On a 1024x768 screen the finger is clamped to x in [40, 924] and y in
						// [40, 728], which keeps the character inside the frame.
						pDrawGesturePos.x = Mathf.Clamp(pDrawGesturePos.x, 40 * pRatioX, Screen.width - 100 * pRatioX);
						pDrawGesturePos.y = Mathf.Clamp(pDrawGesturePos.y, 40 * pRatioY, Screen.height - (40 * pRatioY));
						
						Vector3 pNewModelPos = GetWorldPos(mMainCamera, pDrawGesturePos, mHitPointPos.z);
						pNewModelPos -= mHitPointOffset;
						// Moves the root rather than the character model, so attached particle
						// effects follow.
						mSceneRootTrans.position = pNewModelPos;
					}
					else
					{
						photoBgImageMoveSignal.Dispatch(gesture.DeltaMove, false);
					}
				}
				break;
			case ContinuousGesturePhase.Ended:
				if (!isUGUITouched)
				{
					if(!isOperateCharacter)
					{
						// A finished background drag sends the total move with the final flag set
						// and retires the background tip. The one-finger tip is retired whether
						// the drag moved the character or the background.
						photoBgImageMoveSignal.Dispatch(gesture.TotalMove, true);
						ProcessGestureTips(bgTip);
					}
					ProcessGestureTips(oneFingerDragTip);
				}

				break;
			}
		}

		private void ProcessSwipeGesture(SwipeGesture gesture)
		{
			if (gameMainController.IsUGUITouched)
			{
				return;
			}
			
			switch (gesture.Direction)
			{
			case FingerGestures.SwipeDirection.Left:
			{
				// A swipe sends a fixed final move of 1000 units. Both tips are retired even for
				// up or down swipes, which move nothing.
				photoBgImageMoveSignal.Dispatch(Vector3.left * 1000, true);
			}
				break;
			case FingerGestures.SwipeDirection.Right:
			{
				photoBgImageMoveSignal.Dispatch(Vector3.right * 1000, true);
			}
				break;
			default:
				break;
			}
			ProcessGestureTips(bgTip);
			ProcessGestureTips(oneFingerDragTip);
		}

		private void ProcessTwoFingerDragGesture(DragGesture gesture)
		{
			if (gameMainController.IsUGUITouched) return;
			
			switch (gesture.Phase)
			{
			case ContinuousGesturePhase.Started:
				break;
			case ContinuousGesturePhase.Updated:
				if (mCharacterTrans != null)
				{
					// Spins the character about y by minus half the horizontal delta; for example,
					// a 20 px drag to the right turns it by -10 degrees.
					mCharacterTrans.Rotate(0f, -gesture.DeltaMove.x * 0.5f, 0f);
				}
				break;
			case ContinuousGesturePhase.Ended:
				ProcessGestureTips(TwoFingerDragTip);
				break;
			}
		}

		
		//Process Pinch to zoom out character
		private void ProcessPinchGesture(PinchGesture gesture)
		{
			switch (gesture.Phase)
			{
			case ContinuousGesturePhase.Started:
				isUGUITouched = gameMainController.IsUGUITouched;
				break;
			case ContinuousGesturePhase.Updated:
				if (!isUGUITouched)
				{
					var pViewPos = mMainCamera.transform.localPosition;
					// A positive delta lowers the camera's local z, bringing it nearer to the
					// character it faces. For example, delta 50 at dt 0.02 lowers z by 0.8, and z
					// is kept within 9 to 75.
					pViewPos -= Vector3.forward * gesture.Delta * Time.deltaTime * 0.8f; //Play with this value to change if it too quick
					pViewPos.z = Mathf.Clamp (pViewPos.z, 9f, 75f);
					mMainCamera.transform.localPosition = pViewPos;			            
				}
				break;
			case ContinuousGesturePhase.Ended:
				if (!isUGUITouched)
				{
					ProcessGestureTips(pinchTip);
				}
				break;
			}
		}
		
		private Vector3 GetScreenToWorldPos(Camera pTargetCamera, Vector3 pScreenPos)
		{
			Vector3 pTargetPos = pTargetCamera.ScreenToWorldPoint(pScreenPos);
			
			return pTargetPos;
		}

		private Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pZ)
		{
			var ray = pCamera.ScreenPointToRay(pScreenPos);
			// Intersects the ray with the plane z = pZ. For example, an origin at z 25 with
			// direction z -1 and pZ 0 gives t = 25.
			float t = (pZ - ray.origin.z) / ray.direction.z;
			Vector3 pFinalPos = ray.GetPoint(t);
			return pFinalPos;
		}

		private void InitBgTexturePath()
		{
			gameData.listPhotoImageData = new List<TallenorAssetData>();
			TallenorDressCategoryConfigHolder pHolder = tallenorAssetsManager.GetTargetCategoryHolder(AssetCategoryType.Photo_BgTxture);
			// Without a configured category, three blank entries are added and the method returns
			// before switching to image mode.
			if(pHolder == null)
			{
				Debug.LogError("Photo Image Is Null !");

				TallenorAssetData pEmptyData = new TallenorAssetData();
				pEmptyData.targetCategoryType = AssetCategoryType.Photo_BgTxture;
				gameData.listPhotoImageData.Add(pEmptyData);

				pEmptyData = new TallenorAssetData();
				pEmptyData.targetCategoryType = AssetCategoryType.Photo_BgTxture;
				gameData.listPhotoImageData.Add(pEmptyData);

				pEmptyData = new TallenorAssetData();
				pEmptyData.targetCategoryType = AssetCategoryType.Photo_BgTxture;
				gameData.listPhotoImageData.Add(pEmptyData);
				return;
			}

			// Backgrounds are ordered by ascending index before being wrapped as asset data.
			List<TallenorAssetsHolder> pSortedAssetsList = pHolder.assetsHolderList.OrderBy(item => item.index).ToList();
			for(int i=0; i<pSortedAssetsList.Count; i++)
			{
				TallenorAssetData pNewImageData = new TallenorAssetData();
				pNewImageData.targetCategoryType = AssetCategoryType.Photo_BgTxture;
				pNewImageData.InitAssetData(pSortedAssetsList[i]);
				gameData.listPhotoImageData.Add(pNewImageData);
			}
			ProcessBgStatus(PhotoBgType.ImageBg);
		}

		private void ResultPickImageFromAlbum(TallenorAssetData pAssetData)
		{
			// A pick whose first icon path is empty is ignored. Otherwise the picked image is
			// inserted at the center index and image mode is re-applied with forced order.
			if(string.IsNullOrEmpty(pAssetData.targetIconPaths[0]))
				return;
			gameData.listPhotoImageData.Insert(gameData.PhotoStudioCenterImageIndex, pAssetData);
			ProcessBgStatus(PhotoBgType.ImageBg, true);
		}

		int initImageBgNum = 0;
		private void ResultDownloadImage(TallenorAssetData pTargetData)
		{
			// Counts asset-icon results and caps the count at 3, which is the number InitCharacter
			// waits for.
			initImageBgNum++;
			initImageBgNum = Mathf.Clamp(initImageBgNum, 0, 3);
		}
		private List<GameObject> listGestureTips;
		private List<GameObject> listActiveGestureTips;
		private void InitGestureTips()
		{
			listGestureTips = new List<GameObject>();
			listGestureTips.Add(oneFingerDragTip);
			listGestureTips.Add(TwoFingerDragTip);
			listGestureTips.Add(pinchTip);
			listGestureTips.Add(bgTip);

			// Hides tips whose names occur as substrings of the saved finished-tips string, then
			// lays out the rest.
			string pRecordTips = recordStateModel.GetFinishedPhotoGestureTips();
			foreach(GameObject pTarget in listGestureTips)
			{
				if(pRecordTips.Contains(pTarget.name))
				{
					pTarget.SetActive(false);
				}
			}
			MoveGestureTips();
		}

		private void ProcessGestureTips(GameObject pObj)
		{
			// Retires a tip only once: tips that are already hidden or already recorded are
			// skipped. Otherwise the tip's name is recorded, the tip is hidden, and the remaining
			// tips are repacked.
			if(!pObj.activeSelf) return;

			if(recordStateModel.GetFinishedPhotoGestureTips().Contains(pObj.name))
				return;

			recordStateModel.SetFinishedPhotoGestureTips(pObj.name);
			pObj.SetActive(false);
			MoveGestureTips();
		}

		private void MoveGestureTips()
		{
			// Visible tips pack at local x 180, 280 and 380 in the order one-finger, two-finger,
			// pinch, and the one-finger tip itself is never moved. For example, with the
			// one-finger tip hidden, the two-finger tip goes to 180 and the pinch tip to 280.
			if(TwoFingerDragTip.activeSelf)
			{
				float pMoveTargetX = (oneFingerDragTip.activeSelf)?280f:180f;
				LeanTween.moveLocalX(TwoFingerDragTip, pMoveTargetX , 0.2f);
			}

			if(pinchTip.activeSelf)
			{
				float pMoveTargetX;
				if(oneFingerDragTip.activeSelf && TwoFingerDragTip.activeSelf)
					pMoveTargetX = 380f;
				else if(oneFingerDragTip.activeSelf || TwoFingerDragTip.activeSelf)
					pMoveTargetX = 280f;
				else
					pMoveTargetX = 180f;

				LeanTween.moveLocalX(pinchTip, pMoveTargetX , 0.2f);
			}
		}

		public void ChangeNextSceneId()
		{
			// Only clears the first-press flag, so every call after the first changes nothing.
			if(recordStateModel.FirstPhotoNextButton)
				recordStateModel.FirstPhotoNextButton = false;
		}
	}
}
