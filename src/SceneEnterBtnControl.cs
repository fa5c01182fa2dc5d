/*
 * Drives one scene-selection button on the main scene: it finds its child parts, tints them, and
 * plays the appear, unlock and completion-star animations. OnRegister subscribes to the enable,
 * refresh, guide-finish and grey-colour signals and calls InitUI, and OnUnRegister removes the
 * same four listeners. InitUI caches the children once, hides them and computes the lock state.
 * ShowAppearAnim is a coroutine that reveals the line, button, title, stars and, for lockable
 * scenes, the lock icon. ShowUnLockAnim and ShowCompleteStar play the later animations, and the
 * star's end callback is passed up through OnCompleteStarAnimOverCallBackOnce.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TabTale;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using TabTale.Zenmenia;


public class SceneEnterBtnControl : GameView
{
	//在主场景选择场景按钮
	private Image lineImage;
	private GameObject mSelectBtn;
	private GameObject mBtnIcon;
	private GameObject mTitle;
	private SceneEnterBtnStar enterBtnStar;
	private bool isInit = false;
	private float lineScaleX;
	private GameObject mLockImage;
	private GameLoadLevelButtonView loadlevelBtn;
	/// <summary>
	/// Invoked with targetSceneId when the completion star animation ends, then set to null so it
	/// fires once per assignment.
	/// </summary>
	public Action<GameSceneID> OnCompleteStarAnimOverCallBackOnce;
	/// <summary>
	/// Read by OnRegister for haveComplete and by every lock, colour and analytics decision in this
	/// class.
	/// </summary>
	public GameSceneID targetSceneId;
	private bool haveComplete;

	private string prticlePresfabsName = "Particle System - Star Shine";
	private string particlePrefbs2Name = "Particle System - Star ShineLine";

	private Transform rankLockUI;
	private Transform guideTran;
    [Inject]
    public EnterSceneBtnEnableSignal mBtnEnableSignal { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GameMainController mainCtrl { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

	[Inject]
	public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }
 

	protected override void OnRegister ()
	{
		base.OnRegister ();
		mBtnEnableSignal.AddListener (SetBtnEnable);
		refreshRvSignal.AddListener (refeshButton);
		// Cached here and re-read only when the completion star callback fires.
		haveComplete = gameData.haveCompleteData.Contains (targetSceneId);
        gameData.mGuideFinishSignal.AddListener(UpdateButtonColor);
        gameData.enterSceneColorGreySignal.AddListener(SetButtonGreyColor);

		InitUI ();
	}
	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();

		mBtnEnableSignal.RemoveListener (SetBtnEnable);
		refreshRvSignal.RemoveListener (refeshButton);
        gameData.mGuideFinishSignal.RemoveListener(UpdateButtonColor);
        gameData.enterSceneColorGreySignal.RemoveListener(SetButtonGreyColor);
    }

	/// <summary>
	/// 初始化UI
	/// </summary>
	public void InitUI ()
	{
		// Makes the lookups run once; refeshButton, SetComponentColor and ShowAppearAnim return
		// early until this flag is set.
		if (isInit)
			return;

		isInit = true;

		// FindChild returns null for a missing child and the .gameObject or GetComponent call
		// would then throw, so line, title_bg, title_bg/sceneIcon, title and lock must exist.
		lineImage = transform.FindChild ("line").GetComponent<Image> ();
		mSelectBtn = transform.FindChild ("title_bg").gameObject;
		mBtnIcon = transform.FindChild ("title_bg/sceneIcon").gameObject;
		mTitle = transform.FindChild ("title").gameObject;
		enterBtnStar = GetComponentInChildren<SceneEnterBtnStar> (true);

		mLockImage = transform.FindChild ("lock").gameObject;
		rankLockUI = transform.FindChild ("rankLock");
		guideTran = transform.FindChild("guide");

		loadlevelBtn = mSelectBtn.GetComponentInChildren<GameLoadLevelButtonView> ();

		// Replaces the button's click callback with setFlurry so selections are logged; a missing
		// button is only reported.
		if (loadlevelBtn != null)
			loadlevelBtn.OnButtonClick = setFlurry;
		else
			Debug.LogError ("btn is null -------------");

		lineScaleX = lineImage.transform.localScale.x;

		// All parts start hidden; ShowAppearAnim reveals them later.
		showChildren (false);
		// Must follow isInit = true, since refeshButton returns early otherwise.
		refeshButton ();
		UpdateButtonColor ();
	}

	private void setFlurry(GameSceneID id,GameObject go)
	{
        // Logs only after the guide is over; the parameter says whether the chosen scene is
        // already in haveCompleteData.
        if (gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
			string para1 = gameData.haveCompleteData.Contains (id)? "After_Completed": "Before_Completed";
			pluginManager.LogEvent ("Scene_Selected_After_1st_Time_Flow", para1, pluginManager.GetFlurryStringBySceneId (id));
        }
	}

	/// <summary>
	/// 刷新按钮：根据参数是否之前已经播放过动画。
	/// </summary>
	private void refeshButton ()
	{
		if (!isInit)
			return;

		// The training room counts as unlocked once the full version is bought or
		// ShowCompleteTimes reaches 2. For example, with no purchase a value of 1 leaves it locked
		// and 2 unlocks it. Other scenes ask the store directly.
		if (targetSceneId == GameSceneID.TrainingRoom)
		{
			sceneIsLock = !StoreData.Instance.IsPurchased(GameProductID.FullVersion) && recordStateModel.ShowCompleteTimes<2;
		}else
		{
			sceneIsLock = StoreData.Instance.IsSceneLocked (targetSceneId);
		}

		// True once this scene's unlock animation has been recorded, so it is not replayed.
		haveShowUnlockAnim = recordStateModel.recordListOfAnim.Contains (targetSceneId);
	}

    /// <summary>
    /// 引导时候的颜色
    /// </summary>
    private void UpdateButtonColor()
    {
        // During the guide, indexes 0 to 2 set every button except Dress to half brightness, and
        // Dress keeps its current colour. From index 3 on, and after the guide, all buttons are
        // white.
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            if (recordStateModel.curGuideIndex >= 3)
                SetComponentColor(Color.white);
            else if (targetSceneId != GameSceneID.Dress)
                SetComponentColor(new Color(0.5f, 0.5f, 0.5f, 1));
        }
        else
        {
            SetComponentColor(Color.white);
        }
    }

    private bool sceneIsLock;
    private bool haveShowUnlockAnim;

	/// <summary>
	/// Tints every other button with the given colour and sets the one for targetId to white, so
	/// that scene stands out.
	/// </summary>
	private void SetButtonGreyColor(GameSceneID targetId,Color color)
	{
		if (targetSceneId != targetId) 
        {
			SetComponentColor (color);
		} else
        {
			SetComponentColor (Color.white);
		}
	}

	private void SetComponentColor (Color color)
	{
		if (!isInit)
			return;

		lineImage.color = color;
		mSelectBtn.GetComponent<Image> ().color = color;
		mBtnIcon.GetComponent<Image> ().color = color;
		mTitle.GetComponent<Image> ().color = color;
		// The stars are tinted by SceneEnterBtnStar, which recolours every child Image, inactive
		// ones included.
		enterBtnStar.SetColor (color);
		mLockImage.GetComponent<Image> ().color = color;
        // rankLock may be absent, so it is checked before tinting.
        if (rankLockUI != null)
        {
            rankLockUI.GetComponent<Image>().color = color;
        }
	}

	/// <summary>
	/// Called through EnterSceneBtnEnableSignal; it uses mSelectBtn directly, which InitUI sets.
	/// </summary>
	private void SetBtnEnable (bool enable)
	{
		mSelectBtn.GetComponent<GameLoadLevelButtonView> ().enabled = enable;
	}

 
	/// <summary>
	/// 按钮出现动画 然后播放学习
	/// </summary>
	/// <returns>The appear.</returns>
	public IEnumerator ShowAppearAnim ()
	{
		if (!isInit)
			yield break;
         // Recomputes the lock state first, so a purchase or completion since InitUI is reflected.
         // An unlocked lockable scene whose unlock animation was never shown is then added to the
         // record. The local haveShowUnlockAnim keeps its value until refeshButton runs again, so
         // ShowUnLockAnim can still play the animation.
         refeshButton();
		//1.选择场景动画
		if (SceneNeedLock && !sceneIsLock && !haveShowUnlockAnim)
			recordStateModel.recordListOfAnim.Add (targetSceneId);
		lineImage.gameObject.SetActive (true);
		lineImage.fillAmount = 0;
		// Fills the connecting line from 0 to 1 over 0.15 s through SetLineAmount; the wait
		// matches the tween, so the button appears after the line.
		LeanTween.value (lineImage.gameObject, SetLineAmount, 0, 1, 0.15f);
		yield return new WaitForSeconds (0.15f);

        mSelectBtn.transform.localScale = new Vector3(0, 0, 0);
		mSelectBtn.SetActive (true);
        // Pops in from zero scale with an overshooting ease over 0.3 s; the title tween overlaps
        // it.
        LeanTween.scale(mSelectBtn, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);

		mTitle.transform.localScale = new Vector3 (0, 1, 0);
		mTitle.SetActive (true);
		LeanTween.scaleX (mTitle, 1f, 0.1f);
		yield return new WaitForSeconds (0.1f);

        enterBtnStar.gameObject.SetActive(true);
        // SceneEnterBtnStar.Init reads the stored star count for targetSceneId.
        enterBtnStar.Init(targetSceneId);
		// Only Spa, Clinic, PhotoStudio and TrainingRoom go on to show a lock.
		if (!SceneNeedLock)
			yield break;

		//2.如果场景锁住，展示解锁样式
		if (targetSceneId == GameSceneID.TrainingRoom) {
			// The condition reduces to sceneIsLock || !haveShowUnlockAnim. The lock shows while
			// locked, and once more after unlocking so the unlock animation has something to
			// remove. The training room uses rankLock; other scenes use lock.
			if (sceneIsLock || (!sceneIsLock && !haveShowUnlockAnim)) 
            {
				rankLockUI.transform.localScale = Vector3.zero;
				rankLockUI.gameObject.SetActive (true);
				LeanTween.scale (rankLockUI.gameObject, Vector3.one * 1f, 0.1f);
				yield return new WaitForSeconds (0.1f);
			}
		} else 
        {
			if (sceneIsLock || (!sceneIsLock && !haveShowUnlockAnim)) {
				mLockImage.transform.localScale = new Vector3 (0, 1, 0);
				mLockImage.SetActive (true);
				LeanTween.scaleX (mLockImage, 1f, 0.1f);
				yield return new WaitForSeconds (0.1f);
			}
		}

		ShowGuide ();
	}

	private bool SceneNeedLock {
		get {
			return targetSceneId == GameSceneID.Spa || targetSceneId == GameSceneID.Clinic || targetSceneId == GameSceneID.PhotoStudio || targetSceneId == GameSceneID.TrainingRoom;
		}
	}

	private void ShowGuide ()
	{
		// The guide appears only for the unlocked training room after more than one completion,
		// when the record asks for it and the guide child exists.
		if (targetSceneId == GameSceneID.TrainingRoom && recordStateModel.ShowCompleteTimes > 1 && !sceneIsLock && recordStateModel.NeedShowTrainGuide&&guideTran!=null) {
			guideTran.gameObject.SetActive (true);
		}
	}

    /// <summary>
    /// 展示完成关卡的星星
    /// </summary>
	public void ShowCompleteStar (bool withAnim, Transform endpos)
	{
		StartCoroutine (completeStarAnim (withAnim, endpos));
	}

    /// <summary>
    /// 展示解锁动画 返回解锁消耗时间
    /// </summary>
	public float ShowUnLockAnim ()
	{
		if (!SceneNeedLock)
			return 0;
		
		// Returns 0.3 for callers to use as a delay; the coroutine itself runs 0.2 + 0.15 + 0.3 =
		// 0.65 s before hiding the lock.
		if (!sceneIsLock && !haveShowUnlockAnim) {
			StartCoroutine (UnlockAnim ());

			return 0.3f + 0f;
		} else
			return 0;
	}

	//场景解锁
	IEnumerator UnlockAnim ()
	{
		// Waits 0.2 s, grows the lock to 1.5x over 0.15 s, shrinks it to zero over 0.3 s and hides
		// it; the training room also plays a sound and enables its guide.
		if (targetSceneId == GameSceneID.TrainingRoom) {
			yield return new WaitForSeconds (0.2f);
            soundManager.PlaySound(new List<string>() {"sound_mesh_particle_effect" }, SoundLayer.Main, false);

			LeanTween.scale (rankLockUI.gameObject, Vector3.one * 1.5f, 0.15f);
			yield return new WaitForSeconds (0.15f);
			LeanTween.scale (rankLockUI.gameObject, Vector3.zero, 0.3f);
			yield return new WaitForSeconds (0.3f);
			rankLockUI.gameObject.SetActive (false);
			
			//展示最后一晚时尚秀礼物指引
			recordStateModel.NeedShowTrainGuide = true;
			// NeedShowTrainGuide was set just before, so this check can pass.
			ShowGuide ();
		} else {
			yield return new WaitForSeconds (0.2f);
			LeanTween.scale (mLockImage, Vector3.one * 1.5f, 0.15f);
			yield return new WaitForSeconds (0.15f);
			LeanTween.scale (mLockImage, Vector3.zero, 0.3f);
			yield return new WaitForSeconds (0.3f);
			mLockImage.SetActive (false);
		}
	}

	IEnumerator completeStarAnim (bool withAnim, Transform pos)
	{
		// Polls once per frame until the main controller reports the scene transition finished,
		// before the star animation starts.
		while (!mainCtrl.SceneTranstionFinished) {
			yield return new WaitForEndOfFrame ();
		}

		enterBtnStar.ShowCompleteStar (withAnim, pos, () => {
			if (OnCompleteStarAnimOverCallBackOnce != null)
			{
				OnCompleteStarAnimOverCallBackOnce (targetSceneId);
				// Cleared after the call so the callback runs only once; haveComplete is re-read
				// from gameData at this point.
				OnCompleteStarAnimOverCallBackOnce = null;
				haveComplete = gameData.haveCompleteData.Contains (targetSceneId);

			}
		});
	}

	/// <summary>
	/// Needs InitUI's lookups, since it does not check isInit. The lock icon is only ever hidden
	/// here, because ShowAppearAnim decides from the lock state whether it shows.
	/// </summary>
	public void showChildren (bool isshow)
	{
		lineImage.gameObject.SetActive (isshow);
		mSelectBtn.SetActive (isshow);
		mTitle.SetActive (isshow);
		if (rankLockUI != null) {
			rankLockUI.gameObject.SetActive (isshow);
		}
        if(guideTran!=null)
        guideTran.gameObject.SetActive(isshow);

		if (!isshow)
			mLockImage.SetActive (false);
		enterBtnStar.gameObject.SetActive (isshow);
	}

	#region 设置画线的填充量

    /// <summary>
    /// 设置连接线的填充量
    /// </summary>
	private void SetLineAmount (float value)
	{
		// Keeps fillAmount within 0 to 1.
		value = Mathf.Clamp01 (value);
		lineImage.fillAmount = value;
	}


	#endregion

}
