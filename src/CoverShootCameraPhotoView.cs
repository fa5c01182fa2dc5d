/*
 * Renders a given camera into an offscreen render texture and copies the result into a new RGB
 * texture. The lifecycle overrides only defer to the base view.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

public class CoverShootCameraPhotoView : GameView
{	
	[Inject]
	public GameMainController gameMainController{get;set;}
	
	[Inject]
	public GamePluginManager gamePluginManager
	{
		get;
		set;
	}

	[Inject]
	public GameData gameData
	{
		get;
		set;
	}

	protected override void Awake ()
	{
		base.Awake ();
		
	} // end: Awake
	
	protected override void Start ()
	{
		base.Start();
	
	} // end: Start
	
	protected override void OnRegister ()
	{
		base.OnRegister ();

	} // end: OnRegister
	
	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();

	} // end: OnUnRegister
	
	/// <summary>
	/// Points the camera at a temporary render texture with a 24-bit depth buffer and renders once.
	/// It reads the pixels back, resets both targets to null and releases the temporary texture.
	/// Apply is not called on the returned texture, so its pixels stay CPU-side until the caller
	/// applies them.
	/// </summary>
	private Texture2D CaptureScreen(Camera pCamera, int pWidth, int pHeight)
	{
		Texture2D pCapTex 					= new Texture2D(pWidth, pHeight, TextureFormat.RGB24, false);
		RenderTexture pTargetTexture 		= new RenderTexture(pWidth, pHeight, 24);
		
		pCamera.targetTexture 				= pTargetTexture;
     	pCamera.Render();
		
     	// ReadPixels copies from whichever render texture is active, so this assignment must come
     	// before it.
     	RenderTexture.active 				= pTargetTexture;
     	pCapTex.ReadPixels(new Rect(0, 0, pWidth, pHeight), 0, 0);
     	pCamera.targetTexture 				= null;
     	RenderTexture.active 				= null;
		
		pTargetTexture.Release();
     	GameObject.Destroy(pTargetTexture);
		
		return pCapTex;
	}
} // end: class
