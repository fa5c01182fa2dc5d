/*
 * Shows a captured photo popup. Awake sizes the backing and photo images to the screen's aspect
 * ratio. Start renders the main camera at half resolution into a texture, displays it, writes it
 * as a PNG to the screenshot path, listens for the save button and pops in. Saving dispatches the
 * same file path through the album-save signal. Closing shrinks the view and then closes its
 * modal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using TabTale;

public class PhotoStudioPhotoPrefabView : TabTale.GameView {
	public Image mCloseBtnImage;
	public Image mPhotoImageBG;
	public RawImage mPhotoImage;
	
	[Inject]
	public GameCommonIdButtonSignal commonIdButtonSignal {
		get;
		set;
	}

	[Inject]
	public PhotoAlbumSaveImageSignal photoAlbumSaveImageSignal {
		get;
		set;
	}
	
	[Inject]
	public TabTale.Zenmenia.GamePluginManager gamePluginManager {
		get;
		set;
	}

	[Inject]
	public TabTale.SoundManager soundManager {
		get;
		set;
	}

	protected override void Awake () {
		base.Awake();
		// Width equals the background height times the screen aspect, e.g. a 540-high background
		// on a 1920x1080 screen becomes 960 wide.
		float photoImageBGW = ((Screen.width*(mPhotoImageBG.rectTransform.GetHeight()/Screen.height)));
		mPhotoImageBG.rectTransform.SetWidth(photoImageBGW);
		
		float photoImageWaH = Screen.width*(mPhotoImage.rectTransform.GetHeight()/Screen.height);
		// The aspect-based width gets an extra 34 units scaled by its ratio to the current width.
		// With a height of 500 on 1920x1080, the base is about 888.9; at a current width of 800
		// that adds about 37.8, giving about 926.7.
		mPhotoImage.rectTransform.SetWidth(photoImageWaH+((photoImageWaH/mPhotoImage.rectTransform.GetWidth())*34));
		
		// Places the close button 16 units in from the right edge of the resized background.
		mCloseBtnImage.rectTransform.localPosition = new Vector3((photoImageBGW/2)-16,mCloseBtnImage.rectTransform.localPosition.y,0);
	}
	
	// Use this for initialization
	protected override void Start() {
		base.Start();
		soundManager.PlaySound(TabTale.Zenmenia.CustomSoundMapping.Map.CommonScreenShot, TabTale.SoundLayer.Main);
		
		// Captured at half the screen size, e.g. 960x540 on a 1920x1080 screen.
		Texture2D screenShot = CaptureScreen(Camera.main, (int)(Screen.width*0.5f), (int)(Screen.height*0.5f));
		mPhotoImage.texture = screenShot;

		byte[] imageBytes = screenShot.EncodeToPNG();
		File.WriteAllBytes(gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png"), imageBytes);

		// Subscribed here and removed in OnUnRegister.
		commonIdButtonSignal.AddListener(ProcessButtonClicks);
		
		prefabViewAppear();
	}

	protected override void OnRegister () {
		base.OnRegister ();
	}

	protected override void OnUnRegister ()	{
		commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
		Resources.UnloadUnusedAssets();
		base.OnUnRegister ();
	}

	private void prefabViewAppear(){
		Debug.LogWarning("Photo_ScreenShot_Appear "+Time.unscaledTime);
		base.gameObject.transform.localScale = Vector3.zero;
		
		LeanTween.scale(base.gameObject, Vector3.one, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
	}
	
	public void prefabViewDisAppear(){
		soundManager.PlaySound(TabTale.Zenmenia.CustomSoundMapping.Map.CommonButtonClick, TabTale.SoundLayer.Main);
		StartCoroutine(showDisAppear());
	}
	
	private IEnumerator showDisAppear(){
		LeanTween.scale(base.gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true);
		// Waits the same 0.5 s as the shrink tween; this wait uses unscaled time like the tween,
		// so a paused time scale does not delay the close.
		float closeTime = Time.unscaledTime + 0.5f;
		while (Time.unscaledTime < closeTime) {
			yield return null;
		}
		base.GetComponent<TabTale.AppModalView>().Close();
	}
	
	//Function to capture the screen into Texture2D
	private Texture2D CaptureScreen(Camera pCamera,int pWidth,int pHeight)
	{
		// The camera renders into a temporary target, and ReadPixels copies from whichever render
		// texture is active. Both the camera target and the active texture are therefore cleared
		// afterwards, before the temporary texture is released and destroyed.
		RenderTexture lRenderTexture = new RenderTexture(pWidth , pHeight,24);
		lRenderTexture.isCubemap = false;
		lRenderTexture.generateMips = false;
		lRenderTexture.useMipMap = false;
		pCamera.targetTexture = lRenderTexture;
		pCamera.Render();
		RenderTexture.active = lRenderTexture;
		Texture2D ScreenshotTexture2D = new Texture2D(pWidth, pHeight, TextureFormat.RGB24, false);
		
		ScreenshotTexture2D.ReadPixels(new Rect(0, 0, pWidth , pHeight), 0, 0);
		// Apply uploads the read pixels so the texture can be displayed.
		ScreenshotTexture2D.Apply();
				
		pCamera.targetTexture = null;
		RenderTexture.active = null;
		lRenderTexture.Release();
		UnityEngine.MonoBehaviour.Destroy(lRenderTexture);
		return ScreenshotTexture2D;
	}
	
	private void ProcessButtonClicks(GameButtonID pTargetId){
		switch (pTargetId){
			case GameButtonID.Photo_SavePhoto:
				// While processSaveImage is set, further save clicks are ignored, so the save is
				// dispatched once until that flag is cleared elsewhere.
				if(!gamePluginManager.processSaveImage){
					gamePluginManager.processSaveImage = true;
					soundManager.PlaySound(TabTale.Zenmenia.CustomSoundMapping.Map.CommonButtonClick, TabTale.SoundLayer.Main);
					photoAlbumSaveImageSignal.Dispatch(gamePluginManager.ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png"));
				}
                
                break;
            default:
                
                break;
		}
	}
}
