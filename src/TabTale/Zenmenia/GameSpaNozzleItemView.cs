/*
 * Drives a spa nozzle dragged over the character's face, spraying water and erasing on the spa
 * makeup kit at raycast texture coordinates. MoveModelByPosSignal moves it. The first move of a
 * drag starts particles, sound and an animation and sets up erase mode; later moves raycast an
 * offset screen point onto the face mesh; a move with negative z ends the drag.
 * ShowOrHidePlateSignal shows it only for the cleanser and mask categories and resets six target
 * points in gameData. A water material appended to the face renderer fades in as hits land.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameSpaNozzleItemView : GameView
    {
        private Camera mainCamera;

        public ParticleSystem waterParticle;
        private AssetCategoryType curCategoryType ;

        public Transform rayPos;
        public Vector3 shootPos ;
        /// <summary>
        /// showPos is where the nozzle rests while its category is active or after a drag ends.
        /// hidePos parks it on registration and for other categories.
        /// </summary>
        private Vector3 showPos = new Vector3(0.111f, 0.994f, -0.1141f);
        private Vector3 hidePos = new Vector3(10f, 10f, 10f);

        public Texture2D brushMask ;
        public Texture2D eraseMask ;

        public Texture2D cleanserEraseCanvasMask;
        public Texture2D maskEraseCanvasMask;

        private Material paintWaterMat;
        private Material waterMat;

        /// <summary>
        /// Depth passed to ScreenToWorldPoint when placing the nozzle under the pointer.
        /// </summary>
        public float offSet = 0.011f;
        /// <summary>
        /// Last screen point that was painted. Moves of less than two pixels from it are skipped.
        /// </summary>
        private Vector3 lastPoint = Vector3.zero;
        /// <summary>
        /// Set once all nozzle points were hit for the current category. It gates the category-over
        /// signal and ProcessCategoryOver.
        /// </summary>
        private bool isCategoryFinished;
        /// <summary>
        /// Ensures the water material is appended to the face renderer only once per view.
        /// </summary>
        private bool initWaterMat = false;

        private float durationTime = 0f;

        [Inject]
        public MoveModelByPosSignal moveModelSignal{ get; set; }
        [Inject]
        public ShowOrHideSpaPlateSignal showOrHidePlateSignal{ get; set; }
        [Inject]
        public GameMakeupController makeupController{ get; set; }
        [Inject]
        public GamePlayerDressController dressController{ get; set; }
        [Inject]
        public RequestPlayAnimSignal requestAnimSignal{ get; set; }
        [Inject]
        public SpaNozzleStatusSignal nozzelStatusSignal{get; set;}
        [Inject]
        public GameData gameData{ get; set; }
        [Inject]
        public UICategoryButtonSelectByNameSignal buttonSelectByNameSignal{ get; set; }
        [Inject]
        public SpaCategoryOverSignal spaCategoryOverSignal{get;set;}
        [Inject]
        public SpaCleanMainPaintSignal cleanMainPaintSignal{get; set;}
        [Inject]
        public SoundManager soundManager{get;set;}

        void Update()
        {
            // Visual aid that draws the current spray ray in green for 0.2 seconds each frame.
            Debug.DrawRay(shootPos , Camera.main.ScreenPointToRay(shootPos).direction, Color.green, 0.2f);
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            transform.localPosition = hidePos;
            showOrHidePlateSignal.AddListener(ShowOrHidePlateEvent);
            moveModelSignal.AddListener(MovePosEvent);
            mainCamera = Camera.main;
            // Falls back to the first child particle system. Particles stay stopped until a drag
            // starts.
            if (waterParticle == null) {
                waterParticle = GetComponentInChildren<ParticleSystem>();
            }
            waterParticle.playOnAwake = false;
            waterParticle.Stop();

            // Does nothing if the face target is not set yet; the first drag calls it again.
            InitPaintData ();
        }

        protected override void OnUnRegister(){
            moveModelSignal.RemoveListener(MovePosEvent);
            showOrHidePlateSignal.RemoveListener(ShowOrHidePlateEvent);
            // Resets the shared spa kit and clears its assets, so leaving the screen discards the
            // painting.
            CleanPaintData ();
            brushMask = null;
            eraseMask = null;
            cleanserEraseCanvasMask = null;
            maskEraseCanvasMask = null;
            paintWaterMat = null;
            waterMat = null;
            base.OnUnRegister();
        }

        private void InitPaintData(){
            if(makeupController.SpaTargetTrans == null){
                return ;
            }
            if (initWaterMat) {
                return ;
            }
            initWaterMat = true;
            string path = "";
            if (gameData.curRole == GameCharacterTypes.Bella) {
                path = "Spa/spa_water_002";
            } else {
                path = "Spa/spa_water_001";
            }
            // Bella uses the 002 water material and other roles use 001. A copy is made so alpha
            // changes do not alter the loaded asset.
            paintWaterMat = Resources.Load(path, typeof(Material)) as Material;
            waterMat = GameObject.Instantiate(paintWaterMat) as Material ;
            Material[] oldMaterials = makeupController.SpaTargetTrans.GetComponent<Renderer>().materials;
            // Appends the copy as an extra material slot after the face's existing materials.
            // Example: three materials become four, with water last.
            Material[] newMats = new Material[oldMaterials.Length + 1];
            for (int i = 0; i < oldMaterials.Length; i++) {
                newMats [i] = oldMaterials [i];
            }
            newMats [oldMaterials.Length] = waterMat;
            makeupController.SpaTargetTrans.GetComponent<Renderer>().materials = newMats;
            Color tempColor = waterMat.color;
            // Starts fully transparent; AddWaterColorAlpha fades it in.
            tempColor.a = 0f;
            waterMat.color = tempColor;
        }

        private void AddWaterColorAlpha(bool pAdd = true){
            if(waterMat == null){
                return ;
            }
            Color tempColor = waterMat.color;
            // Each painting hit adds half the frame time, about 0.0083 at 60 frames per second, so
            // roughly 120 hits reach full opacity. Passing false resets alpha to zero.
            tempColor.a += Time.deltaTime * 0.5f;
            tempColor.a = Mathf.Clamp(tempColor.a , 0f , 1f);
            if (!pAdd) {
                tempColor.a = 0f;
            }
            waterMat.color = tempColor;
        }

        private void InitEraseData()
        {
            makeupController.mSpaKit.IsEraseMode = true;
            // Cleanser erases on canvas layer 7 with the face painting step, and mask on layer 3
            // with the eye shadow step; each limits erasing with its own canvas texture. Other
            // categories keep the previous kit settings, but every call sets a new erase brush of
            // size 150.
            switch(curCategoryType){
            case AssetCategoryType.Spa_Cleanser:
                {
                    makeupController.mSpaKit.CurrentStepType = MakeupStepType.FacePainting;
                    makeupController.mSpaKit.SetCurrentCanvasLayer(7);
                    makeupController.mSpaKit.CurrentPaintMask  = new TallenorMakeupMask(cleanserEraseCanvasMask);
                    makeupController.mSpaKit.CurrentPattern    = new TallenorMakeupPattern(cleanserEraseCanvasMask, TallenorMakeupPattern.FillMode.CanvasArea);
                    break;
                }
            case AssetCategoryType.Spa_Mask:
                {
                    makeupController.mSpaKit.CurrentStepType = MakeupStepType.EyeShadow;
                    makeupController.mSpaKit.SetCurrentCanvasLayer(3);
                    makeupController.mSpaKit.CurrentPaintMask  = new TallenorMakeupMask(maskEraseCanvasMask);
                    makeupController.mSpaKit.CurrentPattern    = new TallenorMakeupPattern(maskEraseCanvasMask, TallenorMakeupPattern.FillMode.CanvasArea);
                    break;
                }
            }
            makeupController.mSpaKit.CurrentBrush      = new TallenorMakeupBrush(eraseMask);
            makeupController.mSpaKit.CurrentBrush.Size = 150f;
        }

        private void CleanPaintData(){
            makeupController.ResetSpa ();
            makeupController.ClearMakupDataAssets();
        }

        private void InitPaintOverPosData(){
            // Resets the completion flag and refills both target lists with the same six
            // texture-coordinate points on the face.
            isCategoryFinished = false;
            gameData.listSpaPaintPos = new List<Vector2 >();
            gameData.listSpaPaintPos.Add (new Vector2(0.4492f , 0.584f));
            gameData.listSpaPaintPos.Add (new Vector2(0.7402f , 0.584f));
            gameData.listSpaPaintPos.Add (new Vector2(0.5566f , 0.4375f));
            gameData.listSpaPaintPos.Add (new Vector2(0.3809f , 0.3047f));
            gameData.listSpaPaintPos.Add (new Vector2(0.7363f , 0.3145f));
            gameData.listSpaPaintPos.Add (new Vector2(0.5488f , 0.1836f));

            gameData.listSpaNozzlePos = new List<Vector2>();
            gameData.listSpaNozzlePos.Add (new Vector2(0.4492f , 0.584f));
            gameData.listSpaNozzlePos.Add (new Vector2(0.7402f , 0.584f));
            gameData.listSpaNozzlePos.Add (new Vector2(0.5566f , 0.4375f));
            gameData.listSpaNozzlePos.Add (new Vector2(0.3809f , 0.3047f));
            gameData.listSpaNozzlePos.Add (new Vector2(0.7363f , 0.3145f));
            gameData.listSpaNozzlePos.Add (new Vector2(0.5488f , 0.1836f));
        }

        private void MovePosEvent(GameObject pObj , Vector3 pScreenPos) {
            // The signal is shared by draggable models, so moves for other objects are ignored.
            if(pObj != gameObject){
                return ;
            }
            // Negative z marks the end of a drag. The nozzle returns to rest, spraying stops,
            // status false is sent, animation 6 is requested and a finished category is closed.
            if(pScreenPos.z < 0f){
                transform.localPosition = showPos;
                waterParticle.Stop();
                PlaySoundEffect (false);
                nozzelStatusSignal.Dispatch (false);
                requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, 6);

                ProcessCategoryOver();
                return ;
            }

            // The first move of a drag starts spraying and rebuilds the paint and erase setup.
            // lastPoint is cleared so the first point gets painted.
            if (!waterParticle.isPlaying) {
                dressController.mCurCharacterController.MakeCharacterFaceToCamera ();
				waterParticle.Play();
                PlaySoundEffect(true);
                nozzelStatusSignal.Dispatch(true);
                requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, 5);
                InitPaintData ();
                InitEraseData ();
                lastPoint = Vector3.zero;
            }

            // The spray lands 120 pixels left of and 50 pixels above the pointer. Example: pointer
            // (400, 300) paints at (280, 350).
            Vector3 tempPoint = pScreenPos + Vector3.up * 50f + Vector3.left * 120f;
            shootPos = tempPoint;
            ProcessMakeupUpdate (tempPoint);
            // The nozzle itself is placed under the pointer at depth offSet.
            pScreenPos.z = offSet;
            transform.position = mainCamera.ScreenToWorldPoint (pScreenPos);
        }

        private void ProcessMakeupUpdate(Vector3 pPropPoint)
        {
            if (durationTime > Time.time) {
                return ;
            }
            // A squared distance under 4 means the point moved less than 2 pixels.
            if (Vector3.SqrMagnitude (pPropPoint - lastPoint) < 4f) {
                return;
            }
            lastPoint = pPropPoint;
			Ray ray = Camera.main.ScreenPointToRay(pPropPoint);
            MeshCollider mc = makeupController.SpaTargetTrans.GetComponent<MeshCollider>();
			RaycastHit hit;

			// Only the face's MeshCollider is tested, up to 5 units away. A miss ends the current
			// stroke.
			if (mc.Raycast (ray, out hit, 5f)) {
                makeupController.mSpaKit.Paint(hit.textureCoord);
                AddWaterColorAlpha();
                CheckHitOverPos (hit.textureCoord);
			}
            else
            {
                makeupController.mSpaKit.PaintEnd();
            }
        }

        private void CheckHitOverPos(Vector2 pTargetPos){
            // While listSpaPaintPos has entries, each hit refills both lists and resets
            // isCategoryFinished instead of checking points.
            if (gameData.listSpaPaintPos.Count > 0) {
                InitPaintOverPosData ();
                return;
            }
            // Once every nozzle point is removed, the category-over signal fires once and the kit
            // is set up for erasing again with its step type reset.
            if (gameData.listSpaNozzlePos.Count == 0) {
                if (!isCategoryFinished) {
                    isCategoryFinished = true;
                     spaCategoryOverSignal.Dispatch (curCategoryType , curCategoryType.ToString());
                    InitEraseData();
                    makeupController.ResetCurrentStepType();
                }
                return;
            }
            for (int i = 0; i < gameData.listSpaNozzlePos.Count; i++) {
                // A hit within 0.09 texture units of a point removes that point, since 0.09
                // squared is 0.0081. At most one point is removed per hit.
                if (Vector2.SqrMagnitude (gameData.listSpaNozzlePos [i] - pTargetPos) < 0.0081f) {
                    gameData.listSpaNozzlePos.RemoveAt (i);
                    Debug.LogWarning("nozz num " + gameData.listSpaNozzlePos.Count);
                    break;
                }
            }
        }

        private void ProcessCategoryOver(){
            // Runs only when gameData lists the category as over and all points were hit. It then
            // clears the water, requests animation 2 and selects the next category's button.
            if (!gameData.listSpaOverCategory.Contains (curCategoryType) || !isCategoryFinished) {
                return;
            }
            AddWaterColorAlpha(false);
            requestAnimSignal.Dispatch(dressController.mCurCharacterController.selfCharacterName, 2);
            buttonSelectByNameSignal.Dispatch (gameData.GetNextSpaCategoryName (curCategoryType));
        }

        private void PlaySoundEffect(bool pStart){
            // Skipped when the Music layer is muted or the particle object has no AudioSource.
            if (soundManager.IsLayerMuted(SoundLayer.Music)) {
                return;
            }
            if (waterParticle.GetComponent<AudioSource>() == null) {
                return;
            }
            if (pStart) {
                waterParticle.GetComponent<AudioSource>().Play();
            } else {
                waterParticle.GetComponent<AudioSource>().Stop();
            }

        }

        private void ShowOrHidePlateEvent(bool pShow , AssetCategoryType pCategoryType){
            bool needShow = (pCategoryType == AssetCategoryType.Spa_Cleanser || pCategoryType == AssetCategoryType.Spa_Mask);
            Vector3 tempMovePos = needShow ? showPos : hidePos ;
            GetComponent<Collider>().enabled = needShow;
            // Collider and position follow the new category, with the move tweened over 0.2
            // seconds.
            LeanTween.moveLocal(gameObject , tempMovePos , 0.2f);
            // curCategoryType still holds the previous category here. If that category is
            // unfinished, cleanMainPaintSignal is sent for it with false.
            if (!gameData.listSpaOverCategory.Contains (curCategoryType)) {
                cleanMainPaintSignal.Dispatch (curCategoryType ,false);
            }
            // For other categories the previous category stays current.
            if (!needShow) {
                return ;
            }
            curCategoryType = pCategoryType ;
            InitPaintOverPosData();
            AddWaterColorAlpha(false);
        }
    }

    /// <summary>
    /// Dispatched with true when spraying starts and false when a drag ends.
    /// </summary>
    public class SpaNozzleStatusSignal : Signal<bool>
    {
    }
}
