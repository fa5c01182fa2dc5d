/*
 * Activates autoAutoTarget once, delayTime seconds after Start, by scheduling ProcessAutoActive
 * through Invoke.
 */
using UnityEngine;

public class AutoActive : MonoBehaviour {
	
	public GameObject autoAutoTarget;
	public float delayTime = 0.5f;
	// Use this for initialization
	void Start () {
		Invoke ("ProcessAutoActive", delayTime);
	}

	void ProcessAutoActive(){
		autoAutoTarget.SetActive (true);
	}
}
