/*
 * Drives the main map UI: the door and its enter button, the star progress bar, the guide touch
 * marker, the main menu buttons and the level-select "enter panel". Registration sets up the door
 * state and signal listeners; Start loads the star data, resets the UI and hides the main buttons
 * until the guide ends. ShowEnterPanel runs a coroutine that darkens the screen, moves the
 * progress bar to its activity position and animates the level buttons in; HideEnterScenePanel
 * reverses this. showGetStar turns newly completed scenes into star animations, and each finished
 * star raises gameData.mCurGetStarNum. Several one-shot Action fields are called and cleared when
 * their animation ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CCUtility;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;


public class MainSceneUIControl : GameView
{
    private string starprefabsName = "UIPrefabs/MapStar";
    public GameObject mEnterScenePanel;
    public ProgressBarControl mainProgressBar;
    public SceneEnterBtnControl[] mLoadLevelButtons;
    public Image mMask;
    public Image mModelMask;
    public GameObject mButtonsPanel;
    public GameObject mBackButton;
  
    private bool isshowenterPanel;
    [SerializeField]
    private MainSceneDoorControl mDoorControl;
    [SerializeField]
    private GameObject EnterStageBut;
    [SerializeField]
    private GameObject EnterStageGrayBut;
    [SerializeField]
    private Text characterName;
    [SerializeField]
    private GameObject enterPanelBgForBack;

    [SerializeField]
    private GameObject guideTouchImage;
   
    public ArrowAnimControl selectRoleArrow;
   
    public Action OnShowMaskAnim;
    public Action OnEnterPanelAnimOverCallbackOnce;
    public Action OnStarAnimOverCallback;

    [SerializeField]
    private GameObject doorOpenEffect;

    [SerializeField]
    GameObject[] mainButtons;

    public GameObject particleEffect;

    public bool needshowMaskAnim;
    public Action OnProgressBarBackCallBack;

    /// <summary>
    /// There are two progress-bar spots: the main-map spot and a higher activity spot used while
    /// the enter panel is open.
    /// </summary>
    Vector3 progressBarMainPos = new Vector3(-388, 226, 0);
    Vector3 progressBarActivityPos = new Vector3(20, 311, 0);
   
    [Inject]
    public EnterSceneBtnEnableSignal mBtnEnableSignal { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GameMainController mainCtrl { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    [Inject]
    public CloseOrOpenDoor closeDoorControl { get; set; }
    [Inject]
    public GamePluginManager plguinManager { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public ProgressBarSignal mProgressBarSignal { get; set; }

    public MainSceneDoorControl DoorControl { get { return mDoorControl; } }
  
    /// <summary>
    /// Only the setter has side effects. True hides the guide marker and the role arrow and
    /// dispatches false on the crew sound signal; false shows the arrow and dispatches true.
    /// OnRegister writes the backing field directly to skip them.
    /// </summary>
    public bool IsShowEnterPanel
    {
        get { return isshowenterPanel; }
        set
        {
            isshowenterPanel = value;
            if (isshowenterPanel)
            { 
                ShowOrHideGuide(false, Vector3.zero);
                ShowSelectRoleArrow(false);
                
                gameData.mCrewsSoundSignal.Dispatch(false);
            }
            else
            {
                ShowSelectRoleArrow(true);
                gameData.mCrewsSoundSignal.Dispatch(true);
            }
        }


    }
    private void ShowSelectRoleArrow(bool show)
    {
        // Once the current stars reach the maximum, the arrow stays hidden whatever show asks for.
        if (recordStateModel.currentStar >= recordStateModel.maxStar) {
            selectRoleArrow.gameObject.SetActive(false);
            return;
        }
        if (show)
        {
            selectRoleArrow.gameObject.SetActive(true);
            // The arrow pops from zero to full scale in 0.2 s.
            selectRoleArrow.transform.localScale = Vector3.zero;
            LeanTween.scale(selectRoleArrow.gameObject, Vector3.one, 0.2f);
        }
        else
        {
            selectRoleArrow.gameObject.SetActive(false);
        }
    }
    private void OnProgressbarChange(int precent)
    {
        
        // The full-bar animation plays only while the enter panel is open, so 100 percent with the
        // panel closed turns it off.
        if (precent >= 100 && IsShowEnterPanel)
        {
            mainProgressBar.ShowFullAnim(true);
        }
        else
        {
            mainProgressBar.ShowFullAnim(false);
        }
        
    }


    protected override void OnRegister()
    {
        base.OnRegister();
        InitDoorState();
        closeDoorControl.AddListener(ControlDoor);
        // AddOnce lets the reveal run at most once per registration; OnUnRegister removes it if it
        // never fired.
        gameData.mGuideFinishSignal.AddOnce(UpdateMainbuttons);
        mProgressBarSignal.AddListener(OnProgressbarChange);

        isshowenterPanel = false;
  
        
    }




    protected override void OnUnRegister()
    {
        base.OnUnRegister();
        closeDoorControl.RemoveListener(ControlDoor);
        gameData.mGuideFinishSignal.RemoveListener(UpdateMainbuttons);
        mProgressBarSignal.RemoveListener(OnProgressbarChange);
        // On unregister the displayed star count is reset to the stored currentStar.
        UpdateStar();
    }

    private void UpdateMainbuttons()
    {
        foreach (GameObject btn in mainButtons) {
            if (btn == null) { continue; }
            // Buttons that are already visible are skipped, so only the ones hidden by
            // InitMainButtons are revealed.
            if (btn.activeSelf) { continue; }
            switch (btn.name) { 
                // These two named buttons slide up with an elastic ease (from -22 to 22 and from
                // -150 to 50). Every other button pops in from zero scale and gets a particle
                // child.
                case "Button - ForParent":
                    btn.SetActive(true);
                    CCPosition.SetLocal_Y(btn.transform, -22);
                    LeanTween.moveLocalY(btn, 22, 1f).setEase(LeanTweenType.easeOutElastic);
                    break;
                case "ButtonMoreApps":
                    btn.SetActive(true);
                    CCPosition.SetLocal_Y(btn.transform, -150 );
                    LeanTween.moveLocalY(btn, 50, 1f).setEase(LeanTweenType.easeOutElastic);
                    break;
                default:
                    btn.transform.localScale = Vector3.zero;
                    btn.SetActive(true);

                    LeanTween.scale(btn, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic);
                    GameObject effect=CCTool.AddChild(btn, Resources.Load("particle_buttonEffect") as GameObject);
                    effect.transform.localScale = new Vector3(120, 120, 0);
                    break;
            }
        }

    }

    /// <summary>
    /// Uses the first main button only, and returns early when the array is null or empty. The
    /// spawned effect becomes a sibling of the button, on the button's layer and at its position.
    /// </summary>
    public void ShowRankButton() {
        if (mainButtons == null || mainButtons.Length <= 0) { return; }
        mainButtons[0].transform.localScale = Vector3.zero;
        mainButtons[0].SetActive(true);
        LeanTween.scale(mainButtons[0], Vector3.one, 0.3f).setEase( LeanTweenType.easeOutElastic);
        GameObject effect = Instantiate(particleEffect);
        effect.transform.SetParent(mainButtons[0].transform.parent);
        effect.layer = mainButtons[0].layer;
        effect.transform.localScale = Vector3.one * 200;
        effect.transform.position = mainButtons[0].transform.position;
    }

    private void InitMainButtons()
    {
        // While the guide is unfinished, all main buttons start hidden; UpdateMainbuttons brings
        // them back on the guide-finish signal.
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            foreach (GameObject btn in mainButtons) { 
                btn.SetActive(false);
            }
        }
    }

    public void ControlDoor(bool open)
    {
        if (open)
        {
            // If the door is already in NeesShowAnim, the opening is not replayed, but the star
            // counts below are still raised to the maximum.
            if (mDoorControl.mDoorState != DoorState.NeesShowAnim)
            {
                ShowDoorAnim();
            }

            // Opening the door sets both the stored and the displayed star count to maxStar, so
            // the unlock condition counts as met.
            recordStateModel.currentStar = recordStateModel.maxStar;
            gameData.mCurGetStarNum = recordStateModel.maxStar;
        }
        else
        {
            // Closing plays the closed pose, marks the door closed and swaps in the gray enter
            // button.
            mDoorControl.mDoorState = DoorState.CloseState;
            mDoorControl.PlayDoorAnim();
            gameData.DoorIsOpen = false;
            EnterStageBut.SetActive(false);
            EnterStageGrayBut.SetActive(true);
        }
    }

    //播放开门动画
    public void ShowDoorAnim()
    {

        // The state is set before PlayDoorAnim so the coroutine picks openAnim. The button reveal
        // does not wait for the door clip: it starts when the gray button has shrunk for 0.2 s.
        mDoorControl.mDoorState = DoorState.NeesShowAnim;
        gameData.DoorIsOpen = true;
        mDoorControl.PlayDoorAnim();

        LeanTween.scale(EnterStageGrayBut, Vector3.zero, 0.2f).onComplete = delegate {
            OndoorOverCallback(DoorState.NeesShowAnim);
        };

    }
    //开门动画播放完成回调
    public void OndoorOverCallback(DoorState state)
    {
        // Any state other than NeesShowAnim is ignored.
        if (state != DoorState.NeesShowAnim) { return; }

        EnterStageBut.SetActive(true);
        EnterStageGrayBut.SetActive(false);

        if (gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            plguinManager.LogEvent("Show_Scene_Play_Button_Impression_After_1st");
        }
        EnterStageBut.transform.localScale = Vector3.zero;
        soundManager.PlaySound(new List<string>() { "sound_mesh_particle_effect" }, SoundLayer.Main, false);
        // After a 0.5 s delay the button grows for 0.8 s. It then gets a particle burst, starts
        // pulsing between 1.0 and 1.1 scale, and the burst is destroyed 0.5 s later.
        LeanTween.scale(EnterStageBut, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(0.5f).onComplete= delegate {
            GameObject effect = CCTool.AddChild(EnterStageBut.gameObject, doorOpenEffect) as GameObject;
            ParticleSystem particle = effect.GetComponent<ParticleSystem>();
            particle.Play();

            LeanTween.scale(EnterStageBut, Vector3.one * 1.1f, 0.8f).setLoopPingPong();
            if (effect != null)
            {
                StartCoroutine(delayDoSomething(0.5f, delegate
                {
                        Destroy(effect);
                    }));
            }
        };


    }

    /// <summary>
    /// Waits the given number of scaled-time seconds, then runs the action.
    /// </summary>
    IEnumerator delayDoSomething(float time,Action action) {
        yield return new WaitForSeconds(time);
        action();
    }
    //设置门的状态和按钮
    private void InitDoorState()
    {


        // DoorIsOpen is recomputed from CanEnterDoor at each registration. Open shows the pulsing
        // enter button; closed shows the gray one.
        gameData.DoorIsOpen = gameData.CanEnterDoor;

        DoorState state = gameData.DoorIsOpen ? (DoorState.OpenState) : (DoorState.CloseState);
        mDoorControl.mDoorState = state;
        // The scale is reset to one before any pulse starts, so the pulse always begins at normal
        // size.
        EnterStageBut.transform.localScale = Vector3.one;

        if (gameData.DoorIsOpen)
        {
            LeanTween.scale(EnterStageBut, Vector3.one * 1.1f, 0.8f).setLoopPingPong();
            if (gameData.isGuideOver(recordStateModel.curGuideIndex))
            {
                plguinManager.LogEvent("Show_Scene_Play_Button_Impression_After_1st");
            }
        }

        EnterStageBut.SetActive(gameData.DoorIsOpen);
        EnterStageGrayBut.SetActive(!gameData.DoorIsOpen);
      
    }

    //初始化当前星级数据
    private void initRecordData()
    {

        // The current stars are clamped to the maximum: 5 with a maximum of 3 becomes 3.
        recordStateModel.currentStar = Mathf.Min(recordStateModel.currentStar, recordStateModel.maxStar);
        GameData.MaxStarNum = recordStateModel.maxStar;

        // The displayed count is seeded only once per GameData, while haveInitOnenterScene is
        // still false; later visits keep the count that the star animations have raised.
        if (!gameData.haveInitOnenterScene)
        {
            gameData.mCurGetStarNum = recordStateModel.currentStar;
            gameData.haveInitOnenterScene = true;
        }

        // Owning the UltimateDance product forces the stars to the maximum and the door state to
        // the open pose.
        bool courectStar = StoreData.Instance.IsPurchased(GameProductID.UltimateDance);
        if (courectStar)
        {
            recordStateModel.currentStar = recordStateModel.maxStar;
            gameData.mCurGetStarNum = recordStateModel.currentStar;
            mDoorControl.mDoorState = DoorState.OpenState;
        }

    }
    //初始化界面
    private void InitUI()
    {
        initRecordData();
        mMask.gameObject.SetActive(false);
        mModelMask.gameObject.SetActive(false);
        mBackButton.SetActive(false);
        mMask.color = new Color(0, 0, 0, 0);
        guideTouchImage.SetActive(false);
        foreach (SceneEnterBtnControl tempc in mLoadLevelButtons)
        {
            tempc.InitUI();
            tempc.showChildren(false);
        }
        // The model mask is faded through its material's "_Color" when it has a material, and
        // through the Image color otherwise; SetAlpha and ShowMask follow the same split.
        if (mModelMask.material != null)
        {
            mModelMask.material.SetColor("_Color", new Color(0, 0, 0, 0));
        }
        else
        {
            mModelMask.color = new Color(0, 0, 0, 0);
        }
      

        enterPanelBgForBack.SetActive(false);

        if (characterName != null)
        {
            characterName.text = gameData.curCharacterName;
        }

  
    }
    protected override void Start()
    {
        base.Start();
        InitUI();
        // The bar gets the current percentage and returns to the main-map spot.
        mainProgressBar.setProgressPrecent(gameData.GetProressPrecent());
        mainProgressBar.transform.localPosition = progressBarMainPos;
        InitMainButtons();
        ShowSelectRoleArrow(true);
    }
    //播放进场动画
    public void ShowEnterPanel(bool showMask = true)
    {
        // This guard stops a second entry sequence from starting while the panel is already open.
        if (IsShowEnterPanel) { return; }
        ShowOrHideGuide(false, Vector3.zero);

        needshowMaskAnim = showMask;
        // The coroutine is started by name so that HideEnterScenePanel can stop it with
        // StopCoroutine by string.
        StartCoroutine("enterPanelAnim");
      
    }
    //显示进场面板，不播放动画
    public void ShowEnterPanelwithOutAnim()
    {
        if (IsShowEnterPanel) { return; }
        IsShowEnterPanel = true;
        gameData.ChangeMainSceneIdSignal.Dispatch(GameSceneID.Activity_Selection);
        enterPanelBgForBack.SetActive(true);
        mMask.gameObject.SetActive(true);
        mModelMask.gameObject.SetActive(true);
        mMask.color =new Color(0, 0, 0, 0.47058824f) ;
        mModelMask.color = new Color(0, 0, 0, 0.60784316f);
        mBackButton.SetActive(true);
        mButtonsPanel.SetActive(true);
        foreach (SceneEnterBtnControl tempc in mLoadLevelButtons)
        {
            tempc.InitUI();
            tempc.showChildren(true);
        }
        // This skips the appear and unlock animations and goes straight to awarding stars.
        StartCoroutine(showGetStar());
    }

    //显示遮罩
    public void ShowMask()
    {
        mMask.gameObject.SetActive(true);
        enterPanelBgForBack.SetActive(true);
        mModelMask.gameObject.SetActive(true);
        if (mModelMask.material != null)
        {
            mModelMask.material.SetColor("_Color", new Color(0, 0, 0, 0.8156863f));
        }
        else
        {
            mModelMask.color = new Color(0, 0, 0, 0.8156863f);
        }
        mainProgressBar.transform.localPosition = progressBarActivityPos;
    }

    public IEnumerator showGetStar()
    {
        // Touch stays off until the scene transition ends and all stars have been started; it is
        // turned back on at the end.
        mainCtrl.SetTouchEnable(false);
        while (!mainCtrl.SceneTranstionFinished) {
            yield return new WaitForEndOfFrame();
        }

        // When the door is still closed, the stars are at the maximum and the guide is over, this
        // counts how often the unlocked state was shown. The count is stored under
        // "ShowUnlockedTimes": first 1, then the previous value plus 1, so a stored 2 logs 3.
        if (!gameData.DoorIsOpen && recordStateModel.currentStar >= recordStateModel.maxStar && mainCtrl.GuideOver)
        {
            int num = 1;
            if (!recordStateModel.HasKey("ShowUnlockedTimes"))
            {
                recordStateModel.SetData("ShowUnlockedTimes", 1);
            }
            else {
                num = recordStateModel.GetInt("ShowUnlockedTimes") + 1;
                recordStateModel.SetData("ShowUnlockedTimes", num);
            }
            plguinManager.LogEvent("Show_Scene_Unlocked_After_1st_Time_Flow", "Count", num.ToString());

            
        }
        // A copy is taken before the clear below, so the star loop further down still knows which
        // scenes were completed.
        List<GameSceneID> completeSceneTemp = new List<GameSceneID>(gameData.CompleteSceneData);
        // Each completed scene is logged once the guide is over, and added to haveCompleteData
        // with no duplicates.
        foreach (GameSceneID id in gameData.CompleteSceneData){
            if (gameData.isGuideOver(recordStateModel.curGuideIndex))
            {
                plguinManager.LogEvent("Show_Scene_Progress_After_1st_Time_Flow", recordStateModel.currentStar.ToString(), plguinManager.GetFlurryStringBySceneId(id));
            }
            if (!gameData.haveCompleteData.Contains(id))
            {
                gameData.haveCompleteData.Add(id);
            }
        }
        gameData.CompleteSceneData.Clear();
   
        yield return new WaitForSeconds(0.2f);


        // The "startitle" child of the progress bar is where the stars fly to.
        Transform endPos = mainProgressBar.transform.FindChild("startitle");
       

        for (int i = 0; i < mLoadLevelButtons.Length;i++ )
        {
            // Each button whose scene was completed plays its star animation, 0.3 s apart.
            // onStarAnimOver is set as that button's completion callback.
            if (completeSceneTemp.Contains(mLoadLevelButtons[i].targetSceneId))
            {
                mLoadLevelButtons[i].OnCompleteStarAnimOverCallBackOnce = onStarAnimOver;
                mLoadLevelButtons[i].ShowCompleteStar(true, endPos);
                yield return new WaitForSeconds(0.3f);
            }
        }

        // The one-shot callback waits 1.3 s after the last star was started, so it runs after
        // those animations rather than at once.
        if (OnStarAnimOverCallback != null)
        {
            yield return new WaitForSeconds(1.3f);
            OnStarAnimOverCallback();
            OnStarAnimOverCallback = null;
        }
        mainCtrl.SetTouchEnable(true);
    }

    //设置引导引导界面
    public void ShowOrHideGuide(bool show, Vector3 pos)
    {
        // The position is set even when hiding; callers that hide pass Vector3.zero.
        guideTouchImage.SetActive(show);
        guideTouchImage.transform.localPosition = pos;
    }

  
    //获得星星后刚显示动画完成的回调函数
    void onStarAnimOver(GameSceneID id)
    {
        gameData.CompleteSceneData.Remove(id);
        //每完成一个星星动画增加一个
        gameData.mCurGetStarNum++;

        // && binds tighter than ||: the back button pulses when the count reaches exactly 3, or
        // when it reaches 1 while the guide is still running.
        if (gameData.mCurGetStarNum == 3 || !gameData.isGuideOver(recordStateModel.curGuideIndex) && gameData.mCurGetStarNum==1) {
            LeanTween.scale(mBackButton, Vector3.one * 1.1f, 0.8f).setLoopPingPong();
        }
     
        // The progress bar is refreshed after each star, so it grows one step per finished
        // animation.
        mainProgressBar.UpdateProgeress();
        soundManager.PlaySound(new List<string>() { "1.03" }, SoundLayer.Main, false);
    }

    private void UpdateStar()
    {
        // The displayed count goes back to the stored currentStar, which drops any increments that
        // were only for display.
        gameData.mCurGetStarNum = recordStateModel.currentStar;
       
    }

    //进场动画
    private IEnumerator enterPanelAnim()
    {

        mainCtrl.SetTouchEnable(false);
        // Going through the property runs its side effects: the guide marker and arrow hide and
        // crew sound is turned off.
        IsShowEnterPanel = true;
        gameData.ChangeMainSceneIdSignal.Dispatch(GameSceneID.Activity_Selection);
        if (needshowMaskAnim)
        {
            mMask.gameObject.SetActive(true);
            enterPanelBgForBack.SetActive(true);
            mModelMask.gameObject.SetActive(true);
            // Pending bar tweens, such as a move back from HideEnterScenePanel, are cancelled so
            // the two moves do not fight.
            LeanTween.cancel(mainProgressBar.gameObject);
            LeanTween.moveLocal(mainProgressBar.gameObject, progressBarActivityPos, 0.6f).setEase(LeanTweenType.easeOutQuad);

            yield return new WaitForSeconds(0.2f);
          
            // After 0.2 s the model mask fades from clear to dark over 0.2 s, through SetAlpha on
            // the material or through the Image alpha.
            if (mModelMask.material != null)
            {
                LeanTween.value(gameObject, SetAlpha, 0, 0.8156863f, 0.2f);
            }
            else
            {
                LeanTween.alpha(mModelMask.GetComponent<RectTransform>(), 0.8156863f, 0.2f);
            }
            // OnShowMaskAnim fires only when the mask animation runs; otherwise it stays set.
            if (OnShowMaskAnim!=null)
            {
                OnShowMaskAnim();
                OnShowMaskAnim = null;
            }
          
            yield return new WaitForSeconds(0.4f);
        }

        mainProgressBar.ShowFullAnim(true);

        // The back button shows only after the guide. It pops in over 0.2 s and, with 3 or more
        // stars, then pulses after a 0.2 s delay.
        if (mainCtrl.GuideOver) { 
            mBackButton.SetActive(true);
            mBackButton.transform.localScale = Vector3.zero;
            LeanTween.cancel( mBackButton);
            LeanTween.scale(mBackButton, Vector3.one, 0.2f).setEase( LeanTweenType.easeOutBack);
            if (gameData.mCurGetStarNum >= 3) {

                LeanTween.scale(mBackButton, Vector3.one * 1.1f, 0.8f).setLoopPingPong().setDelay(0.2f);
            }
        }
        


        mButtonsPanel.SetActive(true);
        foreach (SceneEnterBtnControl tempc in mLoadLevelButtons)
        {
            tempc.InitUI();
            tempc.showChildren(false);
        }

        // The level buttons are turned off through the signal while they animate, and turned back
        // on at the end.
        mBtnEnableSignal.Dispatch(false);

        // One frame passes after the panel is activated and the buttons are reset, before the
        // appear animations start.
        yield return new WaitForEndOfFrame();

      
        foreach (SceneEnterBtnControl tempc in mLoadLevelButtons)
        {
            // The appear animations start 0.15 s apart and are not waited for.
            StartCoroutine( tempc.ShowAppearAnim());
            yield return new WaitForSeconds(0.15f);
        }


        foreach (SceneEnterBtnControl tempc in mLoadLevelButtons)
        {
           // ShowUnLockAnim returns a duration in seconds, so the unlock animations play one after
           // another.
           yield return new WaitForSeconds(tempc.ShowUnLockAnim());
        }

        if (OnEnterPanelAnimOverCallbackOnce!=null)
        {
            OnEnterPanelAnimOverCallbackOnce();
            OnEnterPanelAnimOverCallbackOnce = null;

        }
        mBtnEnableSignal.Dispatch(true);
        mainCtrl.SetTouchEnable(true);

        
    }

    /// <summary>
    /// Called by LeanTween.value with each interpolated alpha, and writes black with that alpha to
    /// the material's "_Color".
    /// </summary>
    void SetAlpha(float value)
    {
        mModelMask.material.SetColor("_Color", new Color(0, 0, 0, value)); 
    }

    //隐藏出场场面板
    public void HideEnterScenePanel()
    {
        // The entry sequence is stopped if it is still running. InitUI below then runs
        // initRecordData again and resets the masks, back button and level buttons.
        StopCoroutine("enterPanelAnim");
        UpdateStar();
        mainProgressBar.ShowFullAnim(false);

        InitUI();
        mButtonsPanel.SetActive(false);
        LeanTween.cancel(mainProgressBar.gameObject);
        // The bar slides back to the main-map spot over 0.6 s, then OnProgressBarBackCallBack runs
        // once and is cleared.
        LeanTween.moveLocal(mainProgressBar.gameObject, progressBarMainPos, 0.6f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate {
            if (OnProgressBarBackCallBack != null)
            {
                OnProgressBarBackCallBack();
                OnProgressBarBackCallBack = null;
            }
        };
    }
   
}
