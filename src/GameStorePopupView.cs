/*
 * Animates a store popup in when it registers and out when StorePopupCloseSignal fires. Once the
 * exit tween ends, it releases the scene lock mask and closes the AppModalView on the same object.
 * Both tweens take 0.5s and ignore time scale, so they also run while the game is paused.
 */
using strange.extensions.context.api;
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Publishing;
using strange.extensions.signal.impl;
using TabTale.Zenmenia;



public class GameStorePopupView : GameView
{
    [Inject]
    public StorePopupCloseSignal storePopupCloseSignal { get; set; }

    [Inject]
    public GameSceneLockMaskSignal lockMaskSignal { get; set; }

    public GameObject scaleParent;

    public GameObject grayBg;

    protected override void OnRegister()
    {
        base.OnRegister();
        storePopupCloseSignal.AddListener(popupViewDisAppear);
        popupViewAppear();
    }

    protected override void OnUnRegister()
    {
        storePopupCloseSignal.RemoveListener(popupViewDisAppear);
        Resources.UnloadUnusedAssets();
        base.OnUnRegister();
    }

    private void popupViewAppear()
    {
        // Collapsing to zero first makes the tween grow from nothing, and easeOutBack overshoots
        // slightly before settling at full size.
        scaleParent.transform.localScale = Vector3.zero;
        LeanTween.scale(scaleParent, Vector3.one, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
    }

    public void popupViewDisAppear()
    {
        grayBg.GetComponent<Image>().color = Color.clear;
        LeanTween.scale(scaleParent, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(popupDisappear);
    }

    private void popupDisappear()
    {
        // Stops listening before the modal closes, so a later close signal cannot start the exit
        // tween again on a popup that is already closing.
        storePopupCloseSignal.RemoveListener(popupViewDisAppear);
        lockMaskSignal.Dispatch(false);
        GetComponent<AppModalView>().Close();

    }
}
