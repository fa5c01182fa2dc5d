/*
 * Plays the door clip that matches mDoorState: the open pose, the closed pose, or the opening
 * animation with a sound. It waits until the Animation stops playing, then passes the state to the
 * one-shot OnDoorAnimOverCallBackOnce. Start caches the Animation and plays once. Callers set
 * mDoorState before they call PlayDoorAnim.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Numbering starts at 1, so CloseState is 2 and NeesShowAnim is 3.
/// </summary>
public enum DoorState { OpenState = 1, CloseState, NeesShowAnim }
public class MainSceneDoorControl : MonoBehaviour
{
    private Animation mAnimation;
    public DoorState mDoorState;
    public Action<DoorState> OnDoorAnimOverCallBackOnce;

    private string openState = "openDoorstate";
    private string closeState = "closeDoorState";
    private string openAnim = "openAnim";

	void Start ()
    {
        if (mAnimation == null)
        {
            mAnimation = GetComponent<Animation>();
        }
        PlayDoorAnim();

	}
    public void PlayDoorAnim()
    {
        StartCoroutine(showAnim());
    }
    IEnumerator showAnim()
    {
        switch (mDoorState)
        {
            case DoorState.OpenState:
                mAnimation.Play(openState);
                break;

            case DoorState.CloseState:
                mAnimation.Play(closeState);
                break;

            case DoorState.NeesShowAnim:
                mAnimation.Play(openAnim);
                CCSound.Play("7.14");
                break;
        }
        // The clip is polled once per frame; if nothing is playing, the loop ends at once.
        while (mAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        // The callback receives mDoorState as it is at the end of the clip, and it is cleared so
        // it fires only once.
        if (OnDoorAnimOverCallBackOnce != null)
        {
            OnDoorAnimOverCallBackOnce(mDoorState);
            OnDoorAnimOverCallBackOnce = null;
        }

    }
}
