/*
 * Moves a selection marker onto the chosen colour icon and remembers that icon's index.
 */
using UnityEngine;

public class SkinColorBarControl : MonoBehaviour
{
	[SerializeField]
	private Transform[] colorIcons;

	[SerializeField]
	private Transform selectEffect;

	private int _curColorIndex;

	public int CurColorIndex {
		get {
			return _curColorIndex;
		}
	}

	public void SetColorType (int index)
	{

		// Indexes equal to or beyond the icon count are ignored and keep the previous selection.
		if (index >= colorIcons.Length) {
			return;
		}

		selectEffect.position = colorIcons[index].position;
		_curColorIndex = index;
	}

}
