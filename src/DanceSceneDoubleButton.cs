/*
 * Runs one two-button beat in a dance mini-game. It places two tap targets with a stretched flash
 * between them, scores each press by the current scale of that button's background image, and
 * reports scores through TShowSendScoreSignal. Button1Down and Button2Down guard and mark a press,
 * onButtonPress picks the score, showClickEffects shows the rating and particles, and
 * showTrailingBoom sends a trail to the score position before dispatching the score. Each button
 * has two flags: isButtonNClicked while its press effect runs, and buttonNClicked once that effect
 * has finished. onButtonShowEnd scores any unpressed button as zero, and the object destroys
 * itself once both buttons are settled.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.UI;
using TabTale.Zenmenia;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;

public class DanceSceneDoubleButton : GameView
{
    private bool isClicked = false;

    [Inject]
    public TShowSendScoreSignal mTShowSendScoreSignal{get;set;}
    
    /// <summary>
    /// Set by setButtonPosition; when false, both buttons ignore presses and onButtonShowEnd
    /// reports zero and destroys the object at once.
    /// </summary>
    private bool mIsCanClick;

    /// <summary>
    /// Score of the latest press, shared by both buttons, so a second press overwrites it: 50 is
    /// perfect, 45 cool, 40 good and 0 a miss.
    /// </summary>
    private int mOnceScore=0;
    /// <summary>
    /// Each rating array is indexed 0 for button one and 1 for button two.
    /// </summary>
    public GameObject[] mScorePerfect;
    public GameObject[] mScoreGood;
    public GameObject[] mScoreCool;
    public GameObject[] mScoreMiss;
    /// <summary>
    /// Indexes 0 and 1 belong to each button; showClickEffects skips these when it plays the
    /// button's particles, and showTrailingBoom plays and moves them instead.
    /// </summary>
    public ParticleSystem[] mTralling;
    public ParticleSystem[] mBoom;
    /// <summary>
    /// Target that the trail and boom particles tween to before the score is dispatched.
    /// </summary>
    private Vector3 mScoreWorldPos;

    public GameObject mButton1Obj;
    public GameObject mButton2Obj;

    /// <summary>
    /// Swapped onto both buttons when setButtonPosition disables clicking.
    /// </summary>
    public Sprite mNotCanClickSpr;

    [SerializeField]
    private GameObject mDanceButton1; //多按钮的第一个
    [SerializeField]
    private GameObject mDanceButton2; //多按钮的第二个
    /// <summary>
    /// Divisor for the flash's x scale: buttons 479 units apart give a scale of 1.
    /// </summary>
    private float mFlashWidth = 479;   //动画的宽度，需要实时得到这个宽度。
    /// <summary>
    /// Button of the most recent press; showClickEffects and showTrailingBoom read this shared
    /// field, so a press on the other button changes what a running coroutine sees afterwards.
    /// </summary>
    private GameObject mCurClickButton;
    [SerializeField]
    private GameObject mFlash; //闪动效果
    /// <summary>
    /// Background child of the pressed button; its x scale at press time decides the score.
    /// </summary>
    private GameObject mBtnScoreObj;

    /// <summary>
    /// Set on press, or by onButtonShowEnd for a missed button, so further presses are refused;
    /// showClickEffects clears it after one second and sets the matching buttonNClicked flag.
    /// </summary>
    private bool isButton1Clicked;
    private bool isButton2Clicked;

    /// <summary>
    /// Set once a press on that button has finished its effect; when both are set, the object is
    /// destroyed.
    /// </summary>
    private bool button1Clicked;
    private bool button2Clicked;

    /// <summary>
    /// Set by onButtonShowEnd when both buttons were already pressed, so no further press is
    /// accepted.
    /// </summary>
    private bool mDanceEffectOver;
    
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

    [Inject]
    public TabTale.Zenmenia.GameData gameData { get; set; }

    private Animation CircleAnim;    
	protected override void Start () {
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

    /// <summary>
    /// Fetches the Animation component on each call and changes only the playback speed of the
    /// Dance_DoubleButtonEffect state.
    /// </summary>
    public void SetAnimSpeed(float speed)
    {
        CircleAnim = gameObject.GetComponent<Animation>();
        CircleAnim["Dance_DoubleButtonEffect"].speed = speed;
    }

    /// <summary>
    /// Hooks pointer-down rather than click on both buttons, so a press is scored as soon as the
    /// touch lands; Start calls this.
    /// </summary>
    public void Init()
    {
        EventTriggerListener.Get(mButton1Obj).onDown = Button1Down;
        EventTriggerListener.Get(mButton2Obj).onDown = Button2Down;
    }


    /// <summary>
    /// Places both buttons at the given local x and y, keeping their z. It then centres the flash
    /// between them, rotates it to the line's angle and stretches it to their distance. Example:
    /// buttons at (0,0) and (300,400) give a length of 500, an angle of about 53.13 degrees, a
    /// flash centre of (150,200) and an x scale of 500/479, about 1.04.
    /// </summary>
    public void setButtonPosition(TallenorDanceTwoButtonClickData pButtonData, bool canClick,Vector3 pScoreWorldPos)
    {
        Vector3 startButtonPos = new Vector3(pButtonData.Button1PosX, pButtonData.Button1PosY, mDanceButton1.transform.localPosition.z);
        mDanceButton1.transform.localPosition = startButtonPos;

        Vector3 secondButtonPos = new Vector3(pButtonData.Button2PosX, pButtonData.Button2PosY, mDanceButton2.transform.localPosition.z);
        mDanceButton2.transform.localPosition = secondButtonPos;

        mScoreWorldPos = pScoreWorldPos;

        Vector2 start = new Vector2(mDanceButton1.transform.localPosition.x, mDanceButton1.transform.localPosition.y);
        Vector2 end = new Vector2(mDanceButton2.transform.localPosition.x, mDanceButton2.transform.localPosition.y);
        // Euclidean distance between the two buttons; the Abs calls do not change the squares.
        float segment = Mathf.Sqrt(Mathf.Abs(start.x - end.x) * Mathf.Abs(start.x - end.x) + Mathf.Abs(start.y - end.y) * Mathf.Abs(start.y - end.y));
        float tan;
        // A vertical line would divide by zero, so it gets 90 degrees directly; buttons at the
        // same point also land here, with a length of 0.
        if (end.x - start.x == 0)
        {
            tan = 90;
        }
        else
        {
            // Atan returns -90 to 90 degrees, which is enough because the flash line looks the
            // same from either end.
            tan = Mathf.Rad2Deg * Mathf.Atan((end.y - start.y) / (end.x - start.x));
        }
        mFlash.transform.localPosition = new Vector3((start.x + end.x) / 2, (start.y + end.y) / 2, mFlash.transform.localPosition.z);
        
        // Rotate turns relative to the current rotation, so the result adds to whatever rotation
        // the flash already has.
        mFlash.transform.Rotate(new Vector3(0,0,tan));
        mFlash.transform.localScale = new Vector3(segment/ mFlashWidth, mFlash.transform.localScale.y, mFlash.transform.localScale.z);

        // When clicking is off, raycasts are blocked and both buttons show the disabled sprite,
        // while the press flags stay false.
        mIsCanClick = canClick;
        if (!mIsCanClick)
        {
            mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButton1Obj.GetComponent<Image>().sprite = mNotCanClickSpr;
            mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButton2Obj.GetComponent<Image>().sprite = mNotCanClickSpr;
        }
    }

    /// <summary>
    /// Settles whatever was not pressed when the show ends. Each unpressed button reports 0, shows
    /// its miss effect and raises mTrainMissSignal, and the object is destroyed one second later.
    /// If both buttons were already pressed, it only sets mDanceEffectOver.
    /// </summary>
    void onButtonShowEnd()
    {
        if (!mIsCanClick)
        {
            // A beat that cannot be clicked reports a zero score once per button and is removed at
            // once, with no miss effect.
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch (mOnceScore);
            mTShowSendScoreSignal.Dispatch (mOnceScore); 
            DestroyObject(this.gameObject);
            return;
        }

        // Neither button was pressed: both are flagged so later presses are refused, a zero score
        // is sent for each, and all images are hidden.
        if (!isButton1Clicked && !button1Clicked && !isButton2Clicked && !button2Clicked)
        {
            isButton1Clicked = true;
            isButton2Clicked = true;
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch (mOnceScore);
            mTShowSendScoreSignal.Dispatch (mOnceScore); 

            mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;

            Image[] tSprites = this.transform.GetComponentsInChildren<Image>();
            foreach (Image tSprite in tSprites)
            {
                tSprite.enabled = false;
            }
            mFlash.SetActive(false);
            // Every entry in the miss array is shown, and the miss signal is dispatched once per
            // entry.
            foreach (var obj in mScoreMiss)
            {
                obj.SetActive(true);
                obj.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
                gameData.mTrainMissSignal.Dispatch();
            }
            StartCoroutine(showMissEffect());

        }
        else if ((isButton1Clicked || button1Clicked) && !isButton2Clicked && !button2Clicked)
        {
            // Button one is pressed or finished but button two is not, so only button two misses,
            // using index 1 of the miss array.
            isButton2Clicked = true;
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch (mOnceScore);
            mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            Image[] tSprites = mDanceButton2.transform.GetComponentsInChildren<Image>();
            foreach (Image tSprite in tSprites)
            {
                tSprite.enabled = false;
            }
            mFlash.SetActive(false);
            mScoreMiss[1].SetActive(true);
            mScoreMiss[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            gameData.mTrainMissSignal.Dispatch();
            StartCoroutine(showMissEffect());

        }
        else if (!isButton1Clicked && !button1Clicked && (isButton2Clicked || button2Clicked))
        {
            // Mirror case: only button one misses, using index 0.
            isButton1Clicked = true;
            mOnceScore = 0;
            mTShowSendScoreSignal.Dispatch (mOnceScore);
            mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            Image[] tSprites = mDanceButton1.transform.GetComponentsInChildren<Image>();
            foreach (Image tSprite in tSprites)
            {
                tSprite.enabled = false;
            }
            mFlash.SetActive(false);
            mScoreMiss[0].SetActive(true);
            mScoreMiss[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            gameData.mTrainMissSignal.Dispatch();
            StartCoroutine(showMissEffect());
        }
        else
        {
            // Both buttons were already pressed; their own coroutines report the scores and
            // destroy the object, so this only blocks any later press.
            mDanceEffectOver = true;
        }


    }

    /// <summary>
    /// Gives the miss animation one second before the object is destroyed.
    /// </summary>
    private IEnumerator showMissEffect()
    {
        yield return new WaitForSeconds(1);

        DestroyObject(this.gameObject);
    }

    void Button1Down(GameObject pObj)
    {
        // The guards refuse a press in this order: clicking disabled, press already finished,
        // press in progress, show already ended.
        if (mIsCanClick == false)
            return;

        //has been clicked, return
        if (button1Clicked)
            return;

        if (isButton1Clicked)
            return;

        if (mDanceEffectOver)
            return;

        // Blocking raycasts at once stops a second touch on the same button while its effect runs.
        mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
        isButton1Clicked = true;
        mCurClickButton = mDanceButton1;
        // The child name must match exactly; otherwise FindChild returns null and the press cannot
        // be scored.
        mBtnScoreObj = mDanceButton1.transform.FindChild("Image - Button - BG").gameObject;
        onButtonPress(pObj.transform.position);
    }

    void Button2Down(GameObject pObj)
    {

        if (mIsCanClick == false)
            return;

        //has been clicked, return
        if (button2Clicked)
            return;


        if (isButton2Clicked)
            return;

        if (mDanceEffectOver)
            return;

        mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
        isButton2Clicked = true;
        mCurClickButton = mDanceButton2;
        mBtnScoreObj = mDanceButton2.transform.FindChild("Image - Button - BG").gameObject;
        onButtonPress(pObj.transform.position);
    }

    /// <summary>
    /// Plays the click sound, scores the press, starts the rating effects and sends the score with
    /// the press position through mClickTrainButtonSignal.
    /// </summary>
    private void onButtonPress(Vector3 pos)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.gymButtonClick , SoundLayer.Main,false);

        // Scores peak in the middle band. A scale of 1 or more gives 40, 0.7 up to 1 gives 45, 0.3
        // up to 0.7 gives 50, 0.2 up to 0.3 gives 45, 0 up to 0.2 gives 40, and a negative scale
        // gives 0. For example, 0.5 scores 50 and 0.8 scores 45.
        if (mBtnScoreObj.transform.localScale.x >= 1)
        {
            mOnceScore = 40;
        }
        else if (mBtnScoreObj.transform.localScale.x >= 0.7f)
        {
            mOnceScore = 45;
        }
        else if (mBtnScoreObj.transform.localScale.x >= 0.3f)
        {
            mOnceScore = 50;
        }
        else if (mBtnScoreObj.transform.localScale.x >= 0.2f)
        {
            mOnceScore = 45;
        }
        else if (mBtnScoreObj.transform.localScale.x >= 0)
        {
            mOnceScore = 40;
        }
        else
        {
            mOnceScore = 0;
        }
        StartCoroutine(showClickEffects(mOnceScore));
        gameData.mClickTrainButtonSignal.Dispatch(mOnceScore, pos);

        // An optional ShowEffectButtonView on the same object adds a signal carrying its effect
        // name.
        ShowEffectButtonView tShowEffect = GetComponent<ShowEffectButtonView>();
        if (tShowEffect != null)
        {
            gameData.mShowSceneMiniGameClickSignal.Dispatch(tShowEffect.effectName);
        }

    }

    /// <summary>
    /// Hides the pressed button's images and the flash, shows that button's rating, plays its
    /// particles and starts the trail. After one second it marks the press finished.
    /// </summary>
    private IEnumerator showClickEffects(int pScore)
    {
        Image[] tSprites = mCurClickButton.transform.GetComponentsInChildren<Image>();
        foreach (Image tSprite in tSprites)
        {
            tSprite.enabled = false;
        }
        mFlash.SetActive(false);

        // Reads the shared mOnceScore, which equals pScore here because a coroutine runs
        // synchronously until its first yield.
        if (mOnceScore == 50) //perfect
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScorePerfect[0].SetActive(true);
                mScorePerfect[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
                // Only a perfect rating raises mClickPerfectSignal.
                gameData.mClickPerfectSignal.Dispatch();
            }
            else
            {
                mScorePerfect[1].SetActive(true);
                mScorePerfect[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
                gameData.mClickPerfectSignal.Dispatch();
            }
        }
        else if (mOnceScore == 45) //cool
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreCool[0].SetActive(true);
                mScoreCool[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
            else
            {
                mScoreCool[1].SetActive(true);
                mScoreCool[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
        }
        else if (mOnceScore == 40) //good
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreGood[0].SetActive(true);
                mScoreGood[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
            else
            {
                mScoreGood[1].SetActive(true);
                mScoreGood[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
        }
        else//miss
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreMiss[0].SetActive(true);
                mScoreMiss[0].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
            else
            {
                mScoreMiss[1].SetActive(true);
                mScoreMiss[1].GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
            }
        }

        // Trail and boom particles are left out here because showTrailingBoom starts them on its
        // own schedule.
        ParticleSystem[] tParticles = mCurClickButton.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem tParticle in tParticles)
        {
            if(tParticle != mTralling[0] && tParticle != mBoom[0] && tParticle != mTralling[1] && tParticle != mBoom[1])
                tParticle.Play();
        }

        // Runs alongside this coroutine; the score is dispatched after half a second, before this
        // coroutine resumes.
        StartCoroutine(showTrailingBoom(pScore));

        //close effect after x seceond

        yield return new WaitForSeconds(1.0f);
        // mCurClickButton names the latest press. If both presses are still in progress, this
        // coroutine served the button it does not name, so that one is marked finished. For
        // example, after pressing 1 and then 2, the first coroutine to resume finishes button 1.
        if (isButton1Clicked && isButton2Clicked)
        {
            if (mCurClickButton == mDanceButton1)
            {
                isButton2Clicked = false;
                button2Clicked = true;
            }
            else
            {
                isButton1Clicked = false;
                button1Clicked = true;
            }
        }
        else
        {
            if (mCurClickButton == mDanceButton1)
            {
                isButton1Clicked = false;
                button1Clicked = true;
            }
            else
            {
                isButton2Clicked = false;
                button2Clicked = true;
            }
        }

        // Once both presses have finished, the object removes itself.
        if (button1Clicked && button2Clicked)
        {
            DestroyObject(this.gameObject);
        }


    }

    /// <summary>
    /// Plays the pressed button's trail and tweens its trail and boom to mScoreWorldPos over 0.5
    /// seconds. It then swaps the trail for the boom and dispatches the score, so the score arrives
    /// as the trail lands.
    /// </summary>
    private IEnumerator showTrailingBoom(int pScore)
    {
        if (mCurClickButton == mDanceButton1)
        {
            mTralling[0].Play();
            LeanTween.move(mTralling[0].gameObject, mScoreWorldPos, 0.5f);
            LeanTween.move(mBoom[0].gameObject, mScoreWorldPos, 0.5f);
            yield return new  WaitForSeconds(0.5f);
            mTralling[0].Stop();
            mBoom[0].Play();

            mTShowSendScoreSignal.Dispatch (pScore);
        }
        else
        {
            mTralling[1].Play();
            LeanTween.move(mTralling[1].gameObject, mScoreWorldPos, 0.5f);
            LeanTween.move(mBoom[1].gameObject, mScoreWorldPos, 0.5f);
            yield return new WaitForSeconds(0.5f);
            mTralling[1].Stop();
            mBoom[1].Play();

            mTShowSendScoreSignal.Dispatch (pScore);
        }

    }

}
