/*
 * Popup that shows recordStateModel's current and maximum stars in its progress bar on Start. It
 * listens to the common name-button signal and closes only on the name ClosePopup.
 */
using UnityEngine;
using TabTale;
using strange.extensions.signal.impl;
using System.Collections.Generic;
public class StarNotEnoughPopupControl : CCPopupView {

    [SerializeField]
    private ProgressBarControl progressbar;

    private static Dictionary<string, int> bjx;

    protected override void AddListeners()
    {
        base.AddListeners();
        // Added and removed through the base hooks, so the popup stops reacting once its listeners
        // are removed.
        nameButtonSignal.AddListener(OnButtonClick);
    }
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        nameButtonSignal.RemoveListener(OnButtonClick);
    }

    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal{ get; set;}

    [Inject]
    public TabTale.Zenmenia.GameRecordStateModel recordStateModel{ get; set;}

    protected override void Start()
    {
        base.Start ();
        progressbar.updateStatus (recordStateModel.currentStar , recordStateModel.maxStar);
    }

    private void OnButtonClick(string name)
    {
        switch (name)
        {
            case "ClosePopup":
                ClosePopup();
                // Set after ClosePopup() returns; all other names are ignored.
                this.ClosePopupByCloseBtn = true;
                break;
            default:
                break;
        }
    }
}
