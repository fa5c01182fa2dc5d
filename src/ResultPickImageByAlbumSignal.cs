using UnityEngine;
using strange.extensions.signal.impl;

/// <summary>
/// Carries the TallenorAssetData with the category and image path filled in.
/// </summary>
public class ResultPickImageByAlbumSignal : Signal<TallenorAssetData>
{
	
}
