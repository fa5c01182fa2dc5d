/*
 * Runs the map scene. Start plays the map music, measures the horizontal range from two top-left
 * markers, fills the star bar and rank texts, and starts MapEnterMove. That coroutine waits for
 * the scene transition, slides the map across, lights the stars of visited scenes and flies any
 * pending screenshot to its target; only then does it enable drag and the map buttons. Drag
 * gestures move mFingerGestureTrans within the same range, and a scene-ID signal zooms createPos
 * toward a location before dispatching the level load. mainCtrl.isCanDrag is the shared gate:
 * drag, back-button events and the rate-us prompt act only while it is true.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TabTale;
using System;
using TabTale.Zenmenia;
using System.Collections.Generic;

public class GameImageMapSceneManager : GameView
{
    [Inject]
    public DragGestureSignal dragGestureSignal { get; set; }
    [Inject]
    public GameMainController mainCtrl { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public CanClickButtonSignal canClickButtonSignal { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    /// <summary>
    /// Never reassigned here; every analytics call in this class reports it.
    /// </summary>
    private GameSceneID mCurSceneId = GameSceneID.Map;
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public GameLoadLevelSignal loadlevelSignal { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public GameMainController gameMainController { get; set; }
    [Inject]
    public GameLoadMyStatusSignal loadMyStatusSignal { get; set; }
    [Inject]
    public SendGameSceneIdSignal sendIdSignal { get; set; }
    [Inject]
    public MapStarFlyFinishSignal starFinish { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public GameShowRateUsSignal gameShowRateUsSignal { get; set; }
    [Inject]
    public CloseRankAndVideoSignal closeRankAndVideoSignal { get; set; }
    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }
    [Inject]
    public SetButtonStateSignal setButtonStateSignal { get; set; }
    [Inject]
    public RankAttenuationSignal rankAttenuationSignal { get; set; }
    [Inject]
    public GamePlayerDressController dressController { get; set; }

    public Transform mFingerGestureTrans = null;
    public Camera uiCamera;
    public GameObject phone;
    public Transform UIMapMiddleTrans;
    public Transform archor;
    public GameObject videoImage;
    public Transform buttonParent;
    /// <summary>
    /// Captured in Start from moveParent; the slide and the drag clamp are both centred on its x.
    /// </summary>
    Vector3 recordPos = Vector3.zero;
    Vector3 startPos = Vector3.zero;
    bool isCanDrag = false;
    int maxWidth = 0;
    /// <summary>
    /// Multiplies each frame's drag delta, so finger movement is scaled down before it moves the
    /// map.
    /// </summary>
    float Speed = .6f;
    float StartX;
    /// <summary>
    /// Mirrors the last value given to SetButtonState, so a drag disables the buttons once instead
    /// of on every update.
    /// </summary>
    bool buttonState = false;
    GameObject pObj = null;
    public Image starProcessImage;
    public Text starText;
    public GameObject[] mapStar;
    public Transform createPos;
    public Transform videoPos;
    public Transform targetPos;
    public Transform videoTarget;
    GameObject star;
    GameObject video;
    string starStr = "";
    private string curCharacterNameString = string.Empty;

    public Image playerIcon;
    public Text fansText;
    public Text rankText;
    public Sprite phoneHead;
    private Sprite oriPhoneHead;
    /// <summary>
    /// Horizontal offset between imageTopLeft and topLeft; its absolute value is the half-width of
    /// the map's movable range.
    /// </summary>
    private float dis;
    public GameObject topLeft;
    public GameObject imageTopLeft;
    public GameObject moveParent;
    public GameObject starEnoughPar;
    private string pId;
    private bool mIsUnlocked = false;
    public Animation starAnima;

    public GameObject mHomeBtnMaskObj;

    protected override void OnRegister()
    {
        base.OnRegister();
		// Each listener added here is removed in OnUnRegister; keep the two lists matched or
		// handlers outlive the view.
		dragGestureSignal.AddListener (ProcessDragGesture);
        sendIdSignal.AddListener(GetSceneId);
        starFinish.AddListener(AddStarCount);
        rankAttenuationSignal.AddListener(rankAttenuation);
        nameButtonSignal.AddListener(ProcessBackButtonEvent);
        gameData.characterNameChangeSingal.AddListener(ProcessCharacterNameChangeEvent);
    }

    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
        }
    }

    void OnApplicationQuit()
    {
        pluginManager.StartAppCloseFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
    }

    /// <summary>
    /// Polls once per frame until the store lock clears, then switches duration tracking; started
    /// by name so StopCoroutine(string) can stop it.
    /// </summary>
    IEnumerator waitSceneUnlock()
    {
        while (StoreData.Instance.IsCurSceneLock == true)
        {
            yield return new WaitForEndOfFrame();
        }
        pluginManager.ChangeCurSceneDurationFlurry();
    }

    protected override void OnUnRegister()
    {
        // While still locked, the unlock watcher is still running, so it is stopped and the
        // duration is closed with the locked flag.
        if (StoreData.Instance.IsCurSceneLock == true)
        {
            StopCoroutine("waitSceneUnlock");
            pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
        }
        else
        {
            pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
        }
        
        sendIdSignal.RemoveListener(GetSceneId);
        dragGestureSignal.RemoveListener(ProcessDragGesture);
        starFinish.RemoveListener(AddStarCount);
        rankAttenuationSignal.RemoveListener(rankAttenuation);
        nameButtonSignal.RemoveListener(ProcessBackButtonEvent);
        gameData.characterNameChangeSingal.RemoveListener(ProcessCharacterNameChangeEvent);
        if (pObj != null)
        {
            Destroy(pObj);
        }
        base.OnUnRegister();
    }

    /// <summary>
    /// Recomputes the rank from the current fans before refreshing both texts, so the rank shown
    /// matches the fans shown.
    /// </summary>
    void rankAttenuation()
    {
        ChangeRank();
        fansText.text = recordStateModel.fansValue.ToString();
        rankText.text = recordStateModel.rankValue.ToString();
    }

    /// <summary>
    /// Resolves the stored avatar path and waits for the download; the callback sets the sprite.
    /// </summary>
    IEnumerator setPlayerIcon()
    {
        string pImagePath = pluginManager.GetTexturePersistentDataPath(pluginManager.characterAvatarImagePath);
        yield return StartCoroutine(pluginManager.ProcessDownloadImage(pImagePath, ProcessImageDownloadFinished));
    }

    private void ProcessImageDownloadFinished(Texture2D pTex)
    {
        if ((pTex != null))
        {
            // The rect covers the whole texture and the pivot is bottom-left; a null texture
            // leaves the current icon untouched.
            playerIcon.sprite = Sprite.Create(pTex, new Rect(0.0f, 0.0f, pTex.width, pTex.height), Vector2.zero);
        }
    }

    void Start()
    {
        soundManager.StopSoundLayer(SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.MapBgMusic, SoundLayer.Music, true);
        // recordPos must be captured before the map is placed, because both range ends are derived
        // from it.
        recordPos = moveParent.transform.position;
        dis = imageTopLeft.transform.position.x - topLeft.transform.position.x;
        SetButtonState(false);
        mainCtrl.isCanDrag = false;
        InitFingerGensture();
        // Places the map at the left end of the range; with recordPos.x 0 and dis -3 it starts at
        // -3, and MapEnterMove later slides it to 3.
        UIMapMiddleTrans.position = new Vector3(recordPos.x - Mathf.Abs(dis), 0, 0);
        

        oriPhoneHead = phone.GetComponent<Image>().sprite;
        // An empty visit list seeds the bar from currentStar, capped by the maxStar stored before
        // SetMaxStar recomputes it below.
        if (gameData.sceneIdList.Count == 0)
        {
            gameData.lastStarCount = recordStateModel.currentStar;
            if (gameData.lastStarCount >= recordStateModel.maxStar)
            {
                gameData.lastStarCount = recordStateModel.maxStar;
            }
        }
        // Closes a gift modal left open, found by its clone name.
        GameObject temp = GameObject.Find("Gift(Clone)");
        if (temp != null)
            temp.GetComponent<AppModalView>().Close();
        // SetMaxStar must run before ChangeRank, which reads maxStar when deciding whether to
        // update lastRank.
        SetMaxStar();
        ChangeRank();
        ShowRankUpPopup();
        StartCoroutine(setPlayerIcon());
        fansText.text = recordStateModel.fansValue.ToString();
        rankText.text = recordStateModel.rankValue.ToString();
        StartCoroutine("MapEnterMove");
    }

    /// <summary>
    /// Dispatches while both flags hold, then clears the rate-us limit data straight away.
    /// </summary>
    void Update()
    {
        if (mainCtrl.isCanDrag && mainCtrl.canShowRateus)
        {
            gameShowRateUsSignal.Dispatch();
            gameData.ClearRateusLimitData();
        }
    }

    /// <summary>
    /// maxStar is 1 only when showTimes is 1, else 3. The count is clamped to maxStar only when
    /// maxStar exceeds 1: showTimes 1 with lastStarCount 2 shows "2 / 1", and the fill, 2.0, is
    /// clamped to 1 by Image.
    /// </summary>
    private void SetMaxStar()
    {
        int pShowtimes = recordStateModel.showTimes;
        switch (pShowtimes)
        {
            case 0:
                recordStateModel.maxStar = 3;
                break;
            case 1:
                recordStateModel.maxStar = 1;
                break;
            case 2:
                recordStateModel.maxStar = 3;
                break;
            case 3:
                recordStateModel.maxStar = 3;
                break;
            default:
                recordStateModel.maxStar = 3;
                break;
        }
        if (mIsUnlocked == true)
        {
            recordStateModel.maxStar = 3;
            gameData.lastStarCount = recordStateModel.maxStar;
        }
        if (gameData.lastStarCount >= recordStateModel.maxStar)
        {
            if (recordStateModel.maxStar > 1)
            {
                gameData.lastStarCount = recordStateModel.maxStar;
            }
        }

        // Float casts avoid integer division: 2 of 3 gives 0.667, not 0; maxStar is 1 or 3 here,
        // never zero.
        starProcessImage.fillAmount = (float)gameData.lastStarCount / (float)recordStateModel.maxStar;
        starStr = gameData.lastStarCount.ToString() + " / " + recordStateModel.maxStar.ToString();
        starText.text = starStr;
        gameData.isEnteredShow = false;
    }

    /// <summary>
    /// Called when a star finishes flying: the bar takes the stars of the record. The animation is
    /// restarted so quick repeats replay it from the start.
    /// </summary>
    private void AddStarCount()
    {
        if (starAnima.isPlaying == true)
        {
            starAnima.Stop();
        }
        starAnima.Play();
        gameData.lastStarCount = recordStateModel.currentStar;

        if (gameData.lastStarCount >= recordStateModel.maxStar)
        {
            // The star-enough panel shows only on reaching exactly maxStar; counts above it are
            // then clamped, so three-star text never exceeds "3 / 3".
            if (recordStateModel.maxStar > 1 && mIsUnlocked == false && gameData.lastStarCount == recordStateModel.maxStar)
            {
                starEnoughPar.SetActive(true);
            }

            if (recordStateModel.maxStar > 1)
            {
                gameData.lastStarCount = recordStateModel.maxStar;
            }
        }
        starProcessImage.fillAmount = (float)gameData.lastStarCount / (float)recordStateModel.maxStar;
        starStr = gameData.lastStarCount.ToString() + " / " + recordStateModel.maxStar.ToString();
        starText.text = starStr;
    }

    void InitFingerGensture()
    {
        maxWidth = 1024 - (int)(uiCamera.transform.FindChild("Canvas - UI").GetComponent<RectTransform>().GetWidth() / 2);
    }
    /// <summary>
    /// Candidate x for the dragged map, kept between gesture updates.
    /// </summary>
    private float mLerpPosX = 0.0f;
    IEnumerator MapEnterMove()
    {
        // Polls at end of frame until the controller reports the transition finished.
        while (mainCtrl.SceneTranstionFinished == false)
        {
            yield return new WaitForEndOfFrame();
        }
        // Entry is logged first; while the store lock is on, duration starts in locked mode and
        // waitSceneUnlock waits for the unlock.
        pluginManager.StartSceneEntryFlurry(StoreData.Instance.IsCurSceneLock, mCurSceneId);
        if (StoreData.Instance.IsCurSceneLock == true)
        {
            pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);
            StartCoroutine("waitSceneUnlock");
        }
        else
        {
            pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
        }

        // Reset to the left end, then tweened over 2.5 s to the right end, the same bounds the
        // drag clamps to.
        UIMapMiddleTrans.transform.position = new Vector3(recordPos.x - Mathf.Abs(dis), 0, 0);
        LeanTween.moveX(UIMapMiddleTrans.gameObject, recordPos.x + Mathf.Abs(dis), 2.5f);

        // mapStar needs at least seven entries, indexed TrainingRoom, Spa, MakeUp, HairSalon,
        // Restaurant, Dress, Clinic. The first five light together, Dress a second later, Clinic a
        // second after that, with an extra second only when Clinic was visited.
        if (gameData.sceneIdList.Contains(GameSceneID.TrainingRoom))
        {
            mapStar[0].SetActive(true);
        }
        if (gameData.sceneIdList.Contains(GameSceneID.Spa))
        {
            mapStar[1].SetActive(true);
        }
		if (gameData.sceneIdList.Contains(GameSceneID.MakeUp))
        {
            mapStar[2].SetActive(true);
        }
		if (gameData.sceneIdList.Contains(GameSceneID.HairSalon))
        {
            mapStar[3].SetActive(true);
        }
		if (gameData.sceneIdList.Contains(GameSceneID.Restaurant))
        {
            mapStar[4].SetActive(true);
        }
        yield return new WaitForSeconds(1);
		if (gameData.sceneIdList.Contains(GameSceneID.Dress))
        {
            mapStar[5].SetActive(true);
        }
        yield return new WaitForSeconds(1);
		if (gameData.sceneIdList.Contains(GameSceneID.Clinic))
        {
            mapStar[6].SetActive(true);
            yield return new WaitForSeconds(1);
        }
        // Cleared so the next map visit starts empty and Start reseeds the bar from currentStar.
        gameData.sceneIdList = new List<GameSceneID>();
        // A pending capture is shown under videoPos, then after 0.5 s moves, rotates and shrinks
        // toward videoTarget for 1 s; the texture is cleared so it is not replayed, and the target
        // pulses to 1.2 and back.
        if (pluginManager.TempScreenCaptureTexture != null)
        {
            Debug.Log("!null");
            soundManager.PlaySound(CustomSoundMapping.Map.ClickStarFlyToMapButton, SoundLayer.Main, false);
            video = Instantiate(videoImage);
            video.GetComponent<RawImage>().texture = pluginManager.TempScreenCaptureTexture;
            video.transform.SetParent(videoPos);
            video.transform.localScale = Vector3.one;
            video.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-46.4f, 75.2f, 0);
            soundManager.PlaySound(CustomSoundMapping.Map.CommonScreenShot, SoundLayer.Main, false);
            yield return new WaitForSeconds(0.5f);
            LeanTween.move(video, videoTarget.position, 1.0f);
            LeanTween.rotateZ(video, 30f, 1.0f);
            LeanTween.scale(video, Vector3.one * 0.2f, 1.0f);
            yield return new WaitForSeconds(1.0f);
            pluginManager.TempScreenCaptureTexture = null;
            Destroy(video);
            LeanTween.scale(videoTarget.gameObject, Vector3.one * 1.2f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            LeanTween.scale(videoTarget.gameObject, Vector3.one, 0.5f);
        }
        // Input opens only after all entry animations; until then drag and back-button events are
        // ignored.
        canClickButtonSignal.Dispatch();
        SetButtonState(true);
        
        mainCtrl.isCanDrag = true;
    }

    void ProcessDragGesture(DragGesture pDragGesture)
    {
        if (!mainCtrl.isCanDrag)
        {
            return;
        }
        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                StartX = mFingerGestureTrans.position.x;
                break;

            case ContinuousGesturePhase.Updated:
                // Buttons go off on the first update so a drag cannot also press a map button.
                if (buttonState == true)
                {
                    SetButtonState(false);
                }
                // Example: x 0, DeltaMove.x 100, deltaTime 0.016 and Speed 0.6 give 0.96, then
                // clamped to recordPos.x ± |dis|; only x changes.
                mLerpPosX = (mFingerGestureTrans.transform.position.x + pDragGesture.DeltaMove.x * Time.deltaTime * Speed);
                mLerpPosX = Mathf.Clamp(mLerpPosX, recordPos.x - Mathf.Abs(dis), recordPos.x + Mathf.Abs(dis));
                mFingerGestureTrans.position = new Vector3(mLerpPosX, mFingerGestureTrans.position.y, mFingerGestureTrans.position.z);
                break;

            case ContinuousGesturePhase.Ended:
                // On release the buttons accept touch again and any scale left from a press is
                // reset to one.
                SetButtonState(true);
                ReSetButtonScale();
                break;
        }
    }

	private IEnumerator ReSetButtonState(float time)
	{
		yield return new WaitForSeconds(time);
		mainCtrl.isCanDrag = true;
		SetButtonState(true);
	}

    /// <summary>
    /// GetComponentsInChildren skips inactive children by default, so buttons inactive at the time
    /// keep their previous allowTouch.
    /// </summary>
    private void SetButtonState(bool State)
    {
        buttonState = State;
        GameLoadLevelMapButtonView[] pButtons = buttonParent.GetComponentsInChildren<GameLoadLevelMapButtonView>();
        for (int i = 0; i < pButtons.Length; i++)
        {
            pButtons[i].allowTouch = State;
        }
    }

    private void ReSetButtonScale()
    {
        GameLoadLevelMapButtonView[] pButtons = buttonParent.GetComponentsInChildren<GameLoadLevelMapButtonView>();
        for (int i = 0; i < pButtons.Length; i++)
        {
            pButtons[i].transform.localScale = Vector3.one;
        }
    }

    void GetSceneId(GameSceneID gameId)
    {
        // Locks input at once so no second location can be picked during the zoom.
        mainCtrl.isCanDrag = false;
        SetButtonState(false);

        StartCoroutine(ControlLoadLevel(gameId));
    }

    IEnumerator ControlLoadLevel(GameSceneID gameId)
    {
        // Each map location tweens createPos to a fixed point and scales it to 1.5 over 1.5 s; IDs
        // with no case skip the zoom.
        switch(gameId)
        {
            case GameSceneID.Clinic:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(1173.4f, -152.4f, 0f), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Dress:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(737, 191, 0), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Restaurant:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(162.8f, 47, 0), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Show:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(659.14f, -195.7f, 0), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.HairSalon:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-327, 178, 0), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.PhotoStudio:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-330.7f, -192, 0), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.MakeUp:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-726, -80, 0), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Spa:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-1163.5f, 194.3f, 0), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.TrainingRoom:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-1181.8f, -194.3f, 0), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
        }
        // Store and Home load at once and reopen input; every other ID waits 2 s, past the 1.5 s
        // zoom, and loads with input still locked.
        if (gameId == GameSceneID.Store || gameId == GameSceneID.Home)
        {
            loadlevelSignal.Dispatch(gameId);
            mainCtrl.isCanDrag = true;
            SetButtonState(true);
        }
        else
        {
            yield return new WaitForSeconds(2);
            mainCtrl.isCanDrag = false;
            SetButtonState(false);
            loadlevelSignal.Dispatch(gameId);
        }
    }

    private void ChangeRank()
    {
        int oriRank = recordStateModel.rankValue;
        // Scans from the last level index down; the first threshold the fans reach sets rank to
        // count - i, so count 5 matched at i 3 gives rank 2. No match leaves the rank unchanged.
        for (int i = (gameData.getLevelCount() - 1); i >= 0; i--)
        {
            if (recordStateModel.fansValue >= gameData.getLevelNum(i))
            {
                recordStateModel.rankValue = gameData.getLevelCount() - i;
                break;
            }
        }

        // Keys and values are paired by index, so both arrays must keep the same order.
        string[] eventKey = new string[] { "Rank", "Game_Duration", "Session_Number" };
        string[] eventValue = new string[] { recordStateModel.rankValue.ToString(), recordStateModel.totalTime.ToString(), recordStateModel.totalSessionNum.ToString() };
        // A smaller rank number counts as reaching up, a larger one as down; an unchanged rank
        // logs nothing.
        if (recordStateModel.rankValue < oriRank)
        {
            pluginManager.LogEvent("Rank_Reached_Up", eventKey, eventValue);
        }
        else if (recordStateModel.rankValue > oriRank)
        {
            pluginManager.LogEvent("Rank_Reached_Down", eventKey, eventValue);
        }
        // lastRank follows the rank only while maxStar exceeds 1.
        if (recordStateModel.rankValue != recordStateModel.lastRank && recordStateModel.maxStar > 1)
        {
            recordStateModel.lastRank = recordStateModel.rankValue;
        }
    }

    /// <summary>
    /// Opens the rank-up popup when the league has risen past the one that it last showed; its
    /// close records the league shown and starts the count of scenes entered since again.
    /// </summary>
    private void ShowRankUpPopup()
    {
        if (mainCtrl.curRankLevel >= mainCtrl.lastRank)
        {
            return;
        }
        Instantiate(Resources.Load<GameObject>("UIPrefabs/RankUpUnlockUIPrefab"));
        // AddOnce drops the handler after its first dispatch.
        closeRankAndVideoSignal.AddOnce(() =>
        {
            recordStateModel.RankPopShowLevel = mainCtrl.curRankLevel;
            recordStateModel.EnterSceneCountWithRankPopClose = 0;
        });
    }

    private void CloseRankAndVideo()
    {
        if (recordStateModel.currentStar == 0 && recordStateModel.maxStar == 3)
        {
            return;
        }
        if (gameData.isFristFlowOpenVideo)
        {
            gameData.isFristFlowOpenVideo = false;
            mainCtrl.isCanDrag = false;
        }
    }

    private void ProcessCharacterNameChangeEvent(string pName)
    {
        // Held until HomeEditNameOk commits it; other events leave it pending.
        curCharacterNameString = pName;
    }

    private void ProcessBackButtonEvent(string pButtonName)
    {
        // Ignored while input is locked, as during entry animations or a level load.
        if (!mainCtrl.isCanDrag)
        {
            return;
        }
        switch (pButtonName)
        {
            case "MapBackButtonEvent":
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
                loadlevelSignal.Dispatch(GameSceneID.CoverPage);
                break;
            case "VideoExit":
                recordStateModel.isFirstFlow = false;
                break;
            case "HomeEditNameOk":
                // An empty or null pending name leaves the stored name and the log untouched.
                if (!string.IsNullOrEmpty(curCharacterNameString))
                {
                    pluginManager.LogEvent("Rank_PopUp_Use", "Completed", "NewName");
                    gameData.curCharacterName = curCharacterNameString;
                    recordStateModel.SetData(gameData.characterNameKey, gameData.curCharacterName);
                }
                break;
            case "HomeEditNameClose":
                break;
        }
    }
}
