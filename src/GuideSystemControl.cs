/*
 * Shows the tutorial step chosen by recordStateModel.curGuideIndex. It looks up that step's
 * GuideInfo, places the guide hand and mirrors it by guideDir, then turns the black mask and click
 * target on or off. The hand appears either at once or when the dialog's one-shot OnShowDialogOver
 * fires after its show animation. When the shared name-button signal reports "guidebut", the guide
 * UI is hidden and OnTargetBtnTouch runs. OnRegister must run before ShowGuide, because it caches
 * the hand's children and their rest pose.
 */
using System;
using UnityEngine;
using strange.extensions.command.impl;
using TabTale;
using TabTale.Zenmenia;




public class GuideSystemControl : GameView
{
    //引导用黑色遮罩
    [SerializeField]
    private GameObject mask;
    //对话框
    [SerializeField]
    private MainSceneGuideDialogControl guideDialog;

    [SerializeField]
    private GameObject GuideHand;

    [SerializeField]
    private RectTransform guideTouchTarget;

    //点击对象互动和相应组件
    private GameObject halo;
    //点击引导
    private Transform GuideImage;
    private Vector3 recordPos;
    private Vector3 recordScale;

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }
    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }
    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    //点击引导按钮后触发所记录的事件
    public Action OnTargetBtnTouch;

    protected override void OnRegister()
    {
        base.OnRegister();
        nameButtonSignal.AddListener(OnButtonClick);

        GuideHand.SetActive(false);
        // halo, hand and clicktarget are children of GuideHand, looked up by name; clickTarget is
        // later switched together with the mask.
        halo = GuideHand.transform.FindChild("halo").gameObject;
        GuideImage = GuideHand.transform.FindChild("hand");
        clickTarget = GuideHand.transform.FindChild("clicktarget").gameObject ;

        if (GuideImage != null)
        {
            // The rest pose is stored once so that ShowGuide always mirrors from the original
            // values. With recordScale.x = 1, guideDir -1 gives -1 and a later guideDir 1 gives 1
            // again, instead of compounding the flips.
            recordPos = GuideImage.localPosition;
            recordScale = GuideImage.localScale;
        }

        // The halo pulses back and forth between 0.8 and 1.1 scale, 0.5 s per leg, for as long as
        // the object lives.
        halo.transform.localScale = Vector3.one * 0.8f;
        LeanTween.scale(halo, Vector3.one * 1.1f, 0.5f).setLoopPingPong();
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
        nameButtonSignal.RemoveListener(OnButtonClick);
    }

    private void OnButtonClick(string btnname)
    {
        switch (btnname)
        {
            case "guidebut":
                HideGuideUi();
                // The callback is not cleared here, so it runs on every "guidebut" press until
                // someone replaces it.
                if (OnTargetBtnTouch != null) { OnTargetBtnTouch(); }
                break;
        }
    }

    public GameObject MaskUI
    {
        get { return this.mask; }
    }
    
    public void ShowGuide()
    {
        Debug.LogWarning("-----------" + recordStateModel.curGuideIndex);
        GuideInfo guide = gameData.GetGuideInfoByIndex(recordStateModel.curGuideIndex);
        // The finish signal goes out when the last step (GuideNum - 1) is shown, and this happens
        // before the null check, so it fires even when that index has no GuideInfo.
        if (recordStateModel.curGuideIndex == gameData.GuideNum - 1) { gameData.mGuideFinishSignal.Dispatch(); }
        if (guide == null)
        {
            return;
        }
        // Steps 2, 5 and 6 are placed relative to the screen through the Camera_UI2 camera; all
        // other steps use the configured GuidePositon.
        if (recordStateModel.curGuideIndex==2 || recordStateModel.curGuideIndex==5 || recordStateModel.curGuideIndex==6 )
        {
            
            GameObject CameraUI = GameObject.Find("Camera_UI2");
            Camera cam = CameraUI.GetComponent<Camera>();
            if (recordStateModel.curGuideIndex != 5)
            {
                // The top-right screen corner is converted to world space, then moved 0.77 units
                // left and down so the hand sits inside the screen.
                Vector3 worldPos = cam.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)) + new Vector3(-0.77f, -0.77f, 0);
                GuideHand.transform.position = worldPos;
            }
            else
            {
                // For step 5 the hand goes to the right edge at half screen height, moved 0.77
                // units left.
                Vector3 worldPos = cam.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height /2)) + new Vector3(-0.77f, 0, 0);
                GuideHand.transform.position = worldPos;
            }
        }
        else
        {
            GuideHand.transform.localPosition = guide.GuidePositon;
        }
        // guideDir multiplies only x: 1 keeps the stored pose and -1 mirrors the hand horizontally
        // around its parent.
        GuideImage.localPosition = new Vector3(recordPos.x * guide.guideDir, recordPos.y, recordPos.z);
        GuideImage.localScale = new Vector3(recordScale.x * guide.guideDir, recordScale.y, recordScale.z);
        // Step 5 shows neither the dialog nor the hand here, so the hand keeps whatever active
        // state it already had.
        if (recordStateModel.curGuideIndex != 5)
        {
            if (guide.needShowDialog)
            {
                // Assigning the delegate replaces any earlier one; the dialog calls it once after
                // its grow animation and then clears it.
                guideDialog.OnShowDialogOver = delegate
                {
                    SetGuideHandAble(true);
                };
                guideDialog.ShowDialog(guide.diaologTextKey);
            }
            else
            {
                SetGuideHandAble(true);
            }
        }
       
        if (guide.needShowMask)
        {
            mask.SetActive(true);
            clickTarget.SetActive(true);
            
        }
        else
        {
            mask.SetActive(false);
            clickTarget.SetActive(false);
        }

    }

    public void SetGuideHandAble(bool enable)
    {
        GuideHand.SetActive(enable);
        // Step 2 never shows the hand when it is enabled: it is switched on and then straight off
        // again. Disabling works the same for every step.
        if (enable && recordStateModel.curGuideIndex == 2)
        {
            GuideHand.SetActive(false);
        }
    }

    public void HideGuideUi()
    {
        SetGuideHandAble( false);
        guideDialog.HideDialog();
    }

    /// <summary>
    /// Assigned in OnRegister from the "clicktarget" child.
    /// </summary>
    private GameObject clickTarget;


}
