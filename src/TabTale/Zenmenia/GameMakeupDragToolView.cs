/*
 * Runs a draggable makeup tool in the UI. Once an asset is chosen through the init signal,
 * pressing the tool lifts it under a separate parent and dragging moves it with the pointer. Each
 * drag frame casts a ray from a tip point onto one of the character's face meshes and paints at
 * the hit texture coordinate; releasing puts the tool back in its resting slot. Init must run
 * before any press, because it registers the face meshes with the makeup controller, loads the
 * icon and dispatches the paint texture. A drag that painted at least once grants stars once per
 * asset id and updates the per-category tool record in GameData.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Handles the whole pointer sequence: down, begin drag, drag, end drag and up. The asset
    /// category picks the tool's rotation and offsets, and also which of four paint kits the drag
    /// goes to.
    /// </summary>
    public class GameMakeupDragToolView : GameView, IPointerDownHandler, IPointerUpHandler,IBeginDragHandler,IDragHandler,IEndDragHandler
    {
        [Inject]
        public TallenorAssetData tallenorAssetData { get; set; }
		
		[Inject]
		public InitMakeupDragToolViewSignal initDragToolSignal{ get; set;}
		
		[Inject]
        public HideMakeupDragToolViewSignal hideDragToolSignal{ get; set;}
		
		[Inject]
        public GameMakeupSetupSignal makeupSetupSignal { get; set; }
		
		[Inject]
		public GameMakeupController makeupController{ get; set;}
		
		[Inject]
		public GamePlayerDressController dressController{ get; set;}

        [Inject]
        public RequestPlayAnimSignal requestAnimSignal { get; set; }

        [Inject]
        public ShowOrHideToolTipSignal showToolTipSignal { get; set; }
		
		[Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SpaCategoryOverSignal categoryOverSignal { get; set; }
		
		[Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GameRecordStateModel gameRecord { get; set; }

        [Inject]
        public GenerateStarSingal mGenerateStarSingal { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }


        /// <summary>
        /// Main texture of the asset's first material, set by InitPaintTexture and handed to the
        /// makeup setup signal.
        /// </summary>
        private Texture2D targetTexture;
		
		/// <summary>
		/// Set once any face mesh has been registered with the makeup controller. It stops Init
		/// from registering again, and only then does OnUnRegister call makeupController.Clean.
		/// </summary>
		private bool initMakeupTargetCharacter;

		/// <summary>
		/// Taken from the character in the first Init and switched off while the tool is held. A
		/// press before any Init finds it unset.
		/// </summary>
		private CapsuleCollider capsuleCollider;

		/// <summary>
		/// Local position the tool rests at for the current category, used on init and hide. It is
		/// filled per category by SetItemToolAnimPos.
		/// </summary>
		private Vector3 hideTargetPos = Vector3.zero;
		/// <summary>
		/// Local position the tool goes back to on pointer up. SetItemToolAnimPos sets it to the
		/// origin for every listed category.
		/// </summary>
		private Vector3 showTargetPos = Vector3.zero;

        public Image targetToolImage;
		private Image selfImage;

        public Transform parentTrans;
        /// <summary>
        /// The tool's original parent, stored in OnRegister so OnPointerUp can reattach the tool
        /// after it was moved under parentTrans.
        /// </summary>
        private Transform recordParentTrans;

		
		private Camera uiCamera;
		
		private Animator animator;
		private AudioSource audioSource;
        /// <summary>
        /// Looks up the character's Animator on first use and caches it. Later calls reuse that
        /// Animator until it is destroyed or replaced through the setter.
        /// </summary>
        private Animator MC
        {
            get
            {
                if (animator == null)
                {
                    animator = dressController.mCharacterController.GetComponent<Animator>();
                }
                return animator;
            }
            set
            {
                animator = value;
            }
        }
		
		/// <summary>
		/// Local-space offset from the pointer to the tool's placed position, chosen per category
		/// by GetItemsDragOffSet.
		/// </summary>
		private Vector3 curToolPosOffSet;
		/// <summary>
		/// Local-space point on the tool that the paint ray is cast from, chosen per category by
		/// GetItemsRayPos.
		/// </summary>
		private Vector3 curToolRayPos;
		/// <summary>
		/// Reset at the start of each drag and set by any paint hit. OnEndDrag grants stars and
		/// records the tool only when it is true.
		/// </summary>
		private bool paintWorked;
        /// <summary>
        /// Lets the blink animation for eye categories play only once per drag.
        /// </summary>
        private bool playAni = true;
        public Transform pos1;
        public Transform pos2;
        public Transform pos3;
        public Transform pos4;
        /// <summary>
        /// Gesture hint instance made on the first drag frame. It is destroyed on the first paint
        /// hit or on pointer up.
        /// </summary>
        private GameObject go;
        private Vector3 startPos;
        private Vector3 endPos;
        /// <summary>
        /// Star amounts indexed by makeup scene count for assets that are not lockDefault. For
        /// example, a count of 1 gives 35 and a count of 2 gives 25.
        /// </summary>
        private int[] starVale = new int[4] { 35, 25, 25, 25};
        /// <summary>
        /// Star amounts for lockDefault assets, 35 at every scene count.
        /// </summary>
        private int[] RVstarVale = new int[4] { 35, 35, 35, 35 };
        /// <summary>
        /// Set on pointer down and cleared on the first drag frame, so the gesture and tooltip are
        /// made only once per press.
        /// </summary>
        private bool OneGesture;

		protected override void OnRegister()
		{
			base.OnRegister();
			// Uses an AudioSource already on the object if there is one; otherwise it adds one
			// with playOnAwake off so the clip only sounds from PlayEffectAudio.
			audioSource = GetComponent<AudioSource>();
			if(audioSource == null)
			{
				audioSource = gameObject.AddComponent<AudioSource>();
				audioSource.playOnAwake = false;
			}
			
			// If the clip fails to load, the source keeps whatever clip it already had.
			AudioClip clip = Resources.Load ("Sounds/8.01") as AudioClip;
            if (clip != null)
            {
            	audioSource.clip = clip;
            }
			
			
			
			// When no image is assigned in the inspector, the first Image found on this object or
			// its children is used instead.
			if(targetToolImage == null)
			{
				targetToolImage = transform.GetComponentInChildren<Image>();
			}
			
			// This camera is used later to convert pointer screen positions to world space and
			// back.
			uiCamera  = GetComponentInParent<Camera>();

            // The drag parent stays hidden until a press lifts the tool into it.
            parentTrans.gameObject.SetActive(false);
            recordParentTrans = this.transform.parent;


            selfImage = GetComponent<Image>();
			
			initDragToolSignal.AddListener(Init);
			
			hideDragToolSignal.AddListener(HideDragTool);
			
			// Gives the hide and show positions a default before any asset has been chosen.
			SetItemToolAnimPos(AssetCategoryType.Makeup_EyeShadow);
			// Matches the -90 degree resting rotation that Init and OnPointerUp use for every
			// category except lipgloss.
			this.transform.localEulerAngles = Vector3.forward * (-90);
            

            // Starts the two parallel record lists fresh for this view; OnEndDrag keeps them
            // aligned index by index.
            gameData.MakeupToolsRecordNameList = new System.Collections.Generic.List<string>();
            gameData.MakeupToolsRecordList = new System.Collections.Generic.List<AssetCategoryType>();
            // Each existing paint kit is reset so the makeup painted in an earlier session does
            // not carry over.
            if (makeupController.mMakeupKit != null)
            {
                makeupController.mMakeupKit.Reset();
                
            }
            if (makeupController.mMainMakeupKit != null)
            {
                makeupController.mMainMakeupKit.Reset();
                
            }
            if (makeupController.mMakeupEyeShadowKit != null)
            {
                makeupController.mMakeupEyeShadowKit.Reset();
                
            }
            if (makeupController.mMakeupEyeLashKit != null)
            {
                makeupController.mMakeupEyeLashKit.Reset();
                // After the eyelash kit is reset, the character's eyelash paint is reinitialised
                // as well.
                dressController.mCharacterController.ForceInitEyelashPaint();
            }
            if (makeupController.mMakeupPaintingKit != null)
            {
                makeupController.mMakeupPaintingKit.Reset();
                
            }    

            // Subscribed here and removed in OnUnRegister, so a cleared item can reset the current
            // asset id.
            gameData.makeupClearItemFinihedSignal.AddListener(onClearItemFinishedEvent);
		}

        protected override void OnUnRegister()
        {
            this.targetToolImage = null;
            this.targetTexture = null;
			this.capsuleCollider = null;
            // Every listener added in OnRegister is removed here, so a registered view receives no
            // signals after unregistering.
            gameData.makeupClearItemFinihedSignal.RemoveListener(onClearItemFinishedEvent);
			
			initDragToolSignal.RemoveListener(Init);
			hideDragToolSignal.RemoveListener(HideDragTool);

            // Makeup data is always cleared, but makeupController.Clean runs only when Init
            // actually registered face meshes.
            makeupController.ClearMakeupData();
            if(initMakeupTargetCharacter)
            {
            	makeupController.Clean();
            }
            if(tallenorAssetData != null)
            {
            	tallenorAssetData.CleanAll();
            }
            
            base.OnUnRegister();
        }
		
		private void onClearItemFinishedEvent(bool pEffect)
        {
            // Only a clear with the effect flag set resets the asset id. After that, choosing the
            // same asset again goes through Init instead of being skipped.
            if(pEffect)
            {
                tallenorAssetData.targetAssetId = string.Empty;
            }
        }
		
		private void HideDragTool()
		{
            // Clears the id so the next Init for the same asset is not skipped, then slides the
            // tool to its hidden position over 0.1 seconds.
            tallenorAssetData.targetAssetId = string.Empty;
			LeanTween.moveLocal(this.gameObject, hideTargetPos, 0.1f);
		}
		
		private void Init(TallenorAssetData pTargetAssetData)
		{  
            // Choosing the asset that is already active does nothing. HideDragTool and the clear
            // event empty the id so it can be chosen again.
            if (pTargetAssetData.targetAssetId == tallenorAssetData.targetAssetId)
            {
                return;
            }
            
  			// A new instance replaces the current asset data, so fields from the previous asset do
  			// not carry into the next one.
  			tallenorAssetData = new TallenorAssetData();	
            tallenorAssetData.InitAssetData(pTargetAssetData.AssetsHolder);

            // Lipgloss rests turned the opposite way, at +90 degrees; every other category rests
            // at -90 degrees.
            if(tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipgloss)
            {
                    this.transform.localEulerAngles = Vector3.forward * (90);
            }
            else
            {
                    this.transform.localEulerAngles = Vector3.forward * (-90);
            }
            
            
            
            // Face meshes are registered only on the first Init, and the result stays in place for
            // the life of the view.
            if(!initMakeupTargetCharacter)
            {
            	Vector3 preScale = dressController.mCharacterTrans.localScale;
            	// The character's scale is forced to one while its meshes are registered and
            	// restored afterwards, so registration sees the unscaled character.
            	dressController.mCharacterTrans.localScale = Vector3.one;
	            SkinnedMeshRenderer[] renders = dressController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
	            foreach(SkinnedMeshRenderer item in renders){
	                // A renderer whose name contains "head" and is under 9 characters long becomes
	                // the main makeup target.
	                if(item.gameObject.name.Contains("head") && item.gameObject.name.Length < 9){
						initMakeupTargetCharacter = true;
						makeupController.SetMakeupTarget(item.transform, null);
	                }
					if(item.gameObject.name.Contains("eyeshadow")){
						initMakeupTargetCharacter = true;
						makeupController.SetMakeupEyeShadowTarget(item.transform, null);
	                }
					if(item.gameObject.name.Contains("eyelash")){
						initMakeupTargetCharacter = true;
						// Only the first eyelash renderer found is used; later matches are ignored
						// while a target exists.
						if(null == makeupController.MakeupEyeLashTarget)
						{
							makeupController.SetMakeupEyeLashTarget(item.transform, null);
						}
	                }
					// Every renderer whose name contains "head", whatever its length, is passed as
					// the painting target on "_DetailTex2", including the one already used as the
					// main target.
					if(item.gameObject.name.Contains("head")){
						initMakeupTargetCharacter = true;
                        makeupController.SetMakeupPaintingTarget(item.transform, "_DetailTex2");
                    }
	            }
            	dressController.mCharacterTrans.localScale = preScale;
				// The collider is read only here, so it stays unset until the first Init.
				capsuleCollider = dressController.mCharacterTrans.GetComponent<CapsuleCollider>();
            }
			
			// Hide and show positions are refreshed for the new category before the tool is placed
			// at its hidden position.
			SetItemToolAnimPos(tallenorAssetData.targetCategoryType);
            this.transform.localPosition = hideTargetPos;
            curToolPosOffSet = GetItemsDragOffSet(tallenorAssetData.targetCategoryType);
			curToolRayPos = GetItemsRayPos(tallenorAssetData.targetCategoryType);
			
			 // The ImageButton child is hidden on init and on pointer up, and shown again on each
			 // drag frame.
			 this.transform.FindChild("ImageButton").gameObject.SetActive(false);
            

			InitIcon();
			InitPaintData();	
		}
		
		private void InitIcon()
		{
			// The icon comes from the second image holder, so an asset with fewer than two holders
			// keeps the current sprite and position.
			if(tallenorAssetData.AssetsHolder.imageHolderList.Count < 2)
            {
                    return;
            }
            
            Sprite targetSprite = new Sprite();
            Texture2D targetTexr2D = Resources.Load(tallenorAssetData.AssetsHolder.imageHolderList[1].imagePath, typeof(Texture2D)) as Texture2D;
            // Builds a sprite from the whole texture with its pivot at the bottom-left corner.
            targetSprite = Sprite.Create(targetTexr2D, new Rect(0, 0, targetTexr2D.width, targetTexr2D.height), Vector2.zero);
            
            targetToolImage.sprite = targetSprite;
            targetToolImage.SetNativeSize();  
            

            // Only the icon child is rotated here: 180 degrees for eyeshadow, 90 for cheek, and
            // none for the rest.
            if (tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_EyeShadow)  
            {
                this.targetToolImage.transform.localEulerAngles = Vector3.forward * (180);
            }
            else if (tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Cheek)
            {
                this.targetToolImage.transform.localEulerAngles = Vector3.forward * (90);
            }
            else
            {
        		this.targetToolImage.transform.localEulerAngles = Vector3.zero;
            }
            this.transform.localPosition = hideTargetPos;
		}
		
		private void InitPaintTexture()
        {		
    		TallenorAssetData assetData = tallenorAssetData;
    		
    		// Both variables point to the same data, so this check never ends the method early.
    		if(assetData.targetAssetId != tallenorAssetData.targetAssetId)
    		{
				return;
    		}
    		
    		// An asset with no material holder dispatches no setup, so the kits keep their
    		// previous texture.
    		if(assetData.AssetsHolder.materialHolderList == null || assetData.AssetsHolder.materialHolderList.Count < 1)
    		{
				return;
    		}
    		
            Material targetTargetMat = Resources.Load(assetData.AssetsHolder.materialHolderList[0].materialPath, typeof(Material)) as Material;
            Debug.LogWarning(assetData.AssetsHolder.materialHolderList[0].materialPath);
            // A material without a main texture also skips the setup dispatch.
            if(targetTargetMat.mainTexture == null)
            {
                    return;
            }
            
            targetTexture = (Texture2D)targetTargetMat.mainTexture;
            
			// The makeup controller receives the category and texture through this signal.
			makeupSetupSignal.Dispatch(tallenorAssetData.targetCategoryType, targetTexture);
        }
		
		private void InitPaintData()
		{
			InitPaintTexture();
		}
        
        public void OnPointerDown(PointerEventData eventData)
        {
            // Tells listeners a touch has started; OnPointerUp and OnEndDrag send false.
            gameData.isTouched.Dispatch(true);

			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);


            // The character leaves idle while the tool is held, and OnPointerUp turns idle back
            // on.
            MC.SetBool("ToIdle",false);

            selfImage.enabled = false;

            parentTrans.gameObject.SetActive(true);
            // The tool is moved under the drag parent for as long as the press lasts;
            // recordParentTrans brings it back.
            this.transform.SetParent(parentTrans);
            // Turning off raycast blocking lets pointer raycasts pass through the dragged tool to
            // whatever is beneath it.
            this.GetComponent<CanvasGroup>().blocksRaycasts = false;
            
             // The held rotation must be set before the offset below is applied, because
             // TransformPoint uses the tool's current rotation.
             if (tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipgloss)  
            {
                this.transform.localEulerAngles = Vector3.forward * (145);
            }else
            {
            	this.transform.localEulerAngles = Vector3.forward * (305);
            }
  

            this.transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
            // Shifts the tool from the pointer by the category offset in the tool's own rotated
            // and scaled space. For eyeshadow that is 80 local units along its left.
            this.transform.position = this.transform.TransformPoint(curToolPosOffSet);

            dressController.mCharacterController.MakeCharacterFaceToCamera(null, null);
			capsuleCollider.enabled = false;

            // Arms the one-time gesture and tooltip setup for the first drag frame of this press.
            OneGesture = true;

		}

        public void OnPointerUp(PointerEventData eventData)
        {
            gameData.isTouched.Dispatch(false);
            MC.SetBool("ToIdle", true);
            // Puts the tool back the way it rested before the press: button hidden, own image
            // shown, original parent, raycast blocking and character collider on.
            this.transform.FindChild("ImageButton").gameObject.SetActive(false);
            selfImage.enabled = true;
            parentTrans.gameObject.SetActive(false);
            this.transform.SetParent(recordParentTrans);
            this.GetComponent<CanvasGroup>().blocksRaycasts = true;
			capsuleCollider.enabled = true;
            // Returns to the show position and resting rotation, the same ones Init sets: +90 for
            // lipgloss, -90 otherwise.
            this.transform.localPosition = showTargetPos;
            if(tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Lipgloss)  
            {
                this.transform.localEulerAngles = Vector3.forward * (90);
            }
            else
            {
        		this.transform.localEulerAngles = Vector3.forward * (-90);
            }

            // Removes a gesture hint that is still there because the drag never hit the face.
            if (go != null)
            {
                Destroy(go);
            }
			showToolTipSignal.Dispatch(AssetCategoryType.None, false);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            gameData.isTouched.Dispatch(true);


            // Marks the tip as no longer showing and records this category once in the list of
            // tipped categories; a duplicate is not added.
            gameData.isTipShow = false;
            if(!gameData.listTipCategoryDatas.Contains(tallenorAssetData.targetCategoryType))
            {
                gameData.listTipCategoryDatas.Add(tallenorAssetData.targetCategoryType);
            }

			// Eye categories get no Default animation request here; they play a blink in OnDrag
			// instead.
			if(tallenorAssetData.targetCategoryType != AssetCategoryType.Makeup_EyeShadow && 
				tallenorAssetData.targetCategoryType != AssetCategoryType.Makeup_Eyeline &&
				tallenorAssetData.targetCategoryType != AssetCategoryType.Makeup_Eyelash)
			{
            	requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, (int)GameRequestedAnimsMapping.Map.Default);
			}

            paintWorked = false;

            // The gesture hint starts from this position. The event system calls OnBeginDrag
            // before the first OnDrag, so it is always set before createGesture reads it.
            startPos = this.transform.position;

            playAni = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            
            this.transform.FindChild("ImageButton").gameObject.SetActive(true);

            // On the first drag frame of a press, the current item id is stored and the gesture
            // hint and tooltip are shown.
            if (OneGesture)
            {
                gameData.curItemId = tallenorAssetData.targetAssetId;
                createGesture();
                OnUICategoryItemsCreateEvent();
                OneGesture = false;
            }
            



            // Follows the pointer using the same offset method as OnPointerDown, with the rotation
            // set there.
            this.transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
            this.transform.position = this.transform.TransformPoint(curToolPosOffSet);

            // Converts the category's tip point on the tool to world space, then to a screen
            // position that the ray is cast from.
            Vector3 worldRayWorldPos = uiCamera.WorldToScreenPoint(this.transform.TransformPoint(curToolRayPos));

			// With no step data on any kit, the tool still follows the pointer but nothing is
			// painted.
			if(makeupController.mCurrMakeupStepData == null && 
                    makeupController.mCurrEyeShadowMakeupStepData == null &&
                    makeupController.mCurrEyeLashMakeupStepData == null &&
                    makeupController.mCurrPaintingMakeupStepData == null)
            {
                    return;
            }
            if(playAni)
            {
                if(tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_EyeShadow || 
                                tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyeline ||
                                tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyelash)
                {
                        // Eye categories restart the blink animation from its first frame, once
                        // per drag.
                        MC.Play("face_blink", 0, 0f);
                        playAni = false;
                }
            }
            // Eyeline and eyeshadow share the eyeshadow kit and target mesh. The ray is tested
            // only against that mesh's collider, so other colliders in the scene cannot block it.
            if (tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyeline ||
				tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_EyeShadow)
            {	
                Ray ray = Camera.main.ScreenPointToRay(worldRayWorldPos);
                MeshCollider collider = makeupController.MakeupEyeShadowTarget.GetComponent<MeshCollider>();
                RaycastHit hitInfo;
                if (collider.Raycast(ray, out hitInfo, Mathf.Infinity))
                {
                    // The hit's texture coordinate is painted. The first hit also removes the
                    // gesture hint and tooltip and marks the drag as having painted.
                    makeupController.mMakeupEyeShadowKit.Paint(hitInfo.textureCoord);
                    if (go != null)
                    {
                        Destroy(go);
                    }
					showToolTipSignal.Dispatch(AssetCategoryType.None, false);
                    paintWorked = true;
					PlayEffectAudio();
                }
                else
                {
                    // On a frame where the ray misses the mesh, PaintEnd is called on the kit.
                    makeupController.mMakeupEyeShadowKit.PaintEnd();
                }
            }
            else if (tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyelash)
            {
                Ray ray = Camera.main.ScreenPointToRay(worldRayWorldPos);
                MeshCollider collider = makeupController.MakeupEyeLashTarget.GetComponent<MeshCollider>();
                RaycastHit hitInfo;
                if (collider.Raycast(ray, out hitInfo, Mathf.Infinity))
                {
                    makeupController.mMakeupEyeLashKit.Paint(hitInfo.textureCoord);
                    if (go != null)
                    {
                        Destroy(go);
                    }
                    showToolTipSignal.Dispatch(AssetCategoryType.None, false);
                    paintWorked = true;
                    PlayEffectAudio();
                }
                else
                {
                    makeupController.mMakeupEyeLashKit.PaintEnd();
                }
            }
            else if (tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Painting)
            {
                Ray ray = Camera.main.ScreenPointToRay(worldRayWorldPos);
                MeshCollider collider = makeupController.MakeupPaintingTarget.GetComponent<MeshCollider>();
                RaycastHit hitInfo;
                if (collider.Raycast(ray, out hitInfo, Mathf.Infinity))
                {
                    makeupController.mMakeupPaintingKit.Paint(hitInfo.textureCoord);
                    if (go != null)
                    {
                        Destroy(go);
                    }
                    showToolTipSignal.Dispatch(AssetCategoryType.None, false);
                    paintWorked = true;
                    PlayEffectAudio();
                }
                else
                {
                    makeupController.mMakeupPaintingKit.PaintEnd();
                }
            }
            else
            {

                Ray ray = Camera.main.ScreenPointToRay(worldRayWorldPos);
                MeshCollider collider = makeupController.MakeupTargetTrans.GetComponent<MeshCollider>();
                RaycastHit hitInfo;
                if (collider.Raycast(ray, out hitInfo, Mathf.Infinity))
                {
                    makeupController.mMakeupKit.Paint(hitInfo.textureCoord);
                    if (go != null)
                    {
                        Destroy(go);
                    }
                    showToolTipSignal.Dispatch(AssetCategoryType.None, false);
                    paintWorked = true;
                    PlayEffectAudio();
                }
                else
                {
                    makeupController.mMakeupKit.PaintEnd();
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            gameData.isTouched.Dispatch(false);
            // The stroke is closed on the same kit the drag painted with before any reward is
            // handled.
            EndStroke();
            if (tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_Eyeline ||
				tallenorAssetData.targetCategoryType == AssetCategoryType.Makeup_EyeShadow)
			{
            	// Eyeline and eyeshadow end with a Happy animation request; every other category
            	// gets Idle.
            	requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, (int)GameRequestedAnimsMapping.Map.Happy);
            }
            else
            {
				requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, (int)GameRequestedAnimsMapping.Map.Idle);
            }

            if(paintWorked)
            {
                // Achievements are updated on every drag that painted, even for an asset that was
                // already rewarded.
                mainController.SetMakeupAchievements(tallenorAssetData.targetAssetId);
                

                // changedDress keeps stars to one grant per asset id.
                if (!dressController.changedDress.Contains(tallenorAssetData.targetAssetId))
                {
                    int generateStarValue = 0;
                    if (tallenorAssetData.lockDefault)
                    {
                        // Scene count 1, 2 and 3 map to indexes 0 to 2, and any other count,
                        // including 0, uses index 3. For lockDefault assets each of these gives
                        // 35.
                        switch (gameRecord.makeupSceneTimes)
                        {
                            case 1:
                                generateStarValue = RVstarVale[0];
                                break;
                            case 2:
                                generateStarValue = RVstarVale[1];
                                break;
                            case 3:
                                generateStarValue = RVstarVale[2];
                                break;
                            default:
                                generateStarValue = RVstarVale[3];
                                break;
                        }
                        mGenerateStarSingal.Dispatch(3, generateStarValue);
                    }
                    else
                    {
                        // For other assets, a count of 1 gives 35 and every other count gives 25.
                        switch (gameRecord.makeupSceneTimes)
                        {
                            case 1:
                                generateStarValue = starVale[0];
                                break;
                            case 2:
                                generateStarValue = starVale[1];
                                break;
                            case 3:
                                generateStarValue = starVale[2];
                                break;
                            default:
                                generateStarValue = starVale[3];
                                break;
                        }
                        mGenerateStarSingal.Dispatch(3, generateStarValue);
                    }
                    dressController.changedDress.Add(tallenorAssetData.targetAssetId);

                }

                // Signals that this category was used with this asset, on every drag that painted.
                categoryOverSignal.Dispatch(tallenorAssetData.targetCategoryType, tallenorAssetData.targetAssetId);


                
                
                // Holds at most one entry per category. If the category is already present, its
                // entry is moved to the end with the new asset id. For example, categories
                // [EyeShadow, Lipstick] with names [a, b] become [Lipstick, EyeShadow] and [b, c]
                // after painting eyeshadow asset c.
                if (gameData.MakeupToolsRecordList.Contains(tallenorAssetData.targetCategoryType))
                {
                    int repeatIndex = gameData.MakeupToolsRecordList.IndexOf(tallenorAssetData.targetCategoryType);
                    gameData.MakeupToolsRecordList.Remove(tallenorAssetData.targetCategoryType);
                    // Removes the name at the index the category had before its removal, so the
                    // two lists stay aligned.
                    gameData.MakeupToolsRecordNameList.RemoveAt(repeatIndex);

                }

                gameData.MakeupToolsRecordNameList.Add(tallenorAssetData.targetAssetId);
                gameData.MakeupToolsRecordList.Add(tallenorAssetData.targetCategoryType);
            }
        }


        //处理手势的创建
        private void createGesture()
        {
			// A fresh hint is made for each press; OnPointerUp or the first paint hit destroys it.
			GameObject source = Resources.Load("Makeup/Gesture", typeof(GameObject)) as GameObject;
			go = (GameObject)Instantiate(source);

            // The hint is parented under the scene object named "gesture" and starts at the tool's
            // drag-start position.
            go.transform.SetParent(GameObject.Find("gesture").transform);
            go.transform.position = startPos;
            go.transform.localScale = Vector3.one * 0.8f;
            getEndPos();
            // The end position has to be computed first, because it is passed to showGesture.
            go.GetComponent<GameMakeupGesture>().showGesture(endPos);
        }


        private void OnUICategoryItemsCreateEvent()
        {
            // The listed makeup categories show their tooltip, mark the tip as showing and request
            // the cute makeup idle animation; any other category hides the tooltip.
            switch (tallenorAssetData.targetCategoryType)
            {
                case AssetCategoryType.Makeup_Eyelash:
                case AssetCategoryType.Makeup_Eyeline:
                case AssetCategoryType.Makeup_EyeShadow:
                case AssetCategoryType.Makeup_Lipstick:
                case AssetCategoryType.Makeup_Lipgloss:
                case AssetCategoryType.Makeup_Cheek:
                case AssetCategoryType.Makeup_Painting:
                    showToolTipSignal.Dispatch(tallenorAssetData.targetCategoryType, true);
                    gameData.isTipShow = true;

                    if (dressController.mCharacterController != null)
                    {
                        requestAnimSignal.Dispatch(dressController.mCharacterController.selfCharacterName, (int)GameRequestedAnimsMapping.Map.IdleCuteMakeup);
                    }
                    break;

                default:
                    showToolTipSignal.Dispatch(tallenorAssetData.targetCategoryType, false);
                    gameData.isTipShow = false;
                    break;
            }
        }


        //根据不同类型，获取动画终点的位置
        private void getEndPos()
        {
            // A category not listed here leaves endPos at its previous value.
            switch(tallenorAssetData.targetCategoryType)
            {
                case AssetCategoryType.Makeup_Eyelash:
                case AssetCategoryType.Makeup_Eyeline:
                case AssetCategoryType.Makeup_EyeShadow:
                    endPos = pos1.position;
                    break;
                case AssetCategoryType.Makeup_Lipstick:
                case AssetCategoryType.Makeup_Lipgloss:
                    endPos = pos2.position;
                    break;
                case AssetCategoryType.Makeup_Cheek:
                case AssetCategoryType.Makeup_Painting:
                    endPos = pos3.position;
                    // This painting asset id points the hint at pos4 instead of pos3.
                    if(tallenorAssetData.targetAssetId == "painting_001_1")
                    {
                        endPos = pos4.position;
                    }
                    break;
            }
        }
		
		
		/// <summary>
		/// Returns the pointer offset per category in the tool's local space. Unlisted categories
		/// get zero, so the tool sits right on the pointer.
		/// </summary>
		private Vector3 GetItemsDragOffSet(AssetCategoryType pTargetType)
        {
                Vector3 targetPos = Vector3.zero;
                switch(pTargetType)
                {
                        case AssetCategoryType.Makeup_EyeShadow:
                                targetPos = Vector3.left * 80;
                                break;
                        case AssetCategoryType.Makeup_Lipstick:
                                targetPos = Vector3.left * 80;
                                break;
                        case AssetCategoryType.Makeup_Lipgloss:
                                targetPos = Vector3.right * 80;
                                break;
                        case AssetCategoryType.Makeup_Eyeline:
                                targetPos = Vector3.left * 100;
                                break;
                        case AssetCategoryType.Makeup_Eyelash:
                                targetPos = Vector3.left * 100;
                                break;
                        case AssetCategoryType.Makeup_Cheek:
                                targetPos = Vector3.left * 70;
                                break;
                        case AssetCategoryType.Makeup_Painting:
                                targetPos = Vector3.left * 70;
                                break;
                }
                
                return targetPos;
        }
		
		/// <summary>
		/// Returns the ray origin on the tool. It matches the drag offset for every category except
		/// eyelash, which casts from 80 units while being held 100 units away.
		/// </summary>
		private Vector3 GetItemsRayPos(AssetCategoryType pTargetType)
        {
                 Vector3 targetPos = Vector3.zero;
                switch(pTargetType)
                {
                        case AssetCategoryType.Makeup_EyeShadow:
                                targetPos = Vector3.left * 80;
                                break;
                        case AssetCategoryType.Makeup_Lipstick:
                                targetPos = Vector3.left * 80;
                                break;
                        case AssetCategoryType.Makeup_Lipgloss:
                                targetPos = Vector3.right * 80;
                                break;
                        case AssetCategoryType.Makeup_Eyelash:
                                targetPos = Vector3.left * 80;
                                break;
                        case AssetCategoryType.Makeup_Eyeline:
                                targetPos = Vector3.left * 100;
                                break;
                        case AssetCategoryType.Makeup_Cheek:
                                targetPos = Vector3.left * 70;
                                break;
                        case AssetCategoryType.Makeup_Painting:
                                targetPos = Vector3.left * 70;
                                break;
                }
                
                return targetPos;
        }
		
		/// <summary>
		/// Its real work is setting hideTargetPos and showTargetPos for the category; unlisted
		/// categories keep the previous values.
		/// </summary>
		private Vector3 SetItemToolAnimPos(AssetCategoryType pTargetType)
        {
                Vector3 targetPos = Vector3.zero;
                switch(pTargetType)
                {
                        case AssetCategoryType.Makeup_EyeShadow:
                                hideTargetPos = new Vector3(200, 100, 0);
                                showTargetPos = new Vector3(0, 0, 0);
                                break;
                        case AssetCategoryType.Makeup_Eyelash:
			                    hideTargetPos = new Vector3(200, 130,0);
			                    showTargetPos = new Vector3(0, 0, 0);
                                break;
                        case AssetCategoryType.Makeup_Lipstick:
                                hideTargetPos = new Vector3(200, 120, 0);
                                showTargetPos = new Vector3(0, 0, 0);
                                break;
                        case AssetCategoryType.Makeup_Lipgloss:
                                hideTargetPos = new Vector3(200, 130, 0);
                                showTargetPos = new Vector3(0, 0, 0);
                                break;
                        case AssetCategoryType.Makeup_Eyeline:
				                hideTargetPos = new Vector3(200, 130, 0);
			                    showTargetPos = new Vector3(0, 0, 0);
                                break;
                        case AssetCategoryType.Makeup_Cheek:
                                hideTargetPos = new Vector3(200, 100, 0);
                                showTargetPos = new Vector3(0, 0, 0);
                                break;
                        case AssetCategoryType.Makeup_Painting:
                                hideTargetPos = new Vector3(200, 100, 0);
                                showTargetPos = new Vector3(0, 0, 0);
                                break;
                }
                
                
                return targetPos;
        }
		
		private void PlayEffectAudio()
		{
			// No sound plays when the Music layer is muted.
			if(audioSource == null || soundManager.IsLayerMuted(SoundLayer.Music))
			{
				return;
			}
			
			// While the clip is still playing, later paint frames leave it alone, so a drag plays
			// it through instead of restarting it every frame.
			if(audioSource.isPlaying)
			{
				return;
			}
            
            audioSource.Play();
		}
		
		/// <summary>
		/// Ends the stroke on the kit chosen the same way as in OnDrag, skipping any kit that does
		/// not exist.
		/// </summary>
		private void EndStroke()
		{
			AssetCategoryType type = tallenorAssetData.targetCategoryType;
			if(type == AssetCategoryType.Makeup_Eyeline || type == AssetCategoryType.Makeup_EyeShadow)
			{
				if(makeupController.mMakeupEyeShadowKit != null) makeupController.mMakeupEyeShadowKit.PaintEnd();
			}
			else if(type == AssetCategoryType.Makeup_Eyelash)
			{
				if(makeupController.mMakeupEyeLashKit != null) makeupController.mMakeupEyeLashKit.PaintEnd();
			}
			else if(type == AssetCategoryType.Makeup_Painting)
			{
				if(makeupController.mMakeupPaintingKit != null) makeupController.mMakeupPaintingKit.PaintEnd();
			}
			else if(makeupController.mMakeupKit != null)
			{
				makeupController.mMakeupKit.PaintEnd();
			}
		}
		
		/// <summary>
		/// Stops the effect clip when an audio source exists.
		/// </summary>
		private void StopEffectAudio()
		{
			if(audioSource == null)
			{
				return;
			}
            
            audioSource.Stop();
		}
    }
	
	/// <summary>
	/// Carries the chosen asset's data to Init.
	/// </summary>
	public class InitMakeupDragToolViewSignal : strange.extensions.signal.impl.Signal<TallenorAssetData>
	{}
	
	/// <summary>
	/// Has no payload; dispatching it runs HideDragTool.
	/// </summary>
	public class HideMakeupDragToolViewSignal : strange.extensions.signal.impl.Signal
	{}
} 
