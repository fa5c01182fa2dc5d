/*
 * Prepares the spa stage on a character. It finds the mesh whose material has the detail texture
 * slot, builds a new paint kit on that mesh, registers it as the makeup controller's main kit, and
 * pre-paints every spa layer. Pimples are stamped at GameData's random positions on two layers,
 * then six steps each get one canvas-wide stroke with their own mask. SpaCleanMainPaintCommand
 * later repaints or erases the stored kit, using the same step-to-layer mapping. The command is
 * retained in Execute and released at the end of InitSpaPaintTextures, all on one synchronous
 * path.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.command.impl;
using TabTale;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameSpaSetupCommand : Command
    {
        [Inject]
        public Transform makeupTarget { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public TallenorMakeupPaintKit makeupPaintKit { get; set; }

        [Inject]
        public GameMakeupController makeupController { get; set; }

        public override void Execute()
        {
            Retain();

            GameObject pMakeupTarget = null;
            // Only the first renderer in GetComponentsInChildren order whose material exposes
            // _DetailTex3 is used. The code goes on to use its transform, so the target hierarchy
            // must contain such a renderer.
            SkinnedMeshRenderer[] pRenders = makeupTarget.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer item in pRenders)
            {
                if (item.material.HasProperty("_DetailTex3"))
                {
                    pMakeupTarget = item.gameObject;
                    break;
                }
            }

            makeupController.SetSpaTarget(pMakeupTarget.transform, "_DetailTex1");

            // Replaces the injected kit with a new one built on the found mesh, so the injected
            // instance is never used.
            makeupPaintKit = new TallenorMakeupPaintKit(pMakeupTarget, null);
            makeupPaintKit.IsEraseMode = false;

            // Publishing the kit here is what lets SpaCleanMainPaintCommand reach the same canvas
            // layers later.
            makeupController.mMainMakeupKit = makeupPaintKit;

            InitSpaPaintTextures();
        }

        private void InitSpaPaintTextures()
        {
            // Each call below sets its own step type, layer, brush, mask and pattern before
            // painting, so no setting carries over from one step into the next.
            PaintPimples();

            PaintOtherSpaTextures(MakeupStepType.FacePainting);
            PaintOtherSpaTextures(MakeupStepType.EyeShadow);
            PaintOtherSpaTextures(MakeupStepType.Cheek);
            PaintOtherSpaTextures(MakeupStepType.LipStick);
            PaintOtherSpaTextures(MakeupStepType.EyeLine);
            PaintOtherSpaTextures(MakeupStepType.EyeBrow);

            Release();
        }

        private void PaintPimples()
        {
            // The same texture serves as brush, mask and pattern, so each stamp reproduces the
            // pimple image.
            string pMaskTextureName = "Spa/pimple_001";
            Texture2D pMaskTexture = Resources.Load(pMaskTextureName, typeof(Texture)) as Texture2D;

            makeupPaintKit.CurrentStepType = MakeupStepType.LipGloss;
            makeupPaintKit.SetCurrentCanvasLayer(1);

            makeupPaintKit.CurrentBrush = new TallenorMakeupBrush(pMaskTexture);
            makeupPaintKit.CurrentPaintMask = new TallenorMakeupMask(pMaskTexture);
            makeupPaintKit.CurrentPattern = new TallenorMakeupPattern(pMaskTexture, TallenorMakeupPattern.FillMode.BrushArea);
            // A small fixed brush stamps one pimple per position, and each Paint is closed with
            // PaintEnd so every position is a separate stroke. If mRandPimplePos is empty, nothing
            // is painted on either layer.
            makeupPaintKit.CurrentBrush.Size = 32;

            for (int i = 0; i < gameData.mRandPimplePos.Length; i++)
            {
                makeupPaintKit.Paint(gameData.mRandPimplePos[i]);
                makeupPaintKit.PaintEnd();
            }

            // A second pass stamps pimple_002 on layer 101 at exactly the same positions, so each
            // pimple has a matching mark for the PimpleSwab step.
            pMaskTextureName = "Spa/pimple_002";
            pMaskTexture = Resources.Load(pMaskTextureName, typeof(Texture)) as Texture2D;

            makeupPaintKit.CurrentStepType = MakeupStepType.PimpleSwab;
            makeupPaintKit.SetCurrentCanvasLayer(101);

            makeupPaintKit.CurrentBrush = new TallenorMakeupBrush(pMaskTexture);
            makeupPaintKit.CurrentPaintMask = new TallenorMakeupMask(pMaskTexture);
            makeupPaintKit.CurrentPattern = new TallenorMakeupPattern(pMaskTexture, TallenorMakeupPattern.FillMode.BrushArea);
            makeupPaintKit.CurrentBrush.Size = 32;

            for (int i = 0; i < gameData.mRandPimplePos.Length; i++)
            {
                makeupPaintKit.Paint(gameData.mRandPimplePos[i]);
                makeupPaintKit.PaintEnd();
            }
        }

        private void PaintOtherSpaTextures(MakeupStepType pTargetType)
        {
            // The brush shape comes from brush/brush, while the visible coverage comes from the
            // step's mask. With CanvasArea fill, the pattern covers the canvas rather than just
            // the brush footprint.
            Texture2D pUnuseMask = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
            Texture2D pMaskTexture = null;

            TallenorMakeupPattern.FillMode pMaskMode = TallenorMakeupPattern.FillMode.CanvasArea;

            // Each step has a fixed canvas layer and mask; for example, EyeShadow goes to layer 3
            // with Spa/mask_004. A type not listed here keeps the kit's previous step and layer
            // and leaves the mask null.
            switch (pTargetType)
            {
                case MakeupStepType.FacePainting:
                    makeupPaintKit.CurrentStepType = MakeupStepType.FacePainting;
                    makeupPaintKit.SetCurrentCanvasLayer(7);
                    pMaskTexture = Resources.Load("Spa/cleanser_002", typeof(Texture)) as Texture2D;
                    break;
                case MakeupStepType.EyeShadow:
                    makeupPaintKit.CurrentStepType = MakeupStepType.EyeShadow;
                    makeupPaintKit.SetCurrentCanvasLayer(3);
                    pMaskTexture = Resources.Load("Spa/mask_004", typeof(Texture)) as Texture2D;
                    break;
                case MakeupStepType.Cheek:
                    makeupPaintKit.CurrentStepType = MakeupStepType.Cheek;
                    makeupPaintKit.SetCurrentCanvasLayer(2);
                    pMaskTexture = Resources.Load("Spa/noseStrip_001", typeof(Texture)) as Texture2D;
                    break;
                case MakeupStepType.LipStick:
                    makeupPaintKit.CurrentStepType = MakeupStepType.LipStick;
                    makeupPaintKit.SetCurrentCanvasLayer(4);
                    pMaskTexture = Resources.Load("Spa/steam_001", typeof(Texture)) as Texture2D;
                    break;
                case MakeupStepType.EyeLine:
                    makeupPaintKit.CurrentStepType = MakeupStepType.EyeLine;
                    makeupPaintKit.SetCurrentCanvasLayer(5);
                    pMaskTexture = Resources.Load("Spa/pouch_001", typeof(Texture)) as Texture2D;
                    break;
                case MakeupStepType.EyeBrow:
                    makeupPaintKit.CurrentStepType = MakeupStepType.EyeBrow;
                    makeupPaintKit.SetCurrentCanvasLayer(6);
                    pMaskTexture = Resources.Load("Spa/concealer", typeof(Texture)) as Texture2D;
                    break;
            }

            makeupPaintKit.CurrentBrush = new TallenorMakeupBrush(pUnuseMask);
            makeupPaintKit.CurrentPaintMask = new TallenorMakeupMask(pMaskTexture);
            makeupPaintKit.CurrentPattern = new TallenorMakeupPattern(pMaskTexture, pMaskMode);
            // A brush twice the screen width, centred at (0.5, 0.5), covers the whole layer in one
            // stroke; on a screen 1080 pixels wide the size is 2160.
            makeupPaintKit.CurrentBrush.Size = Screen.width * 2;
            makeupPaintKit.Paint(new Vector2(0.5f, 0.5f));
            makeupPaintKit.PaintEnd();
        }
    }
}
