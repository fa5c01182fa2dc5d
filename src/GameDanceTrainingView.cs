/*
 * Runs a balance mini-game for the dressed character in the training room. It switches on when
 * SelectGame receives the Balance type or when ProcessNameButtonClick receives a name in
 * selfNames. Either path binds the character's transform and animator, then runs startNewGame,
 * which resets the slider, button and timer, pans the camera and calls StartGame to begin the
 * balance animation. Signal handlers registered in OnRegister count misses toward a fail
 * animation, spawn stars on clicks and end the game at a full progress score. The flags isInGame,
 * isFailed and willShowFail are shared by the coroutines and by Update, which publishes whether a
 * train button may appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Plugins.CP;
using UnityEngine;
using UnityEngine.UI;


// 练习室模块

public class GameDanceTrainingView : GameView 
{
    /// <summary>
    /// Gates most handlers and Update; it is set only by SelectGame or ProcessNameButtonClick.
    /// </summary>
    [SerializeField] bool enableSelf = false;
    /// <summary>
    /// Names of name-buttons that activate this view; OnRegister fills in "Training_Dance" when
    /// none are set.
    /// </summary>
    [SerializeField] List<string> selfNames;

    [SerializeField] GameObject danceUIObj;
    [SerializeField] GameObject recordObj;
    [SerializeField] GameObject slider;
    [SerializeField] GameObject button;
    [SerializeField] Text timer;
    [SerializeField] GameObject newRecord;
    [SerializeField] GameObject gameOver;
    [SerializeField] GameObject balanceTip;
    public Transform targetTrans;
    public Animator targetAnimator;
    AudioSource audioSource;
    Dictionary<string, string> dicCharacterAnimAudio;

    /// <summary>
    /// Remembered x of the slider's zigzag path in GetTargetPosX; a value of 0 makes the next call
    /// pick a fresh random start.
    /// </summary>
    float lastPosX;
    bool isMoveLeft;
    /// <summary>
    /// isFailed blocks a second FailAnim and ends the Timing and SpeedAdd loops; isInGame ends the
    /// ShowTrainButton and TimeCount loops.
    /// </summary>
    bool isFailed = false;
    bool isInGame = false;
    public GameObject countDown;

    int minutes = 0;
    int seconds = 0;
    int millisecond = 0;

    /// <summary>
    /// Best time in tenths of a second, loaded by SetRecordLabel and compared with tempTime in
    /// Timing.
    /// </summary>
    int recordTime;

    [SerializeField]
    private GameObject            TimeCountPanel;

    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal {get;set;}
    [Inject]
    public GamePlayerDressController dressController {get;set;}
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public GameMainController m_MainControl { get; set; }
    [Inject]
    public GenerateTraningStarSignal mGenerateTraningStarSignal { get; set; }
    [Inject]
    public GameRequestGiftSignal gameRequestGiftSignal { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GameRecordStateModel gameRecord{ get; set; }
    [Inject]
    public GamePluginManager pluginManager {get;set;}

    [Inject]
    public ProgressBarScoreSignal progressbarScore {get;set;}

    /// <summary>
    /// One-shot hook: CalculateOver and TimeCount invoke it and then set it back to null.
    /// </summary>
    public Action OnGameOverCallBack = null;

    protected override void OnRegister()
    {
        base.OnRegister(); 
        if (selfNames == null || selfNames.Count == 0)
        {
            selfNames = new List<string>();
            selfNames.Add("Training_Dance");
        }
        // These subscriptions must be removed with the same delegates in OnUnRegister, or the
        // handlers would keep firing after the view is unregistered.
        gameData.mSelectGameSignal.AddListener(SelectGame);
        gameData.mTrainMissSignal.AddListener (OnMissControl);
        gameData.mClickTrainButtonSignal.AddListener (OnButtonClickControl);
        progressbarScore.AddListener(CalculateOver);
    }

	protected override void OnUnRegister(){
        // Pairs with the LogStartEvent that the activation paths make when enableSelf becomes
        // true.
        if (enableSelf) 
        {
            pluginManager.LogEndEvent("Gym Balancing_duration_unlocked");
        } 
        gameData.mSelectGameSignal.RemoveListener(SelectGame);
        gameData.mTrainMissSignal.RemoveListener (OnMissControl);
        gameData.mClickTrainButtonSignal.RemoveListener (OnButtonClickControl);
        progressbarScore.RemoveListener(CalculateOver);
        countDown = null;
        GameData.Instance.isTrainingBalance = false;
		base.OnUnRegister ();
	}


    /// <summary>
    /// Shared restart point for startNewGame, FailAnim and DisplayGameOver: it clears the fail
    /// state, marks the game running and re-enables the balance button.
    /// </summary>
    IEnumerator StartGame()
    {
        yield return new WaitForEndOfFrame ();
        targetAnimator.SetTrigger("StartBalance");
        isFailed = false;
        targetAnimator.SetBool("IsFailed", false);
        isInGame = true;
        button.GetComponent<GameBalanceButtonView>().enabled = true;

    }
	
    /// <summary>
    /// A progress score of 100 or more ends a running, active game and fires the callback once.
    /// </summary>
    void CalculateOver(int num)
    {
        if(num >= 100 && enableSelf && isInGame)
        {
            StopGame();
            if(OnGameOverCallBack != null)
            {
                OnGameOverCallBack();
                OnGameOverCallBack = null;
            }



        }
    }

    /// <summary>
    /// Recenters the slider and button at x = 0, resets the clock, speed and record-animation flag,
    /// and waits the same 0.8 s as the camera tween so play starts after the camera arrives.
    /// </summary>
    IEnumerator startNewGame()
    {

        slider.transform.localPosition = new Vector3(0, slider.transform.localPosition.y, slider.transform.localPosition.z);
        timer.text = "00:00:0";

        Speed = 40;
		minutes = 0;
		seconds = 0;
		millisecond = 0;
        isPlayAni = false;
        button.transform.localPosition = new Vector3(0, button.transform.localPosition.y, button.transform.localPosition.z);

        LeanTween.moveLocal (Camera.main.gameObject, new Vector3 (0, 0.9f, 3.49f), 0.8f);
        yield return new WaitForSeconds (0.8f);
        StartCoroutine ("StartGame");
    }

    /// <summary>
    /// Each loop waits a random 1–4 s, then waits out the ready, over and Idle states. It checks
    /// isInGame again because the game may have ended during those waits, and only then requests a
    /// button at the current difficulty.
    /// </summary>
    IEnumerator ShowTrainButton()
    {
		if (!isInGame)
			yield break;
		while (isInGame) 
		{
			float randomtime = UnityEngine.Random.Range (1f, 4f);
			yield return new WaitForSeconds (randomtime);
			while (targetAnimator.GetCurrentAnimatorStateInfo (0).IsName ("balance_ready") || targetAnimator.GetCurrentAnimatorStateInfo (0).IsName ("balance_over") || targetAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) 
			{
				yield return new WaitForEndOfFrame ();
			}
			if (!isInGame)
				yield break;
			gameData.mGenerButtonRandom.Dispatch (gameData.mcurSlectDegree);
			
				
		}
	}
    
    public void Update()
    {
        if (!enableSelf)
            return;
        if (targetTrans == null)
            return;
		
        // Clears IsWin once the win state is reached, so the flag set in StopGame is used a single
        // time.
        if (targetAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Base Layer.win") && targetAnimator.GetBool ("IsWin")) {
            targetAnimator.SetBool ("IsWin", false);
        }
        // Uses the same three excluded animator states that ShowTrainButton waits out, and also
        // stays false while a fail is pending.
        gameData.CanShowTrainButton = !willShowFail && isInGame && (!targetAnimator.GetCurrentAnimatorStateInfo(0).IsName("balance_ready") && 
                                      !targetAnimator.GetCurrentAnimatorStateInfo(0).IsName("balance_over") &&
                                      !targetAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));

		if (isFailed)
			return;
        if (!isInGame)
            return;

	}
    /// <summary>
    /// willShowFail is set when a fail starts and cleared by FailAnim once the animator is back in
    /// Idle.
    /// </summary>
    bool willShowFail = false;
    int missCount = 0;
    bool isPlayAni;
    /// <summary>
    /// Misses 1 and 2 only count. The third resets the count, starts FailAnim and sets
    /// willShowFail, which Update uses to block the train button.
    /// </summary>
    void OnMissControl()
    {         
        if (!enableSelf)
            return;
        if (!isInGame)
            return;
        missCount ++;

        if (missCount >= 3) {
            missCount = 0;
            StartCoroutine ("FailAnim");
            willShowFail = true;
        }
    }
    
    void OnButtonClickControl(int score,Vector3 pos)
    {
        if (!enableSelf)
            return;
        // A weak click, below 70, during the good shaking state triggers Shake.
        if (targetAnimator.GetCurrentAnimatorStateInfo (0).IsName ("balance_shaking1") && score <70 ) {
            targetAnimator.SetTrigger ("Shake");
        }


        //播星星动画
        int count = gameData.mcurSlectDegree == Degree.Easy ? UnityEngine.Random.Range(4,6) : gameData.mcurSlectDegree == Degree.Medium ? 3 : 2;
        // The count above is 4 or 5 on Easy (the integer Random.Range excludes 6), 3 on Medium and
        // 2 otherwise; the stars spawn at the click position.
        mGenerateTraningStarSignal.Dispatch (count, pos);

    }

	void CheckFailed() {
        float dis = Mathf.Abs(button.transform.localPosition.x - slider.transform.localPosition.x);
        if(dis > badX)
        {
        }
	}



    /// <summary>
    /// Distance thresholds, in local x units, between the button and the slider, used by
    /// CheckButtonPos.
    /// </summary>
    int goodX = 20;
    int badX = 146;
    /// <summary>
    /// Example: button at 100 and slider at 10 give a distance of 90, which plays shaking2. A
    /// distance of 146 or more plays nothing, and that ends the chain PlayChataterAnimation forms
    /// by calling this again.
    /// </summary>
    void CheckButtonPos()
    {
        float dis = Mathf.Abs(button.transform.localPosition.x - slider.transform.localPosition.x);
        if(dis < goodX)
        {
            StartCoroutine (PlayChataterAnimation ("Base Layer.balance_shaking1"));
            // good
        }
        else if(dis < badX)
        {
            StartCoroutine (PlayChataterAnimation ("Base Layer.balance_shaking2"));
            // bad
        }
    }

    /// <summary>
    /// Setting isInGame false also ends the ShowTrainButton and TimeCount loops.
    /// </summary>
    void StopGame()
	{  
        StopCoroutine ("ColliderMove");
        targetAnimator.SetBool ("IsFailed", true);
        isInGame = false;

		// Only an exact scene value of 100 counts as a completion, sets the win animation and
		// requests a gift.
		if(gameData.GetSceneValue(GameSceneID.TrainingRoom).Equals(100f))
		{
			targetAnimator.SetBool ("IsWin", true);
			gameRecord.BalanceSceneTimes++; 
			gameRequestGiftSignal.Dispatch (GameSceneID.TrainingRoom);
		}
    }

    /// <summary>
    /// The isFailed guard makes overlapping starts return at once. The coroutine waits for Idle,
    /// clears the miss state, and restarts unless the training room is already at 100.
    /// </summary>
    IEnumerator FailAnim()
    {
        if (isFailed)
            yield break;
        isFailed = true;
        targetAnimator.SetBool("IsFailed", true);
        while(!targetAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            yield return new WaitForEndOfFrame();
        }
        willShowFail = false;
        missCount = 0;
        if(!gameData.GetSceneValue(GameSceneID.TrainingRoom).Equals(100f))
            StartCoroutine("StartGame");
    }
    IEnumerator DisplayGameOver()
    {
        yield return new WaitForSeconds(3f);
        StartCoroutine("StartGame");
    }

    /// <summary>
    /// After Play, the state info can still report the previous state, so it polls every frame
    /// until the name matches. It then waits one clip length before chaining into CheckButtonPos.
    /// </summary>
    IEnumerator PlayChataterAnimation(string stateName)
    {
        targetAnimator.Play(stateName, 0, 0);
        
        AnimatorStateInfo animatorInfo = targetAnimator.GetCurrentAnimatorStateInfo(0);
        while (!animatorInfo.IsName(stateName))
        {
            animatorInfo = targetAnimator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(animatorInfo.length);
        if(isFailed && animatorInfo.IsName("Base Layer.balance_ready"))
            StartCoroutine(PlayChataterAnimation("Base Layer.balance_over"));
        CheckButtonPos();
    }

    /// <summary>
    /// Stops any playing sound when the main layer is muted, the animation has no mapped name, or
    /// no clip exists under Resources/Sounds.
    /// </summary>
    void PlayAnimAudio(string name)
    {
        if (!enableSelf)
            return;

        if(soundManager.IsLayerMuted(SoundLayer.Main)) {
            audioSource.Stop();
            return;
        }
        
        string strAudioName = GetCharacterAnimAudio(name);
        if(string.IsNullOrEmpty(strAudioName)) {
            audioSource.Stop();
            return;
        }
        
        AudioClip audioClip = Resources.Load("Sounds/" + strAudioName, typeof(AudioClip)) as AudioClip;
        if(audioClip == null)
        {
            audioSource.Stop();
            return;
        }
        
        audioSource.clip = audioClip;
        audioSource.Play();
    }

    /// <summary>
    /// Slider speed in local x units per second, reset to 40 by startNewGame.
    /// </summary>
    float Speed = 40;
    /// <summary>
    /// Compounds 30% every 5 s until failure: 40, 52, 67.6 and so on.
    /// </summary>
    IEnumerator SpeedAdd()
    {
        while(!isFailed)
        {
            // 每5秒 加快 30%
            yield return new WaitForSeconds(5);
            Speed += Speed * 0.3f;
        }

    }
    
    int MaxX = 255;
    /// <summary>
    /// Each leg's duration is distance divided by Speed, which keeps the speed constant. Example:
    /// from 0 to 150 at speed 40 takes 3.75 s, and the loop waits that long before picking the next
    /// target.
    /// </summary>
    IEnumerator ColliderMove()
    {
        while (true)
        {
            float targetPosx = GetTargetPosX();
            float dis = Mathf.Abs(targetPosx - slider.transform.localPosition.x);

            float time = dis / Speed;
            LeanTween.moveLocalX(slider, targetPosx, time);

            yield return new WaitForSeconds(time);
        }
    }

    /// <summary>
    /// The first target is a random integer from -255 to 254, with its sign setting the direction.
    /// Later targets alternate direction by 70–209 and are clamped to ±255. Example: -200 moving
    /// left becomes -200 + 150 = -50. A result of exactly 0 restarts the random pick.
    /// </summary>
    float GetTargetPosX()
    {
        if(lastPosX == 0)
        {
            lastPosX = UnityEngine.Random.Range(-MaxX, MaxX);
            isMoveLeft = (lastPosX < 0);
        }
        else
        {
            if(isMoveLeft)
            //往左了
            {
                isMoveLeft = false;
                lastPosX += UnityEngine.Random.Range(70, 210);
            }
            else
            {
                isMoveLeft = true;
                lastPosX -= UnityEngine.Random.Range(70, 210);
            }
        }

        lastPosX = Mathf.Clamp(lastPosX, -MaxX, MaxX);
        return lastPosX;
    }


    int tempTime;
    void StartTiming()
    {
        tempTime = 0;
        minutes = 0;
        seconds = 0;
        millisecond = 0;
        StartCoroutine("Timing");
    }

	float countTime = 0f;  //计时


    /// <summary>
    /// Ticks every 0.1 s until failure, with millisecond counting tenths. Example: tempTime 653
    /// shows "01:05:3". Once tempTime passes recordTime, the record label follows the live time,
    /// and its animation plays once because of isPlayAni.
    /// </summary>
    IEnumerator Timing()
    {
        while(!isFailed)
        {
            yield return new WaitForSeconds(0.1f);
            tempTime ++;
            millisecond ++;
            if(millisecond == 10)
            {
                seconds ++;
                millisecond = 0;
                if(seconds%3 == 0) 
                {
                    int value = 0;
                    switch (gameRecord.BalanceSceneTimes) 
                    {
                    case 1:
                        value = starVale [0];
                        break;
                    case 2:
                        value = starVale [1];
                        break;
                    case 3:
                        value = starVale [2];
                        break;
                    default:
                        value = starVale [3];
                        break;
                    }
                }
            }

            if(seconds == 60)
            {
                minutes ++;
                seconds = 0;
            }
            string temp = string.Empty;
            if(minutes < 10)
            {
                temp = "0" + minutes + ":";
            }
            else
            {
                temp = minutes + ":";
            }


            if(seconds < 10)
            {
                temp = temp + "0" + seconds + ":";
            }
            else
            {
                temp = temp + seconds + ":";
            }

            temp = temp + millisecond;

            timer.text = temp;
            if(tempTime > recordTime)
            {

                recordObj.GetComponentInChildren<UnityEngine.UI.Text>().text = timer.text;
                if(!isPlayAni)
                {
                    isPlayAni = true;
                    recordObj.GetComponentInChildren<UnityEngine.Animation>().Play();
                }
            }

        }
    }

    /// <summary>
    /// Returns an empty string for unmapped names, which makes PlayAnimAudio stop the audio.
    /// </summary>
    public string GetCharacterAnimAudio(string pTargetAnimName)
    {
        if(dicCharacterAnimAudio.ContainsKey(pTargetAnimName)) {
            return dicCharacterAnimAudio[pTargetAnimName];
        }
        return string.Empty;
    }

    /// <summary>
    /// Splits tenths into minutes, seconds and tenths. Example: 753 becomes 1, 15 and 3, shown as
    /// "01:15:3". Without the key, both the label and recordTime stay unchanged.
    /// </summary>
    void SetRecordLabel()
    {

        if(gameRecord.HasKey("Training_Balance_Time"))
        {
            
            recordTime = gameRecord.GetInt("Training_Balance_Time");
            int m = recordTime / 600;
            int s = (recordTime % 600) / 10;
            int mi = ((recordTime % 600) % 10);
            string temp = string.Empty;
            if(m < 10)
            {
                temp = "0" + m + ":";
            }
            else
            {
                temp = m + ":";
            }
            
            
            if(s < 10)
            {
                temp = temp + "0" + s + ":";
            }
            else
            {
                temp = temp + s + ":";
            }
            
            temp = temp + mi;
            
            recordObj.GetComponentInChildren<UnityEngine.UI.Text>().text = temp;
        }
    }
    #region call back
    /// <summary>
    /// "BlanceTip" only dismisses the tip and stores the flag. Any other name turns the view on or
    /// off, and unlike SelectGame this path also shows the dance UI and the record label.
    /// </summary>
    void ProcessNameButtonClick(string pTargetName)
    {

        if (pTargetName == "BlanceTip") {
            gameRecord.SetData ("Training_Balance_Tip", true);
            balanceTip.SetActive(false);
            return;
        }
            
        enableSelf = selfNames.Contains(pTargetName);
		targetTrans = enableSelf ? dressController.mCharacterTrans : null;
		targetAnimator = enableSelf ?dressController.mCharacterTrans.GetComponent<Animator>() : null;
        if (enableSelf) 
        {
            pluginManager.LogStartEvent("Gym Balancing_duration_unlocked");
            GameData.Instance.isTrainingBalance = true;
            StartCoroutine ("startNewGame");
            danceUIObj.SetActive(true);
            SetRecordLabel();
            recordObj.SetActive(true);

            // Reuses an existing AudioSource or adds one, with spread 0 and no autoplay.
            audioSource = GetComponent<AudioSource>() == null ? gameObject.AddComponent<AudioSource>() : GetComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.spread = 0;

		}

    }

    /// <summary>
    /// type is what SelectGame matches against; OneGameTime is the round length in seconds for
    /// TimeCount.
    /// </summary>
    TrainGameType type = TrainGameType.Balance;
    float OneGameTime = 20f;
    void SelectGame(TrainGameType type)
    {

        // Any other game type turns this view off and clears its character references.
        enableSelf = type == this.type;
        targetTrans = enableSelf ? dressController.mCharacterTrans : null;
        targetAnimator = enableSelf? dressController.mCharacterTrans.GetComponent<Animator>() : null;
        if (enableSelf) 
        {
            pluginManager.LogStartEvent("Gym Balancing_duration_unlocked");
            GameData.Instance.isTrainingBalance = true;
            StartCoroutine ("startNewGame");
            

            audioSource = GetComponent<AudioSource>()==null?gameObject.AddComponent<AudioSource>():GetComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.spread = 0;
            
        }
    }

    /// <summary>
    /// Indexed in Timing by BalanceSceneTimes: 1 gives 20, 2 gives 20, 3 gives 15, and any other
    /// count gives 10.
    /// </summary>
    int[] starVale = new int[]{20, 20,  15, 10};



    #endregion
    /// <summary>
    /// Does nothing without a panel. It waits for isInGame, adds 0.1 s per tick and shows mm:ss:t
    /// (75.3 gives "01:15:3"). At OneGameTime it stops the game, hides the panel and fires the
    /// callback once.
    /// </summary>
    IEnumerator TimeCount()
    {
        if(TimeCountPanel == null)
            yield break;

        countTime = 0f;
        while(!isInGame)
            yield return new WaitForEndOfFrame();
        TimeCountPanel.SetActive(true);
        Text timeText = TimeCountPanel.transform.FindChild("Timer").GetComponent<Text>();
        while(isInGame)
        {
            yield return new WaitForSeconds(0.1f);
            countTime += 0.1f;
            Debug.LogError("------" + countTime + "------" + isInGame);
            timeText.text = string.Format("{0:D2}:{1:D2}:{2:D1}", (int)countTime/60, (int)countTime%60, (int)(countTime % 1 * 10));
            if(countTime >= OneGameTime)
            {
                StopGame();
                TimeCountPanel.SetActive(false);
                    if(OnGameOverCallBack != null)
                    {
                        OnGameOverCallBack();
                        OnGameOverCallBack = null;
                    }
                yield break;
            }
        }
    }

}
