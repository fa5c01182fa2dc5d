/*
 * Lets the player pick a photo and passes the resulting path on through the result signal. Execute
 * retains the command and runs the process as a coroutine on the main controller. On Android it
 * requests storage read permission, opens the album chooser, and waits frame by frame until a
 * succeeded or cancelled callback changes mProcessResult. On other platforms it waits one second
 * and uses a bundled texture path. Every path ends by filling the asset data, dispatching the
 * signal and releasing the command.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.command.impl;
using TabTale.Zenmenia;

public class RequestPickImageByAlbumCommand : Command
{
	/// <summary>
	/// None means the chooser has not answered yet, and the wait loop exits on any other value.
	/// </summary>
	private enum ProcessResult
	{
		None = 0,
		ProcessSucceed,
		ProcessFailed,
		ProcessCancelled
	}
	
	private string targetImagePath								= string.Empty;
	
	private ProcessResult mProcessResult						= ProcessResult.None;
	
	#region Life Cycle
	[Inject]
	public GameMainController mainController{ get; set;}
	
	[Inject]
	public ResultPickImageByAlbumSignal resultPickImageSignal{ get; set;}
	
	[Inject]
	public TallenorAssetData tallenorAssetData { get; set;}

	[Inject]
	public GamePluginManager pluginManager{ get; set;}
	
	public override void Execute ()
	{
		// Keeps the command alive after Execute returns. The matching Release is in
		// OnPickImageFinished.
		Retain();
		mainController.StartCoroutine( ProcessPickImageByAlbum() );	
	}
	
	IEnumerator ProcessPickImageByAlbum()
	{
		mProcessResult = ProcessResult.None;

		if (Application.platform == RuntimePlatform.Android)
		{
			bool granted = false;
			yield return pluginManager.StartCoroutine(pluginManager.RequestPremission("android.permission.READ_EXTERNAL_STORAGE", GameLocalization.Get("txt_permission_rationale_pick_from_gallery"), pass => granted = pass));

			// If permission is refused, targetImagePath stays empty and an empty path is
			// dispatched.
			if( granted == true )
			{
				EtceteraAndroidManager.albumChooserSucceededEvent += PhotoAlbumImagePicked;
				EtceteraAndroidManager.albumChooserCancelledEvent += PhotoAlbumImagePickCancelled;
				string pictureName						= "xxx.jpg";
				EtceteraAndroid.promptForPictureFromAlbum( pictureName );
				
				if (Application.platform == RuntimePlatform.Android)
				{
					while( mProcessResult == ProcessResult.None )
					{
						yield return new WaitForEndOfFrame();
					}
				}else
				{
					yield return new WaitForSeconds(1);
					string path								= Application.dataPath + "/TallenorCommon/CommonTools/Textures/texture_loading_indicator.png";
					PhotoAlbumImagePicked(path);
				}
				
				// Unsubscribing stops a later album chooser from calling back into this finished
				// command.
				EtceteraAndroidManager.albumChooserSucceededEvent -= PhotoAlbumImagePicked;
				EtceteraAndroidManager.albumChooserCancelledEvent -= PhotoAlbumImagePickCancelled;
			}
		}else
		{
			yield return new WaitForSeconds(1);
			targetImagePath 								= Application.dataPath + "/TallenorCommon/CommonTools/Textures/texture_loading_indicator.png";
		}
		

		tallenorAssetData.targetCategoryType 					= AssetCategoryType.Photo_AlbumImage;
		tallenorAssetData.targetIconPaths 						= new string[]{ targetImagePath };
		OnPickImageFinished();
	}
	
	private void OnPickImageFinished()
	{
		resultPickImageSignal.Dispatch(tallenorAssetData);
		Release();
	}
	
	/// <summary>
	/// Loads the picked image, re-encodes it as PNG and writes it to persistent storage under a
	/// name numbered by curAlbumImageIndex. The index is then incremented so the next pick gets a
	/// new file; for example, index 3 writes albumtexture_3.png. If loading returns null, the path
	/// is cleared and the result is marked failed, which still ends the wait.
	/// </summary>
	private void PhotoAlbumImagePicked( string pPath )
	{
		targetImagePath										= pPath;
		mProcessResult										= ProcessResult.ProcessSucceed;

		Texture2D pPhotoTexture2D 							= EtceteraAndroid.textureFromFileAtPath( targetImagePath );
		if( pPhotoTexture2D == null )
		{
			targetImagePath									= string.Empty;
			mProcessResult									= ProcessResult.ProcessFailed;
			return;
		}
		targetImagePath 									= Application.persistentDataPath + "/albumtexture_" + pluginManager.curAlbumImageIndex.ToString() + ".png";
		pluginManager.curAlbumImageIndex++;

		byte[] bytes 										= pPhotoTexture2D.EncodeToPNG();
	
		System.IO.File.WriteAllBytes(targetImagePath, bytes);
		

		Debug.LogWarning("textureFromFileAtPath " + (pPhotoTexture2D == null) + " " + targetImagePath + " " + System.IO.File.Exists(targetImagePath));

		GameObject pTestObj = GameObject.Find("Cube");

		if(pTestObj != null)
		{
			GameObject.Destroy(pTestObj);
		}

		pTestObj = GameObject.Instantiate(Resources.Load<GameObject>("Cube")) as GameObject;
		
		pTestObj.name = "Cube";
		
		pTestObj.GetComponent<Renderer>().material.mainTexture = pPhotoTexture2D;
	}
	
	/// <summary>
	/// Clearing the path means the dispatched asset data carries an empty path.
	/// </summary>
	private void PhotoAlbumImagePickCancelled()
	{
		targetImagePath 									= string.Empty;
		mProcessResult										= ProcessResult.ProcessCancelled;
	}
	#endregion 
}
