/*
 * Shows a timed tip bubble on the left or right when GameMainController's
 * showOrHideTipDialogSignal carries text. The bubble closes when that signal carries empty text, a
 * finger goes down or the back key is pressed. ShowTipDialogUI picks the side and starts
 * ShowTipDialog, which slides the panel in, pops the text, waits, then reverses and destroys this
 * GameObject. The wait loop, the finger-down callback, the back key and empty text all share
 * timeCount; zeroing it ends the wait on the next frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

public class GameTipDialogUIView : GameView,IBackButtonListener
{
    public GameObject dialogUiParentLeft;
    public GameObject dialogUiParentRight;

    [Inject]
    public GameMainController mainController { get; set; }
    [Inject]
    public BackButtonService backButtonService { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public DownEventSignal downGestureSignal { get; set; }

    GameObject dialogUiParent;
    GameObject textUi;
    float hidePosX;
    float timeCount;
    bool popupIsOpen;
    Coroutine showTipDialogCoro;

    protected override void OnRegister()
    {
        base.OnRegister();
        // Both panels start parked 1100 units off-screen, while the later slide-out uses 1000 for
        // the chosen side.
        dialogUiParentLeft.transform.localPosition = Vector3.left * 1100;
        dialogUiParentRight.transform.localPosition = Vector3.right * 1100;
        mainController.showOrHideTipDialogSignal.AddListener(ShowTipDialogUI);
        this.SubscribeToBackButtonEvent();

    }

    protected override void OnUnRegister()
    {
        mainController.showOrHideTipDialogSignal.RemoveListener(ShowTipDialogUI);
        this.UnSubscribeFromBackButtonEvent();
        base.OnUnRegister();
    }

    public void ShowTipDialogUI(string pText, int pIndex)
    {
        if (String.IsNullOrEmpty(pText))
        {
            // Null or empty text closes an open bubble by ending the coroutine's wait loop; it
            // never starts one.
            timeCount = 0;
            return;
        }
        // Only 0 (left) and 1 (right) choose a side; for any other index, dialogUiParent and
        // hidePosX keep their previous values.
        switch (pIndex)
        {
            case 0:
                dialogUiParent = dialogUiParentLeft;
                hidePosX = -1000f;
                break;
            case 1:
                dialogUiParent = dialogUiParentRight;
                hidePosX = 1000f;
                break;
        }
        showTipDialogCoro = StartCoroutine(ShowTipDialog(pText));
    }
    IEnumerator ShowTipDialog(string pText)
    {
        dialogUiParent.transform.localPosition = Vector3.right * hidePosX;
        Text pTextContent = dialogUiParent.GetComponentInChildren<Text>();
        // The Text's parent is the element scaled from zero to one, so the text and its parent pop
        // in together.
        textUi = pTextContent.transform.parent.gameObject;
        textUi.transform.localScale = Vector3.zero;
        pTextContent.text = pText;

        LeanTween.moveLocalX(dialogUiParent, 0, 0.3f);
        yield return new WaitForSeconds(0.3f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);
        LeanTween.scale(textUi, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);

        popupIsOpen = true;

        Action<FingerDownEvent> onFingerDown = (FingerDownEvent gesture) =>
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
            timeCount = 0;
            return;
        };
        downGestureSignal.AddOnce(onFingerDown);

        // The bubble stays up for at most 8 seconds. For example, opened at Time.time 10,
        // timeCount is 18. The hand hint shows once timeCount < Time.time + 4, just after 14, and
        // the loop exits at 18.
        timeCount = Time.time + 8f;

        Transform pTip = dialogUiParent.transform.FindNode("TipHandParent", true).GetChild(0);
        bool pTipShowed = false;

        while (timeCount > Time.time)
        {
            if (!pTipShowed && timeCount < Time.time + 4f && pTip != null)
            {
                pTipShowed = true;
                pTip.gameObject.SetActive(true);
            }
            yield return new WaitForEndOfFrame();
        }

        // Removes only the listener added above from the shared signal.
        downGestureSignal.RemoveListener(onFingerDown);
        popupIsOpen = false;

        if (pTip != null)
        {
            pTip.gameObject.SetActive(false);
        }


        LeanTween.scale(textUi, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.3f);
        LeanTween.moveLocalX(dialogUiParent, hidePosX, 0.3f);
        yield return new WaitForSeconds(0.3f);
        // Destroys the view's whole GameObject once the panel has slid out.
        Destroy(gameObject);

    }
    public void SubscribeToBackButtonEvent()
    {
        this.backButtonService.AddListener(this);
    }

    public void UnSubscribeFromBackButtonEvent()
    {
        this.backButtonService.RemoveListener(this);
    }

    /// <summary>
    /// Back key closes the bubble through the same timer; reported handled only when a bubble is
    /// open.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        timeCount = 0;
        return popupIsOpen;
    }
}
