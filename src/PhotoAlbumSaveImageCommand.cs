using System.Collections;
using UnityEngine;
using strange.extensions.command.impl;
using TabTale.Zenmenia;

/// <summary>
/// Saves the photo at the dispatched path into the device's album once the app may write to the
/// storage, then lets the photo popup save again.
/// </summary>
public class PhotoAlbumSaveImageCommand : Command
{
	[Inject]
	public string imagePath { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	public override void Execute ()
	{
		// Released in ProcessSaveImage, after the permission's answer.
		Retain();
		pluginManager.StartCoroutine( ProcessSaveImage() );
	}

	IEnumerator ProcessSaveImage()
	{
		bool granted = false;
		yield return pluginManager.StartCoroutine(pluginManager.RequestPremission(GamePluginManager.PERMISSION_WRITE_EXTERNAL_STORAGE, GameLocalization.Get("txt_permission_rationale_save_to_gallery"), pass => granted = pass));

		if (granted)
		{
			EtceteraAndroid.saveImageToGallery(imagePath, "PhotoStudio");
		}
		pluginManager.processSaveImage = false;
		Release();
	}
}
