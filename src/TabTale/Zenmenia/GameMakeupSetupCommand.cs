/*
 * Runs once per makeup setup request. It takes the category and pattern texture it is given by
 * injection and builds a MakeupStepData describing the brush, erase and canvas masks, the layer
 * and the fill mode. It hands that data to the controller setter matching the category, then sets
 * the brush size through the matching controller method. Canvas masks come from Resources/Makeup,
 * and eye steps go to the eye shadow or eyelash setters. A category not in the switch builds
 * nothing and leaves updateBrushSize false, so no controller call is made.
 */
using UnityEngine;

using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
	public class GameMakeupSetupCommand : Command 
	{
		[Inject]
		public AssetCategoryType targetCategoryType { get; set;}

		[Inject]
		public Texture2D targetTexture { get; set;}

		[Inject]
		public GameMakeupController makeupController { get; set;}

		private float brushSize;
		private Texture2D brushTexture;
		/// <summary>
		/// Set by every handled case; it stays false for unhandled categories, so the size update
		/// at the end is skipped.
		/// </summary>
		private bool updateBrushSize = false;

		public override void Execute ()
		{
			// A fresh step object is built per run; every case uses targetTexture as the pattern
			// and CanvasArea fill.
			MakeupStepData makeupStepData = new MakeupStepData();
			switch(targetCategoryType)
			{
			// Lipstick and lip gloss differ only in step type: both use layer 1, brush size 50 and
			// the lipstick mask.
			case AssetCategoryType.Makeup_Lipstick:
			{
				
				updateBrushSize = true;
				brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 50;
				makeupStepData.stepType = MakeupStepType.LipStick;
				makeupStepData.layerId = 1;
				makeupStepData.brushMask = brushTexture;
				makeupStepData.eraseMask = brushTexture;
				makeupStepData.canvasMask = Resources.Load("Makeup/lipstick_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupData(makeupStepData);
				break;
			}
			case AssetCategoryType.Makeup_Lipgloss:
			{
				
				updateBrushSize = true;
				brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 50;
				makeupStepData.stepType = MakeupStepType.LipGloss;
				makeupStepData.layerId = 1;
				makeupStepData.brushMask = brushTexture;
				makeupStepData.eraseMask = brushTexture;
				makeupStepData.canvasMask = Resources.Load("Makeup/lipstick_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupData(makeupStepData);
				break;
			}
			// Cheek and painting both use layer 2 and size 100, but with separate masks and
			// setters.
			case AssetCategoryType.Makeup_Cheek:
			{
				
				updateBrushSize = true;
				brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 100;
				makeupStepData.stepType = MakeupStepType.Cheek;
				makeupStepData.layerId = 2;
				makeupStepData.brushMask = brushTexture;
				makeupStepData.eraseMask = brushTexture;
				makeupStepData.canvasMask = Resources.Load("Makeup/cheek_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupData(makeupStepData);
				break;
			}
			// Eyeline has its own layer 4 and mask, but uses the eye shadow setter and, below, the
			// eye shadow brush size.
			case AssetCategoryType.Makeup_Eyeline:
			{
				
				updateBrushSize = true;
				brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 65;
				makeupStepData.stepType = MakeupStepType.EyeLine;
				makeupStepData.layerId = 4;
				makeupStepData.brushMask = brushTexture;
				makeupStepData.eraseMask = brushTexture;
				makeupStepData.canvasMask = Resources.Load("Makeup/eyeline_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupEyeShadowData(makeupStepData);
				break;
			}
			case AssetCategoryType.Makeup_EyeShadow:
			{
				
				updateBrushSize = true;
				brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 65;
				makeupStepData.stepType = MakeupStepType.EyeShadow;
				makeupStepData.layerId = 3;
				makeupStepData.brushMask = Resources.Load("brush/brush") as Texture2D;
				makeupStepData.eraseMask = Resources.Load("brush/brush") as Texture2D;
				makeupStepData.canvasMask = Resources.Load("Makeup/eyeshadow_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupEyeShadowData(makeupStepData);
				break;
			}
			case AssetCategoryType.Makeup_Eyelash:
			{
				updateBrushSize = true;
				brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 100;
				makeupStepData.stepType = MakeupStepType.Eyelash;
				// Eyelash uses layer 7 and size 100, with its own mask and setter.
				makeupStepData.layerId = 7;
				makeupStepData.brushMask = Resources.Load("brush/brush") as Texture2D;
				makeupStepData.eraseMask = Resources.Load("brush/brush") as Texture2D;
				makeupStepData.canvasMask = Resources.Load("Makeup/eyelash_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupEyeLashData(makeupStepData);
				break;	
			}
			case AssetCategoryType.Makeup_Painting:
			{
				updateBrushSize = true;
				brushTexture = Resources.Load("brush/brush", typeof(Texture)) as Texture2D;
				brushSize = 100;
				makeupStepData.stepType = MakeupStepType.painting;
				makeupStepData.layerId = 2;
				makeupStepData.brushMask = Resources.Load("brush/brush") as Texture2D;
				makeupStepData.eraseMask = Resources.Load("brush/brush") as Texture2D;
				makeupStepData.canvasMask = Resources.Load("Makeup/painting_mask") as Texture2D;
				makeupStepData.patternMask = targetTexture;
				makeupStepData.patternFillMode = TallenorMakeupPattern.FillMode.CanvasArea;
				makeupController.SetMakeupPaintingData(makeupStepData);
				break;	
			}
			}

			if(updateBrushSize)
			{
				// Lipstick, lip gloss and cheek share UpdateBrushSize. Eyelash and painting each
				// have their own method, and eye shadow and eyeline fall through to
				// UpdateEyeShadowBrushSize. For cheek, this passes 100.
				if(targetCategoryType != AssetCategoryType.Makeup_EyeShadow &&
					targetCategoryType != AssetCategoryType.Makeup_Eyeline &&
					targetCategoryType != AssetCategoryType.Makeup_Eyelash &&
					targetCategoryType != AssetCategoryType.Makeup_Painting)
				{
					makeupController.UpdateBrushSize(brushSize);
				}
				else
				{
					if(targetCategoryType == AssetCategoryType.Makeup_Eyelash)
						makeupController.UpdateEyeLashBrushSize(brushSize);
					else if(targetCategoryType == AssetCategoryType.Makeup_Painting)
						makeupController.UpdatePaintingBrushSize(brushSize);
					else
						makeupController.UpdateEyeShadowBrushSize(brushSize);
				
				}
				
			}
		}
	}


	/// <summary>
	/// Carries a category and a texture, the two values the command above receives by injection.
	/// </summary>
	public class GameMakeupSetupSignal : strange.extensions.signal.impl.Signal<AssetCategoryType,Texture2D>
	{}
}
