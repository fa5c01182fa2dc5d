/*
 * Pulses the object's scale between 1.1 and 1, every half second, for as long as the object is
 * enabled.
 */
using UnityEngine;
using System.Collections;

using TabTale;

using System.Collections.Generic;
using TabTale.Zenmenia;

public class MapNewButton : GameView {
	[Inject]
	public GameRecordStateModel			recordStateModel { get; set; }
	protected override void OnRegister ()
	{
		base.OnRegister ();
	}

	void OnEnable() {
		// The coroutine is started by name so OnDisable can stop it by the same string, and it
		// restarts on every re-enable.
		StartCoroutine ("NewBtnAni");
	}

	void OnDisable() {
		StopCoroutine ("NewBtnAni");
	}

	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator NewBtnAni()
	{
		while (true) {
			LeanTween.scale(this.gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.5f);
			yield return new WaitForSeconds(0.5f);
			LeanTween.scale(this.gameObject, new Vector3(1f, 1f, 1f), 0.5f);
			yield return new WaitForSeconds(0.5f);
		}
	}
}
