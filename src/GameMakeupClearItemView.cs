/*
 * Drives a draggable UI tool that wipes makeup off the 3D character. Pressing it moves the main
 * camera to the current category's view, turns the character to face the camera and enables a
 * "DragParent" container under "Canvas_Makeup". While dragging, the item follows the pointer, and
 * a marker point on the tool is cast as a ray through the main camera; a hit on the collider named
 * for the current category resets that kit's paint layer once per press and reports whether paint
 * was present. Releasing or ending the drag returns the item to `oldParent` at its local origin
 * and sends the animator back to idle. `OnPointerDown` must run before the drag and release
 * handlers, since it assigns `dragParent` and clears `wan`.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Plugins.Ads;
using TabTale.PlayFab.Models;

#pragma warning disable 0114

public class GameMakeupClearItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	private Camera uiCamera;
	[Inject] public GameData gameData { get; set; }

	[Inject] public GameMakeupController makeupController { get; set; }
	[Inject] public GamePlayerDressController dressController { get; set; }
	[Inject] public TallenorAssetData makeupAssetData { get; set; }

	[Inject] public UICategoryItemButtonSelectSignal itemSelectedSignal { get; set; }

	[Inject] public TabTale.SoundManager soundManager { get; set; }

	public Transform curToolRayPos1;
	private Transform dragParent;
	public Transform oldParent;
	public GameObject particlePrefab;

	private Vector3 curToolRayPos = Vector3.right * 80f;

	private Animator animator;
	private bool justClick;

	private AssetCategoryType assetCategoryTypeNew;

	private Vector3 startPos;

	private SkinnedMeshRenderer targetMeshRender;

	public Transform curToolPosOffSet;

	/// <summary>
	/// Fetches the Animator from the character controller on first read and caches it; the setter
	/// can replace the cached one.
	/// </summary>
	private Animator MC
	{
		set { animator = value; }
		get
		{
			if (animator == null)
				animator = dressController.mCharacterController.GetComponent<Animator>();
			return animator;
		}
	}

	public void SetCurrentType(AssetCategoryType assetCategoryType)
	{
		// The stored category decides which kit, canvas layer and collider names `OnDrag` uses.
		assetCategoryTypeNew = assetCategoryType;

		if (assetCategoryType == AssetCategoryType.Makeup_Eyelash)
		{
			justClick = false;
		}
		else
		{
			justClick = false;
		}
	}

	protected override void OnRegister()
	{
		justClick = false;
		// Relies on an object named "Camera_UI" existing at registration; `OnDrag` uses this
		// camera to convert between screen and world positions for the tool.
		uiCamera = GameObject.Find ("Camera_UI").GetComponent<Camera>();
	}

	protected override void OnUnRegister()
	{
	}

	/// <summary>
	/// Takes the first skinned mesh on the character whose material has `_DetailTex3`, clears the
	/// saved painting data, then strips and unloads that texture.
	/// </summary>
	private void RemovePaintingImage()
	{
		SkinnedMeshRenderer[] mesheRenders = dressController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer> ();
		foreach (var mesh in mesheRenders) 
		{			
			// If no mesh matches, `targetMeshRender` keeps whatever value it held before.
			if (mesh.material.HasProperty ("_DetailTex3")) 
			{					
				targetMeshRender = mesh;
				break;
			}		
		}

		gameData.lastPaintingData = string.Empty;

		// The texture is read before it is detached so it can still be unloaded once the material
		// no longer holds it.
		Texture lastTexture = targetMeshRender.material.GetTexture("_DetailTex3");
		targetMeshRender.material.SetTexture ("_DetailTex3", null);
		if (lastTexture != null) 
		{
			Resources.UnloadAsset (lastTexture);
		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		gameData.CloseSelect.Dispatch();
		gameData.isTouched.Dispatch(true);

		// Tweens the main camera to the category's preset local position over 0.3 seconds.
		LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f)
			.setEase(LeanTweenType.easeOutQuad);
		dressController.mCharacterController.MakeCharacterFaceToCamera (null, null);

		if (justClick)
		{
			return;
		}

		// Re-arms clearing, so each new press can clear at most once.
		wan = false;
		GameObject go = GameObject.Find ("Canvas_Makeup").gameObject;
		GameObject go2 = go.transform.FindChild ("DragParent").gameObject;
		go2.SetActive(true);
		dragParent = go2.transform;
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if(justClick)
		{
			return;
		}
		gameData.isTouched.Dispatch(false);
		// Undoes the `ToIdle` false set for eye categories in `OnBeginDrag`.
		MC.SetBool("ToIdle", true);
		dragParent.gameObject.SetActive(false);
		transform.SetParent(oldParent);
		transform.localPosition = Vector3.zero;
	}

	private bool wan = false;
	public void OnBeginDrag (PointerEventData eventData)
	{	
		if(justClick)
		{
			return;
		}

		gameData.isTouched.Dispatch(true);
		// For the eye categories, the blink clip starts from its beginning on layer 0, and
		// `ToIdle` is held false so the animator stays off idle for the rest of the drag.
		if(assetCategoryTypeNew == AssetCategoryType.Makeup_EyeShadow
			|| assetCategoryTypeNew == AssetCategoryType.Makeup_Eyeline
			|| assetCategoryTypeNew == AssetCategoryType.Makeup_Eyelash)
		{
			MC.Play("face_blink", 0, 0.0f);
			MC.SetBool("ToIdle", false);
		}

		// 0 announces a drag start; 1 is sent when a clear succeeds or the drag ends.
		gameData.makupClearItemDragSignal.Dispatch(0);

		transform.SetParent(dragParent);
	}
	
	public void OnDrag (PointerEventData eventData)
	{
		// The item sits offset from the pointer by (-52, 24) pixels; a pointer at (500, 300)
		// places it at the world point under (448, 324).
		transform.position = uiCamera.ScreenToWorldPoint(eventData.position + new Vector2(-52, 24));
		// The tool's marker is projected to screen space with the UI camera, and that screen point
		// is then cast into the 3D scene through the main camera.
		Vector3 sPos = uiCamera.WorldToScreenPoint(curToolRayPos1.position);

		// With no makeup step active in any of the four step slots, there is nothing to clear.
		if (makeupController.mCurrMakeupStepData == null &&
		    makeupController.mCurrEyeShadowMakeupStepData == null &&
		    makeupController.mCurrEyeLashMakeupStepData == null &&
		    makeupController.mCurrPaintingMakeupStepData == null) 
		{
			return;
		}

		Ray ray = Camera.main.ScreenPointToRay (sPos);

		// Once a clear has happened in this press, later drag frames only move the item.
		if (wan) {
			return;
		}

		switch(assetCategoryTypeNew)
		{		
		    // Eyeliner and eyeshadow share the eye-shadow kit on layers 4 and 3; cheek uses layer
		    // 2 and both lip items layer 1 of the main kit. The layer is selected on any hit,
		    // before the collider name is checked.
		    case AssetCategoryType.Makeup_Eyeline:
			    RaycastHit hit;
			    if (Physics.Raycast (ray, out hit)) {
				    makeupController.mMakeupEyeShadowKit.SetCurrentCanvasLayer (4);
				    if (hit.transform.name == "EyeLeft" || hit.transform.name == "EyeRight") {
					    // `HavePaint` is read before the reset so the finished signal reports
					    // whether there was anything to remove.
					    bool haveCanvas = makeupController.mMakeupEyeShadowKit.HavePaint;
					    makeupController.mMakeupEyeShadowKit.ResetCurrentLayer ();
					    wan = true;

					    gameData.makupClearItemDragSignal.Dispatch (1);
					    gameData.makeupClearItemFinihedSignal.Dispatch (haveCanvas);
				    }
			    }
			    break;
		    case AssetCategoryType.Makeup_EyeShadow:				
			    if (Physics.Raycast (ray, out hit)) {
					makeupController.mMakeupEyeShadowKit.SetCurrentCanvasLayer(3);
					if (hit.transform.name == "EyeLeft" || hit.transform.name == "EyeRight")
					{
						bool haveCanvas = makeupController.mMakeupEyeShadowKit.HavePaint;
						makeupController.mMakeupEyeShadowKit.ResetCurrentLayer();
						wan = true;

						gameData.makupClearItemDragSignal.Dispatch(1);
						gameData.makeupClearItemFinihedSignal.Dispatch(haveCanvas);
					}
				}
				break;
			case AssetCategoryType.Makeup_Eyelash:
				if (Physics.Raycast (ray, out hit)) {					
					if (hit.transform.name == "EyeLeft" || hit.transform.name == "EyeRight")
					{
						bool haveCanvas = makeupController.mMakeupEyeLashKit.HavePaint;
						makeupController.mMakeupEyeLashKit.ResetCurrentLayer();						
						// Eyelashes also need the character's eyelash paint reinitialised after
						// the kit layer is reset.
						dressController.mCharacterController.ForceInitEyelashPaint ();
						wan = true;
						
						gameData.makupClearItemDragSignal.Dispatch(1);
						gameData.makeupClearItemFinihedSignal.Dispatch(haveCanvas);
					}
				}
				break;
			case AssetCategoryType.Makeup_Painting:
				if (Physics.Raycast (ray, out hit)) {					
					// Painting is cleared by hitting the eye colliders, as with the other eye
					// categories.
					if (hit.transform.name == "EyeLeft" || hit.transform.name == "EyeRight")
					{
						bool haveCanvas = makeupController.mMakeupPaintingKit.HavePaint;
						makeupController.mMakeupPaintingKit.ResetCurrentLayer();													
						wan = true;
						
						gameData.makupClearItemDragSignal.Dispatch(1);
						gameData.makeupClearItemFinihedSignal.Dispatch(haveCanvas);
					}
				}
				break;
			case AssetCategoryType.Makeup_Cheek:
				if (Physics.Raycast (ray, out hit)) {
					makeupController.mMakeupKit.SetCurrentCanvasLayer(2);
					// Cheek and lip categories only accept a hit on the collider named "Chun".
					if (hit.transform.name == "Chun") {
						bool haveCanvas = makeupController.MakeupKit.HavePaint;
						makeupController.mMakeupKit.ResetCurrentLayer ();
						wan = true;

						gameData.makupClearItemDragSignal.Dispatch (1);
						gameData.makeupClearItemFinihedSignal.Dispatch (haveCanvas);
					}
				}
				break;
			case AssetCategoryType.Makeup_Lipgloss:
				if (Physics.Raycast (ray, out hit)) {
					makeupController.mMakeupKit.SetCurrentCanvasLayer(1);
					if (hit.transform.name == "Chun") {
						bool haveCanvas = makeupController.MakeupKit.HavePaint;
						makeupController.mMakeupKit.ResetCurrentLayer ();
						wan = true;

						gameData.makupClearItemDragSignal.Dispatch (1);
						gameData.makeupClearItemFinihedSignal.Dispatch (haveCanvas);
					}
				}
				break;
			case AssetCategoryType.Makeup_Lipstick:
				if (Physics.Raycast (ray, out hit)) {
					makeupController.mMakeupKit.SetCurrentCanvasLayer(1);
					if (hit.transform.name == "Chun") {
						bool haveCanvas = makeupController.MakeupKit.HavePaint;
						makeupController.mMakeupKit.ResetCurrentLayer ();
						wan = true;

						gameData.makupClearItemDragSignal.Dispatch (1);
						gameData.makeupClearItemFinihedSignal.Dispatch (haveCanvas);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Performs the same restore as `OnPointerUp` and also sends 1, so a drag that never hit a
	/// target still closes with the end signal.
	/// </summary>
	public void OnEndDrag (PointerEventData eventData)
	{
		if(justClick)
		{
			return;
		}
		gameData.isTouched.Dispatch(false);
		MC.SetBool("ToIdle", true);
		dragParent.gameObject.SetActive(false);
		transform.SetParent(oldParent);
		transform.localPosition = Vector3.zero;

		gameData.makupClearItemDragSignal.Dispatch(1);
	}
}
