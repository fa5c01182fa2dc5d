/*
 * Slides an NPC dialog panel in from local x 1053 to 0, then grows the text frame from zero with
 * an elastic ease. About 1.4 s after ShowDialog it fires the one-shot OnShowDialogOver. HideDialog
 * shrinks the frame and then slides the panel back to 1053. initDialog runs before base
 * registration so the child references exist from the start.
 */
using UnityEngine;
using System.Collections;
using System;
using CCUtility;
using UnityEngine.UI;
using TabTale;


public class MainSceneGuideDialogControl: GameView {

    GameObject npcImage;
    GameObject DialogFrame;
    Text dialogText;
    public Action OnShowDialogOver;

    protected override void OnRegister()
    {
        initDialog();
        base.OnRegister();
    }

    private void initDialog()
    {
        npcImage = transform.FindChild("npc").gameObject;
        DialogFrame = transform.FindChild("dialoganchor").gameObject;
        dialogText = transform.FindChild("dialoganchor/dialog_frame/dialog_text").GetComponent<Text>();

        // The panel starts off to the side at x 1053, the same spot HideDialog returns it to.
        CCPosition.SetLocal_X(transform, 1053);
    }

    public float ShowDialog(string key)
    {
        // Running tweens are cancelled so that a repeat call in the middle of an animation starts
        // again from a zero-scale frame.
        LeanTween.cancel(DialogFrame);
        LeanTween.cancel(gameObject);
        DialogFrame.transform.localScale = Vector3.zero;
        // The key is shown directly as the dialog text.
        dialogText.text = key;
        StartCoroutine(DialogAnim());
        // The result is the constant 1 whatever the length of the animation, which takes 0.6 + 0.8
        // s.
        return 1f;
    }

    private IEnumerator DialogAnim()
    {
        LeanTween.moveLocalX(gameObject, 0, 0.6f);
        yield return new WaitForSeconds(0.6f);
        LeanTween.scale(DialogFrame, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutElastic);
        yield return new WaitForSeconds(0.8f);

        // The callback runs once and is then cleared, so each ShowDialog needs a fresh assignment.
        if (OnShowDialogOver!=null)
        {
            OnShowDialogOver();
            OnShowDialogOver = null;
        }
    }
    public void HideDialog()
    {
        LeanTween.cancel(DialogFrame);
        // The slide back starts only after the 0.3 s shrink has finished.
        LeanTween.scale(DialogFrame, Vector3.zero, 0.3f).onComplete=delegate {
            LeanTween.cancel(gameObject);
            LeanTween.moveLocalX(gameObject, 1053, 0.3f);
        };
    }
}
