/*
 * Runs one timed tap target with the same grading and feedback flow as the dance button, but
 * without the click sound or the perfect signal. SetButtonPosition places it and decides whether
 * it can be pressed. A press is graded from the background's x scale, reported through gameData
 * and shown with a score effect and particles. The score is sent again through
 * TShowSendScoreSignal when the trail lands, and then the object is destroyed. If its time runs
 * out unpressed, it scores zero and shows the miss effect, and isClicked plus blocked raycasts
 * allow one outcome per button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TabTale;
using TabTale.Zenmenia;

public class DanceSceneCameraButton : GameView
{
    /// <summary>
    /// Guards against scoring both a press and a timeout, or two presses.
    /// </summary>
    bool isClicked = false;
    bool mIsCanClick = false;
    int mOnceScore;
    //feed back Spr
    public GameObject mScorePerfect;
    public GameObject mScoreGood;
    public GameObject mScoreCool;
    public GameObject mScoreMiss;
    public GameObject mButtonObj;
    public Sprite mNotCanClickSpr;
    //particle
    public ParticleSystem mTralling;
    public ParticleSystem mBoom;
    /// <summary>
    /// Destination of the trail and boom effects, given by SetButtonPosition.
    /// </summary>
    Vector3 mScoreWorldPos;

    [Inject]
    public TShowSendScoreSignal mTShowSendScoreSignal { get; set; }
    [Inject]
    public TShowCameraEffectSignal mTShowCameraEffectSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    protected override void Start()
    {
        base.Start();

        Init();
    }
    protected override void OnRegister()
    {
        base.OnRegister();

    }
    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }
    //初始化
    public void Init()
    {
        // Scoring happens on pointer down through this listener.
        EventTriggerListener.Get(mButtonObj).onDown = ButtonDown;
    }

    public void SetButtonPosition(TallenorDanceOneButtonClickData pButtonData, bool canClick, Vector3 pScoreWorldPos)
    {
        // Only x and y come from the data; z stays as it was.
        Vector3 tMovePos = new Vector3(pButtonData.ButtonPosX, pButtonData.ButtonPosY, transform.localPosition.z);
        transform.localPosition = tMovePos;

        mScoreWorldPos = pScoreWorldPos;

        mIsCanClick = canClick;

        if (!mIsCanClick)
        {
            // Disabling raycasts keeps ButtonDown from ever running for a non-clickable button,
            // which also gets the disabled sprite.
            mButtonObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButtonObj.GetComponent<Image>().sprite = mNotCanClickSpr;
        }
    }
    #region 外部调用
    /// <summary>
    /// 按钮时间结束  特效显示
    /// </summary>
    void onButtonShowEnd()
    {
        // A button that could never be pressed reports zero and is destroyed immediately, skipping
        // the miss effect and the miss signal.
        if (!mIsCanClick)
        {
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch(mOnceScore);
            Destroy(gameObject);
        }
        else if (!isClicked)
        {
            // Reached only for a clickable button that is still unpressed; once it is pressed,
            // ShowClickEffects handles removal instead.
            isClicked = true;
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch(mOnceScore);
            mButtonObj.GetComponent<CanvasGroup>().blocksRaycasts = false;

            StartCoroutine(ShowMissEffect());

            gameData.mTrainMissSignal.Dispatch();
        }
    }

    /// <summary>
    /// 显示Miss效果
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowMissEffect()
    {
        //显示特效
        Image[] tSprites = transform.GetComponentsInChildren<Image>();
        foreach (Image tSprite in tSprites)
        {
            tSprite.enabled = false;
        }
        mScoreMiss.SetActive(true);
        Animation mMissAnimation = mScoreMiss.GetComponent<Animation>();
        mMissAnimation.Play("Dance_UI_Cool_Effect");
        // Leaves the miss feedback up for one second, then removes the button.
        yield return new WaitForSeconds(1.0f);

        Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// 按钮按下
    /// </summary>
    void ButtonDown(GameObject pObj)
    {
        if (!mIsCanClick)
        {
            return;
        }
        if (pObj != mButtonObj)
        {
            return;
        }
        if (isClicked)
        {
            return;
        }
        // Blocking raycasts here stops a second pointer-down from reaching this handler.
        mButtonObj.GetComponent<CanvasGroup>().blocksRaycasts = false;

        // Timing grade from the background's x scale: 1 or more scores 60, 0.7 to under 1 scores
        // 70, over 0.3 to under 0.7 scores 80, 0.2 to 0.3 scores 70, 0 to under 0.2 scores 60, and
        // below 0 scores 0. A scale of 0.25, for example, gives 70.
        GameObject tButtonGo = transform.FindChild("Image - Button - BG").gameObject;
        RectTransform tRect = tButtonGo.GetComponent<RectTransform>();
        //bad
        if (tRect.localScale.x >= 1.0f)
        {
            mOnceScore = 60;
        }
        //cool
        else if (tRect.localScale.x >= 0.7f)
        {
            mOnceScore = 70;
        }
        //perfect
        else if (tRect.localScale.x > 0.3f)
        {
            mOnceScore = 80;
        }
        //cool
        else if (tRect.localScale.x >= 0.2f)
        {
            mOnceScore = 70;
        }
        //bad
        else if (tRect.localScale.x >= 0f)
        {
            mOnceScore = 60;
        }
        //miss
        else
        {
            mOnceScore = 0;
        }

        // isClicked is set inside the coroutine before its first yield, so it is already true when
        // this call returns.
        StartCoroutine(ShowClickEffects());
        gameData.mClickTrainButtonSignal.Dispatch(mOnceScore, pObj.transform.position);

        //点击效果
        ShowEffectButtonView tView = GetComponent<ShowEffectButtonView>();
        if (tView != null)
        {
            gameData.mShowSceneMiniGameClickSignal.Dispatch(tView.effectName);
        }
    }

    /// <summary>
    /// 显示点击效果
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowClickEffects()
    {
        isClicked = true;

        //显示特效
        Image[] tSprites = transform.GetComponentsInChildren<Image>();
        // Inactive objects are skipped by GetComponentsInChildren, so a feedback object activated
        // after this loop keeps its images.
        foreach (Image tSprite in tSprites)
        {
            tSprite.enabled = false;
        }

        // The score picks the feedback object (80 perfect, 70 cool, 60 good, anything else miss),
        // and all of them play one shared clip.
        if (mOnceScore == 80)
        {
            mScorePerfect.SetActive(true);
            Animation mPerfectAnimation = mScorePerfect.GetComponent<Animation>();
            mPerfectAnimation.Play("Dance_UI_Cool_Effect");

        }
        else if (mOnceScore == 70)
        {
            mScoreCool.SetActive(true);
            Animation mCooldAnimation = mScoreCool.GetComponent<Animation>();
            mCooldAnimation.Play("Dance_UI_Cool_Effect");
        }
        else if (mOnceScore == 60)
        {
            mScoreGood.SetActive(true);
            Animation mCooldAnimation = mScoreGood.GetComponent<Animation>();
            mCooldAnimation.Play("Dance_UI_Cool_Effect");
        }
        else
        {
            mScoreMiss.SetActive(true);
            Animation mCooldAnimation = mScoreMiss.GetComponent<Animation>();
            mCooldAnimation.Play("Dance_UI_Cool_Effect");
        }

        ParticleSystem[] tParticles = this.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem tParticle in tParticles)
        {
            // showTrailingBoom plays these two itself, so they are excluded.
            if (tParticle != mTralling && tParticle != mBoom)
            {
                tParticle.Play();
            }
        }

        StartCoroutine(showTrailingBoom());

        // One second outlasts the half-second trail, so the score is sent before Destroy ends the
        // coroutines.
        yield return new WaitForSeconds(1.0f);

        isClicked = false;

        Destroy(gameObject);
    }
    /// <summary>
    /// 显示tralling 和 boom
    /// </summary>
    /// <returns></returns>
    IEnumerator showTrailingBoom()
    {
        mTralling.Play();

        // Trail and boom move together toward the score position across the half second waited
        // below.
        LeanTween.move(mTralling.gameObject, mScoreWorldPos, 0.5f);
        LeanTween.move(mBoom.gameObject, mScoreWorldPos, 0.5f);
        yield return new WaitForSeconds(0.5f);

        mTralling.Stop();
        mBoom.Play();

        // Sent on arrival, in addition to the mClickTrainButtonSignal report made at press time.
        mTShowSendScoreSignal.Dispatch(mOnceScore);
    }

}
