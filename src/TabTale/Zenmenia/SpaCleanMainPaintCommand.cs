/*
 * Repaints or erases one spa layer on the makeup controller's main kit, chosen by the dispatched
 * category and erase flag. Each category maps to the same step type, canvas layer and mask as in
 * GameSpaSetupCommand; for example, Spa_Mask maps to EyeShadow on layer 3 with Spa/mask_004. The
 * layer is then covered by one canvas-wide stroke.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.command.impl;
using TabTale;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class SpaCleanMainPaintCommand : Command
    {
        [Inject]
        public AssetCategoryType targetCategoryType { get; set; }

        [Inject]
        public GameMakeupController makeupController { get; set; }

        [Inject]
        public TallenorMakeupPaintKit makeupPaintKit { get; set; }

        [Inject]
        public bool isErase { get; set; }

        public override void Execute()
        {
            Retain();

            // The injected kit is replaced by the controller's main kit, so this command must run
            // after GameSpaSetupCommand has set mMainMakeupKit.
            makeupPaintKit = makeupController.mMainMakeupKit;

            InitMainPaintKitData();
        }

        private void InitMainPaintKitData()
        {
            Texture2D pUnuseMask = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
            Texture2D pMaskTexture = null;

            TallenorMakeupPattern.FillMode pMaskMode = TallenorMakeupPattern.FillMode.CanvasArea;

            // A category not listed here leaves the kit's previous step and layer in place and the
            // mask null.
            switch (targetCategoryType)
            {
                case AssetCategoryType.Spa_Cleanser:
                    makeupPaintKit.CurrentStepType = MakeupStepType.FacePainting;
                    makeupPaintKit.SetCurrentCanvasLayer(7);
                    pMaskTexture = Resources.Load("Spa/cleanser_002", typeof(Texture)) as Texture2D;
                    break;
                case AssetCategoryType.Spa_Mask:
                    makeupPaintKit.CurrentStepType = MakeupStepType.EyeShadow;
                    makeupPaintKit.SetCurrentCanvasLayer(3);
                    pMaskTexture = Resources.Load("Spa/mask_004", typeof(Texture)) as Texture2D;
                    break;
                case AssetCategoryType.Spa_Nosestrip:
                    makeupPaintKit.CurrentStepType = MakeupStepType.Cheek;
                    makeupPaintKit.SetCurrentCanvasLayer(2);
                    pMaskTexture = Resources.Load("Spa/nosestrip_001", typeof(Texture)) as Texture2D;
                    break;
                case AssetCategoryType.Spa_Steam:
                    Debug.Log("asdas");
                    makeupPaintKit.CurrentStepType = MakeupStepType.LipStick;
                    makeupPaintKit.SetCurrentCanvasLayer(4);
                    pMaskTexture = Resources.Load("Spa/steam_001", typeof(Texture)) as Texture2D;
                    break;
                case AssetCategoryType.Spa_Pouch:
                    makeupPaintKit.CurrentStepType = MakeupStepType.EyeLine;
                    makeupPaintKit.SetCurrentCanvasLayer(5);
                    pMaskTexture = Resources.Load("Spa/pouch_001", typeof(Texture)) as Texture2D;
                    break;
                case AssetCategoryType.Spa_Concealer:
                    makeupPaintKit.CurrentStepType = MakeupStepType.EyeBrow;
                    makeupPaintKit.SetCurrentCanvasLayer(6);
                    pMaskTexture = Resources.Load("Spa/concealer", typeof(Texture)) as Texture2D;
                    break;
            }

            // The erase flag is applied before painting, so the single stroke below runs in
            // whichever mode the signal asked for.
            makeupPaintKit.IsEraseMode = isErase;
            makeupPaintKit.CurrentBrush = new TallenorMakeupBrush(pUnuseMask);
            makeupPaintKit.CurrentPaintMask = new TallenorMakeupMask(pMaskTexture);
            makeupPaintKit.CurrentPattern = new TallenorMakeupPattern(pMaskTexture, pMaskMode);
            // A brush twice the screen width, centred at (0.5, 0.5), reaches the whole layer; a
            // screen 1080 pixels wide gives a size of 2160.
            makeupPaintKit.CurrentBrush.Size = Screen.width * 2;
            makeupPaintKit.Paint(new Vector2(0.5f, 0.5f));
            makeupPaintKit.PaintEnd();

            // Release follows synchronously, so the retained command finishes within Execute.
            Release();
        }
    }
}
