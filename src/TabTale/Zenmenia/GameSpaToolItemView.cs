using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A spa tool on the plate (the nozzle is GameSpaNozzleItemView): it shows when its treatment's
    /// category is chosen and follows the finger that drags it (MoveModelByPosSignal). The
    /// cleanser and the mask go on where the tool passes over the face, on the spa's kit that the
    /// nozzle rinses, each pass taking the nearest point still to cover (gameData.listSpaPaintPos).
    /// Any other tool does its treatment when it is let go over the face: the pimple tools take the
    /// pimples off as the setup put them on, the others clean their layer off the face
    /// (SpaCleanMainPaintSignal), and the treatment is done (SpaCategoryOverSignal) and the next
    /// category is chosen.
    /// </summary>
    public class GameSpaToolItemView : GameView
    {
        private const float ApplyBrushSize = 150f;
        private const float PimpleBrushSize = 32f;
        // A pass takes a point within 0.09 of the face's texture coordinates, as the nozzle does.
        private const float OverPosSqrDistance = 0.0081f;

        public AssetCategoryType targetCategoryType;
        public Vector3 showPos;
        /// <summary>How far in front of the camera the dragged tool is held.</summary>
        public float offSet = 0.011f;

        private Vector3 hidePos = new Vector3(10f, 10f, 10f);
        private Camera mainCamera;
        private bool mInUse;
        private bool mOverFace;

        [Inject]
        public MoveModelByPosSignal moveModelSignal { get; set; }
        [Inject]
        public ShowOrHideSpaPlateSignal showOrHidePlateSignal { get; set; }
        [Inject]
        public GameMakeupController makeupController { get; set; }
        [Inject]
        public GamePlayerDressController dressController { get; set; }
        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public SpaCleanMainPaintSignal cleanMainPaintSignal { get; set; }
        [Inject]
        public SpaCategoryOverSignal spaCategoryOverSignal { get; set; }
        [Inject]
        public UICategoryButtonSelectByNameSignal buttonSelectByNameSignal { get; set; }

        private bool IsApplying
        {
            get { return targetCategoryType == AssetCategoryType.Spa_Cleanser || targetCategoryType == AssetCategoryType.Spa_Mask; }
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            transform.localPosition = hidePos;
            GetComponent<Collider>().enabled = false;
            mainCamera = Camera.main;
            showOrHidePlateSignal.AddListener(ShowOrHidePlateEvent);
            moveModelSignal.AddListener(MovePosEvent);
        }

        protected override void OnUnRegister()
        {
            showOrHidePlateSignal.RemoveListener(ShowOrHidePlateEvent);
            moveModelSignal.RemoveListener(MovePosEvent);
            gameData.spaDropItemInUse = false;
            base.OnUnRegister();
        }

        private void ShowOrHidePlateEvent(bool pShow, AssetCategoryType pCategoryType)
        {
            bool needShow = pShow && pCategoryType == targetCategoryType;
            GetComponent<Collider>().enabled = needShow;
            LeanTween.moveLocal(gameObject, needShow ? showPos : hidePos, 0.2f);
        }

        /// <summary>A negative z marks the release.</summary>
        private void MovePosEvent(GameObject pObj, Vector3 pScreenPos)
        {
            if (pObj != gameObject || makeupController.SpaTargetTrans == null)
            {
                return;
            }
            if (pScreenPos.z < 0f)
            {
                Release();
                return;
            }
            if (!mInUse)
            {
                mInUse = true;
                gameData.spaDropItemInUse = true;
                dressController.mCurCharacterController.MakeCharacterFaceToCamera();
                if (IsApplying)
                {
                    InitApplyData();
                }
            }

            RaycastHit hit;
            MeshCollider mc = makeupController.SpaTargetTrans.GetComponent<MeshCollider>();
            mOverFace = mc.Raycast(mainCamera.ScreenPointToRay(pScreenPos), out hit, 5f);
            if (IsApplying)
            {
                if (mOverFace)
                {
                    makeupController.mSpaKit.Paint(hit.textureCoord);
                    TakeOverPos(hit.textureCoord);
                }
                else
                {
                    makeupController.mSpaKit.PaintEnd();
                }
            }
            pScreenPos.z = offSet;
            transform.position = mainCamera.ScreenToWorldPoint(pScreenPos);
        }

        private void Release()
        {
            bool pOverFace = mOverFace;
            mInUse = false;
            mOverFace = false;
            gameData.spaDropItemInUse = false;
            transform.localPosition = showPos;
            if (IsApplying)
            {
                makeupController.mSpaKit.PaintEnd();
                return;
            }
            if (!pOverFace)
            {
                return;
            }
            switch (targetCategoryType)
            {
                case AssetCategoryType.Spa_Pimple:
                    ErasePimples(MakeupStepType.PimpleSwab, 101, "Spa/pimple_002");
                    break;
                case AssetCategoryType.Spa_PimpleSwab:
                    ErasePimples(MakeupStepType.LipGloss, 1, "Spa/pimple_001");
                    break;
                case AssetCategoryType.Spa_Hair:
                    break;
                default:
                    cleanMainPaintSignal.Dispatch(targetCategoryType, true);
                    break;
            }
            spaCategoryOverSignal.Dispatch(targetCategoryType, targetCategoryType.ToString());
            buttonSelectByNameSignal.Dispatch(gameData.GetNextSpaCategoryName(targetCategoryType));
        }

        /// <summary>The cleanser goes on layer 7 and the mask on layer 3 of the spa's kit, with the
        /// steps and textures that the setup and the nozzle use for them.</summary>
        private void InitApplyData()
        {
            TallenorMakeupPaintKit pKit = makeupController.mSpaKit;
            Texture2D pTexture;
            pKit.IsEraseMode = false;
            if (targetCategoryType == AssetCategoryType.Spa_Cleanser)
            {
                pKit.CurrentStepType = MakeupStepType.FacePainting;
                pKit.SetCurrentCanvasLayer(7);
                pTexture = Resources.Load("Spa/cleanser_002", typeof(Texture)) as Texture2D;
            }
            else
            {
                pKit.CurrentStepType = MakeupStepType.EyeShadow;
                pKit.SetCurrentCanvasLayer(3);
                pTexture = Resources.Load("Spa/mask_004", typeof(Texture)) as Texture2D;
            }
            pKit.CurrentBrush = new TallenorMakeupBrush(Resources.Load("brush/brush", typeof(Texture)) as Texture2D);
            pKit.CurrentBrush.Size = ApplyBrushSize;
            pKit.CurrentPaintMask = new TallenorMakeupMask(pTexture);
            pKit.CurrentPattern = new TallenorMakeupPattern(pTexture, TallenorMakeupPattern.FillMode.CanvasArea);
        }

        private void TakeOverPos(Vector2 pTargetPos)
        {
            for (int i = 0; i < gameData.listSpaPaintPos.Count; i++)
            {
                if (Vector2.SqrMagnitude(gameData.listSpaPaintPos[i] - pTargetPos) < OverPosSqrDistance)
                {
                    gameData.listSpaPaintPos.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>Erases, on the main kit's layer, a stamp of the pimple at each pimple's place.</summary>
        private void ErasePimples(MakeupStepType pStepType, int pLayer, string pTextureName)
        {
            TallenorMakeupPaintKit pKit = makeupController.mMainMakeupKit;
            Texture2D pTexture = Resources.Load(pTextureName, typeof(Texture)) as Texture2D;
            pKit.IsEraseMode = true;
            pKit.CurrentStepType = pStepType;
            pKit.SetCurrentCanvasLayer(pLayer);
            pKit.CurrentBrush = new TallenorMakeupBrush(pTexture);
            pKit.CurrentPaintMask = new TallenorMakeupMask(pTexture);
            pKit.CurrentPattern = new TallenorMakeupPattern(pTexture, TallenorMakeupPattern.FillMode.BrushArea);
            pKit.CurrentBrush.Size = PimpleBrushSize;
            foreach (Vector2 pPos in gameData.mRandPimplePos)
            {
                pKit.Paint(pPos);
                pKit.PaintEnd();
            }
        }
    }
}
