/*
 * Gives a camera a slow idle drift once a reset signal has placed it at a preset pose. The
 * injected reset signal supplies an index into two parallel inspector arrays, one of positions and
 * one of Euler angles. Applying that pose turns the drift on through the CanShowCameraAni setter,
 * which starts or stops the looping coroutine by name. Unregistering detaches the listener and
 * stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;

public class CoverShootCameraAni : GameView
{
	public bool mCanShowCameraAni = false;
	
	public Vector3[] mCameraPos;
	public Vector3[] mCameraAngel;
	
	[Inject]
	public TabTale.Zenmenia.CameraResetSignal cameraResetSignal{ get; set; }
	
	protected override void Awake ()
	{
		base.Awake ();
	}
	
	protected override void Start ()
	{
		base.Start ();
	}
	
	public bool CanShowCameraAni
	{
		get
		{
			return mCanShowCameraAni;
		}
		set
		{
			mCanShowCameraAni = value;
			if(mCanShowCameraAni)
			{
				// Started by name so that the string overload of StopCoroutine can halt it, both
				// here and in OnUnRegister.
				StartCoroutine("showCameraAni");
			}else
			{
				StopCoroutine("showCameraAni");
			}
		}
	}
	
	/// <summary>
	/// Runs six 5-second legs, each tweening up to 0.005 units per axis from the position read at
	/// the start of that leg. Over one cycle the offsets cancel on every axis: x goes +,-,-,+,+,-,
	/// y goes 0,+,-,-,+,0, and z goes +,-,-,+,+,-.
	/// </summary>
	IEnumerator showCameraAni()
	{
		while(CanShowCameraAni)
		{
			LeanTween.moveX(gameObject,transform.position.x + 0.005f,5);	
			LeanTween.moveZ(gameObject,transform.position.z + 0.005f,5);
			yield return new WaitForSeconds(5);
			LeanTween.moveX(gameObject,transform.position.x - 0.005f,5);
			LeanTween.moveY(gameObject,transform.position.y + 0.005f,5);
			LeanTween.moveZ(gameObject,transform.position.z - 0.005f,5);
			yield return new WaitForSeconds(5);
			LeanTween.moveX(gameObject,transform.position.x - 0.005f,5);
			LeanTween.moveY(gameObject,transform.position.y - 0.005f,5);
			LeanTween.moveZ(gameObject,transform.position.z - 0.005f,5);
			yield return new WaitForSeconds(5);
			LeanTween.moveX(gameObject,transform.position.x + 0.005f,5);
			LeanTween.moveY(gameObject,transform.position.y - 0.005f,5);
			LeanTween.moveZ(gameObject,transform.position.z + 0.005f,5);
			yield return new WaitForSeconds(5);
			LeanTween.moveX(gameObject,transform.position.x + 0.005f,5);
			LeanTween.moveY(gameObject,transform.position.y + 0.005f,5);
			LeanTween.moveZ(gameObject,transform.position.z + 0.005f,5);
			yield return new WaitForSeconds(5);
			LeanTween.moveX(gameObject,transform.position.x - 0.005f,5);
			LeanTween.moveZ(gameObject,transform.position.z - 0.005f,5);
			yield return new WaitForSeconds(5);
		}
	}
	
	protected override void OnRegister ()
	{
		base.OnRegister ();
		cameraResetSignal.AddListener(cameraReset);
	}

	protected override void OnUnRegister ()
	{
		cameraResetSignal.RemoveListener(cameraReset);
		StopCoroutine("showCameraAni");
		base.OnUnRegister ();
	}
	
	/// <summary>
	/// pTimer must be a valid index into both mCameraPos and mCameraAngel, or the array access
	/// throws before the drift starts.
	/// </summary>
	private void cameraReset(int pTimer)
	{
		transform.localPosition = mCameraPos[pTimer];
		transform.localEulerAngles = mCameraAngel[pTimer];
		CanShowCameraAni = true;
	}
	
}
