/*
 * Flashes a transform by snapping its scale between fromScale and toScale every timeDuration
 * seconds, with no tweening in between.
 */
using UnityEngine;

public class UIAutoFlashByScale : MonoBehaviour {
	public Transform animTrans;
	public Vector3 fromScale = Vector3.zero;
	public Vector3 toScale = Vector3.one;
	public float timeDuration = 1f;
	private float timeCount = 0f;
	private bool toogle = false;
	public bool forceStartScale = false;

	// Use this for initialization
	void Start () {
		if (animTrans == null) {
			animTrans = transform;
		}
		if (forceStartScale) {
			animTrans.localScale = fromScale;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// timeCount starts at 0, so the first Update sets toScale and the next switch comes
		// timeDuration seconds later.
		if (timeCount < Time.time) {
			timeCount = Time.time + timeDuration;
			animTrans.localScale = toogle ? fromScale : toScale;
			toogle = !toogle;
		}
	}
}
