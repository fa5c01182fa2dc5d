/*
 * Each frame turns this object to face the main camera's local position.
 */
using UnityEngine;

public class CharacterLookCamera : MonoBehaviour {
	
	void Start () {
	
	}
	
	void Update () {
			transform.LookAt(Camera.main.transform.localPosition);
	}
}
