/*
 * Strange signal that passes one string to its listeners.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class PhotoAlbumSaveImageSignal : Signal<string>
{
	
}
