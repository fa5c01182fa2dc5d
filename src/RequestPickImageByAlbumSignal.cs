/*
 * Strange signal with no payload; listeners receive no arguments.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class RequestPickImageByAlbumSignal : Signal
{
	
}
