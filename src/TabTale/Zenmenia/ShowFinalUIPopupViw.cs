/*
 * A popup view whose behaviour depends on targetDanceStep, set in the inspector. Start shows star
 * progress, Finished flies a captured screenshot to the top-left corner, and ShowFinalScore counts
 * up score bars, total, fans and cups and may show a judge dialog. ViewVideo previews a random
 * stage background with a teaching tip, and DesignStage slides in a mentor tip. Start always calls
 * InitUIs first, then plays the entry tweens for its step; coroutines and LeanTween value tweens
 * drive the counting through shared fields such as totalTempScore, timeCount and
 * finishedCupEffectList. Button clicks arrive through nameButtonSingal, which is subscribed in
 * OnRegister and released in OnUnRegister, and closing always goes through AppModalView.Close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine.Purchasing;
using TabTale.Publishing;

namespace TabTale.Zenmenia
{
	public class ShowFinalUIPopupViw : GameView
	{
		[Inject] public GameRecordStateModel recordStateModel { get; set; }
		[Inject] public GameData gameData { get; set; }
		[Inject] public HandleCommonNameButtonSignal handleNameButtonSignal { get; set; }
		[Inject] public GamePluginManager pluginManager { get; set; }
		[Inject] public SoundManager soundManager { get; set; }
		[Inject] public GamePlayerDressController dressController { get; set; }
		[Inject] public GameCommonNameButtonSignal nameButtonSingal { get; set;	}
		[Inject] public GameMainController mainController { get; set; }
		[Inject] public DownEventSignal fingerDownSignal { get; set; }
		/// <summary>
		/// In ShowFinalScore, Start moves this horizontally to the midpoint between the store's
		/// RightPoint and bottomLeftAnchor, then scales it in; DisappearPopupView scales it out
		/// before closing.
		/// </summary>
		public GameObject effectParent;
		public GameObject grayBg;
		public DanceStep targetDanceStep;
		public GameObject videoCaptureImage;
		public GameObject videoCaptureFlyImage;
		public GameObject topLeftParent;
		public ParticleSystem flashParticle;
		public GameObject closeButton;
		/// <summary>
		/// Cup images, one per slot; ProcessCups reveals indices 0 to cupsNum-1, so three entries
		/// are needed when three cups are awarded. Each parent holds the cup background Image and a
		/// ParticleSystem.
		/// </summary>
		public GameObject[] yellowStars;
		public GameObject scoreTextParent;
		/// <summary>
		/// totalScore is loaded from gameData in InitUIs before StartProcessSingleSocres starts; it
		/// picks the cup count in ProcessCups and caps the displayed total in AddTotalScore.
		/// </summary>
		private int totalScore = 0;
		private int fansNum = 0;
		/// <summary>
		/// Index 0 is centred horizontally and index 1 is pushed far below the screen in InitUIs;
		/// all are scaled from zero and popped in after the score reveal.
		/// </summary>
		public GameObject[] effectButtons;
		public GameObject particleParent;
		public GameObject homeButton;
		public Sprite[] cupSprites;
		public Sprite[] cupSpriteBgs;
		public Sprite fullScoreShineSprite;
		public GameObject judgeDialogUI;
		public GameObject judgeBgShield;
		public GameObject bottomLeftAnchor;
		/// <summary>
		/// Indices of cups whose reveal effect has already played, so a cup is never animated
		/// twice; fewer than three entries sends the tip hand to effectButtons[1].
		/// </summary>
		private List<int>finishedCupEffectList = new List<int>();
		public GameObject storeUIParent;
		public Text needStarText;
		public Image percentFillImage;
		public RawImage previewVideoImage;
		public GameObject tipShieldParent;
		public GameObject tipHandEffect;
		public Text votingFansText;
		public GameObject designStageTipUI;
		public GameObject dialogUIParent;
		/// <summary>
		/// Becomes true only after the DesignStage dialog has finished scaling in, so a
		/// DesignStagePopupClose click before then is ignored and the entry tween is not cut short.
		/// </summary>
		private bool canClose;
		/// <summary>
		/// The click listener added here is removed in OnUnRegister; the two calls must stay paired
		/// or a destroyed view keeps receiving button names.
		/// </summary>
		protected override void OnRegister()
		{
			base.OnRegister();
			nameButtonSingal.AddListener (ProcessNameButtonClicks);
		}
		/// <summary>
		/// Removes both signal listeners and stops the pending tip coroutine, so no callback
		/// reaches this view after teardown, and clears the shared curRandomVideoData in gameData.
		/// </summary>
		protected override void OnUnRegister()
		{
			videoCaptureImage = null;
			videoCaptureFlyImage = null;
			topLeftParent = null;
			flashParticle = null;
			for (int i = 0; i < yellowStars.Length; i++) {
				yellowStars [i] = null;
			}
			yellowStars = null;
			scoreTextParent = null;
			gameData.curRandomVideoData = null;
			nameButtonSingal.RemoveListener (ProcessNameButtonClicks);
			gameData.feedTipHandFinishedSignal.RemoveListener (onHandTipFinishedEvent);
			if(null != showTipCoro)
				StopCoroutine (showTipCoro);
			base.OnUnRegister ();
		}
		void Start ()
		{
			InitUIs ();

			// Only ShowFinalScore and DesignStage have entry animations here; the other steps rely
			// on what InitUIs set up.
			switch (targetDanceStep) {
			case DanceStep.ShowFinalScore:
				for (int i = 0; i < yellowStars.Length; i++)
				{
                    yellowStars[i].transform.localScale = Vector3.zero;
				}
				if (StoreData.Instance.IsPurchased(GameProductID.FullVersion)) {
					storeUIParent.transform.localScale = Vector3.zero;
					storeUIParent.transform.localPosition = Vector3.zero;
				} else {
					pluginManager.LogEvent("StageScore_popup_impression_with_special_offer");
					pluginManager.LogEvent("Special_offer_impression");
				}
				// The RightPoint child must exist. Only x is taken from the midpoint, so vertical
				// placement stays as designed; e.g. RightPoint x 4 and anchor x -2 give x 1.
				Transform rightPoint = storeUIParent.transform.FindChild ("RightPoint");
				Vector3 mid = (rightPoint.transform.position + bottomLeftAnchor.transform.position)*0.5f;
				Vector3 localScale =  effectParent.transform.position;
				localScale.x = mid.x;
				effectParent.transform.position = localScale ;
				// The design-time scale is captured before zeroing so the easeOutBack tween
				// returns to it; ignoring time scale lets it play while game time is paused.
				localScale = storeUIParent.transform.localScale;
				storeUIParent.transform.localScale = Vector3.zero;
				LeanTween.scale(storeUIParent, localScale, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
				localScale = effectParent.transform.localScale;
				effectParent.transform.localScale = Vector3.zero;
				LeanTween.scale(effectParent, localScale, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
				break;
			case DanceStep.DesignStage:
				// The mentor dialog starts at zero scale; the tip slides to x -168, then
				// OnDesignStagePopupShowed scales the dialog in and finally enables closing.
				Text dialogUIText =  dialogUIParent.GetComponentInChildren<Text> ();
				dialogUIText.text = GameLocalization.Get("txt_tutorial_18_1_mentor");
				dialogUIParent.transform.localScale = Vector3.zero;
				LeanTween.moveLocalX (designStageTipUI, -168, 0.6f).setIgnoreTimeScale(true).setOnComplete (OnDesignStagePopupShowed);
				break;
			}
		}
		private void OnDisable()
		{
			// Hides the celebration particles whenever the view is disabled so they do not linger.
			if(particleParent != null)
				particleParent.SetActive (false);
		}
		public void DisappearPopupView ()
		{
			switch (targetDanceStep) {
			case DanceStep.ShowFinalScore:
				// Zeroing timeCount ends the judge-dialog wait loop in StartProcessSingleSocres,
				// which runs only while timeCount is ahead of Time.time.
				timeCount = 0;
				// Close runs when the effectParent tween completes; the store tween has the same
				// 0.3 s length so both finish together.
				LeanTween.scale(effectParent, Vector3.zero, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(GetComponent<AppModalView>().Close);
				LeanTween.scale(storeUIParent, Vector3.zero, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack);
				break;
			}
		}
		private void ProcessStarPercentValue (float pPercent)
		{
		}
		private void InitUIs ()
		{
			switch (targetDanceStep) {
			case DanceStep.Start:
				// Float casts avoid integer division; e.g. 3 of 10 stars shows "3/10" and fill
				// 0.3.
				needStarText.text = recordStateModel.currentStar.ToString () + "/" + recordStateModel.maxStar;
				percentFillImage.fillAmount = (float)recordStateModel.currentStar / (float)recordStateModel.maxStar;
				break;
			case DanceStep.Finished:
				StartCoroutine (StartProcessCaptureUI ());
				break;
			case DanceStep.ShowFinalScore:
				// The judge dialog is parked off to the right at x 1200 with its text collapsed;
				// StartProcessSingleSocres brings it in on the third completion.
				judgeBgShield.SetActive (false);
				Vector3 dialogUltLocalPos = judgeDialogUI.transform.localPosition;
				dialogUltLocalPos.x = 1200;
				judgeDialogUI.transform.localPosition = dialogUltLocalPos;
				judgeDialogUI.transform.FindChild ("TextParent").localScale = Vector3.zero;
				// A negative rank is treated as 99. The index is rank/20 clamped to 0..4, so
				// cupSprites and cupSpriteBgs need five entries; rank 45 gives 2, and rank -1
				// becomes 99, which gives 4.
				int finalValue = (recordStateModel.rankValue >= 0) ? recordStateModel.rankValue : 99;
				int cupsIndex = Mathf.Clamp (finalValue / 20, 0, 4);
				for (int i = 0; i < yellowStars.Length; i++) {
					yellowStars [i].GetComponent<Image> ().sprite = cupSprites [cupsIndex];
					yellowStars [i].GetComponent<Image> ().SetNativeSize ();
					yellowStars [i].transform.parent.GetComponent<Image> ().sprite = cupSpriteBgs [cupsIndex];
					yellowStars [i].transform.parent.GetComponent<Image> ().SetNativeSize ();
				}
					// Only tip index 10 is acted on; see onHandTipFinishedEvent.
					gameData.feedTipHandFinishedSignal.AddListener (onHandTipFinishedEvent);
					effectButtons[1].transform.localPosition = Vector3.down * 90000;
					Vector3 localPos = effectButtons [0].transform.localPosition;
					localPos.x = 0;
					effectButtons [0].transform.localPosition = localPos;
					// The home button stays hidden for the first two shows.
					bool isFirst = recordStateModel.showTimes <= 2;
					if (isFirst)
					{
						homeButton.transform.localScale = Vector3.zero;
					}
				// These Text objects must be found before the count-up tweens start, because
				// AddTotalScore and onAddFans write to them every frame.
				fansScoreText = scoreTextParent.transform.FindNode("Total_FansScore",true).GetComponent<Text>();
				totalScoreText = scoreTextParent.transform.FindNode ("Total_Score", true).GetComponent<Text> ();
				totalScoreText.text = "+" + totalScore.ToString ();
				fansScoreText.text = fansNum.ToString ();

					styleScore =  gameData.styleScore;
					fitnessScore = gameData.fitnessScore;
					danceScore = gameData.danceScore;
					// Example: 80 + 90 + 75 = 245, which is above 241, so three cups before any
					// completion-count override in ProcessCups.
					totalScore = gameData.styleScore + gameData.fitnessScore + gameData.danceScore;
					fansNum = gameData.fansNum;
					StartCoroutine (StartProcessSingleSocres ());
				break;
			case DanceStep.ViewVideo:
				// Integer Random.Range excludes its upper bound, so fans run 2000 to 5900 and the
				// video index 1 to 5, matching stage_background_1 to stage_background_5 in
				// Resources.
				votingFansText.text = UnityEngine.Random.Range (2000, 5901).ToString ();
				gameData.curRandomVideoIndex = UnityEngine.Random.Range (1, 6);
				Texture targetTexture =  (Resources.Load("stage_background_"+ gameData.curRandomVideoIndex.ToString(),typeof(Texture)) as Texture);
				previewVideoImage.texture =targetTexture;
				RectTransform currRect = previewVideoImage.GetComponent<RectTransform> ();
				// Aspect-fill crop: the uvRect shrinks along the axis where the texture overflows
				// the rect and centres the window. E.g. texture 1000x2000 in a 500x500 rect gives
				// realHeight 1000, height 0.5 and y 0.25, showing the middle half.
				bool isHeight1 = ((float)targetTexture.height / (float)targetTexture.width) > (currRect.GetHeight() / currRect.GetWidth());
				Rect currRect0 = previewVideoImage.GetComponent<RawImage>().uvRect;
				if (isHeight1)
				{
					float realHeight = (currRect.GetWidth() / targetTexture.width) * targetTexture.height;
					currRect0.height = currRect.GetHeight() / realHeight;
					currRect0.y = (Mathf.Abs(1-currRect0.height))/2;
				}
				else
				{
					// Same crop horizontally when the texture is wider than the rect.
					float realWight = (currRect.GetHeight() / targetTexture.height) * targetTexture.width;
					currRect0.width = currRect.GetWidth() / realWight;
					currRect0.x = (Mathf.Abs(1-currRect0.width))/2;
				}
				previewVideoImage.GetComponent<RawImage>().uvRect = currRect0;
				EnableTeachTip (true);
				break;
			}
		}
		IEnumerator StartProcessCaptureUI ()
		{
			string pTexturePath = pluginManager.GetTexturePersistentDataPath (gameData.curRecordVideoData.preViewTexturePath);
			Debug.LogWarning("preViewTexturePath "+ pTexturePath);
			string pHeaderPath = (Application.platform == RuntimePlatform.Android) ? "file://" : "file://";
			pTexturePath =  pHeaderPath + pTexturePath;
			// Both images share the temporary screen capture and receive the same aspect-fill
			// uvRect computed below.
			Texture2D pPreViewTexture = pluginManager.TempScreenCaptureTexture;
			videoCaptureImage.GetComponent<RawImage> ().texture = pPreViewTexture;
			videoCaptureFlyImage.GetComponent<RawImage> ().texture =  pPreViewTexture;

			RectTransform pRect = videoCaptureImage.GetComponent<RectTransform> ();
			bool pBaseWeightOrHeight = ((float)pPreViewTexture.height / (float)pPreViewTexture.width) > (pRect.GetHeight() / pRect.GetWidth());
			Rect pRealRect = videoCaptureImage.GetComponent<RawImage>().uvRect;
			if (pBaseWeightOrHeight)
			{
				float pRealHeight = (pRect.GetWidth() / pPreViewTexture.width) * pPreViewTexture.height;
				pRealRect.height = pRect.GetHeight() / pRealHeight;
				pRealRect.y = (Mathf.Abs(1-pRealRect.height))/2;
			}
			else
			{
				float pRealWight = (pRect.GetHeight () / pPreViewTexture.height) * pPreViewTexture.width;
				pRealRect.width = pRect.GetWidth() / pRealWight;
				pRealRect.x = (Mathf.Abs(1-pRealRect.width))/2;
			}

			videoCaptureImage.GetComponent<RawImage> ().uvRect=pRealRect;
			videoCaptureFlyImage.GetComponent<RawImage> ().uvRect=pRealRect;

			// Timeline: 2.5 s idle, then flash and shutter sound 0.2 s later, a 0.3 s pause, a 0.5
			// s fly-and-shrink to topLeftParent, then the corner pulse and the close button.
			yield return new WaitForSeconds (2.5f);
			if (flashParticle != null) {
				flashParticle.Play ();
				yield return new WaitForSeconds (0.2f);
				soundManager.PlaySound (CustomSoundMapping.Map.CommonScreenShot, SoundLayer.Main);
			}
			yield return new WaitForSeconds(0.3f) ;
			LeanTween.move (videoCaptureFlyImage, topLeftParent.transform.position , 0.5f);
			LeanTween.scale (videoCaptureFlyImage, Vector3.zero , 0.5f);
			yield return new WaitForSeconds (0.5f);
			Animation anim = topLeftParent.GetComponent<Animation>();
			if(anim != null)
			{
				// The Animation must hold a state named GoldScaleChange; it plays at double speed.
				anim["GoldScaleChange"].speed = 2;
				anim.Play ();
			}
			closeButton.SetActive (true);
			yield return new WaitForSeconds(0.1f);
			handleNameButtonSignal.Dispatch ("ViewVideoClose");
		}

		IEnumerator ShowEffectButtons ()
		{
			yield return new WaitForSeconds(1f);
		}

		IEnumerator StartProcessSingleSocres ()
		{
			// The shield blocks input while the scores count up; it is lowered at the end or once
			// the judge dialog is ready.
			judgeBgShield.SetActive(true);
			for (int i = 0; i < effectButtons.Length; i++) 
			{
				effectButtons[i].transform.localScale = Vector3.zero;
			}


			lookScoreImage = scoreTextParent.transform.FindNode("Look_Score",true).GetComponent<Image>();
			shapeScoreImage = scoreTextParent.transform.FindNode("Shape_Score",true).GetComponent<Image>();
			danceScoreImage = scoreTextParent.transform.FindNode("Dance_Score",true).GetComponent<Image>();
			lookScoreImage.fillAmount = 0;
			lookScoreImage.GetComponentInChildren<Text>().text = 0 +" / "+ maxStyleScore.ToString ();
			shapeScoreImage.fillAmount = 0;
			shapeScoreImage.GetComponentInChildren<Text>().text =0 + " / "+ maxFitnessScore.ToString ();
			danceScoreImage.fillAmount = 0;
			danceScoreImage.GetComponentInChildren<Text>().text = 0 + " / "+ maxDanceScore.ToString ();
			yield return new WaitForSeconds (0.3f);
			totalTempScore = 0;
			// Cups are revealed in parallel with the bar count-up.
			StartCoroutine (ProcessCups ());
			// The fans tween lasts one second per non-zero category, matching the waits below;
			// e.g. style 80, fitness 0, dance 60 gives 2 s.
			int totalTime = 0;
			if (styleScore > 0) {
				totalTime++;
			}
			if (fitnessScore > 0) {
				totalTime++;
			}
			if (danceScore > 0) {
				totalTime++;
			}

			LeanTween.value (gameObject, 0, (float)fansNum, (float)totalTime).setOnUpdate (onAddFans);
			// Each category tween always starts, but only a non-zero score adds a 1 s pause, so
			// empty categories do not delay the sequence.
			LeanTween.value (gameObject, 0, (float)styleScore, 1f).setOnUpdate (ProcessAddLookScore);
			if (styleScore > 0) {
				soundManager.PlaySound (CustomSoundMapping.Map.ShowScoreEffect, SoundLayer.Main);
				yield return new WaitForSeconds (1);
			}
			// totalTempScore holds the finished categories, so AddTotalScore shows a running sum;
			// with style 80, the fitness tween at 40 displays +120.
			totalTempScore += styleScore;
			LeanTween.value (gameObject, 0, (float)fitnessScore, 1f).setOnUpdate (ProcessAddShapeScore);
			if (fitnessScore > 0) {
				soundManager.PlaySound (CustomSoundMapping.Map.ShowScoreEffect, SoundLayer.Main);
				yield return new WaitForSeconds (1);
			}
			totalTempScore += fitnessScore;
			LeanTween.value (gameObject, 0, (float)danceScore, 1f).setOnUpdate (ProcessAddDanceScore);
			if (danceScore > 0) {
				soundManager.PlaySound (CustomSoundMapping.Map.ShowScoreEffect, SoundLayer.Main);
				yield return new WaitForSeconds (1);
			}
			soundManager.PlaySound (CustomSoundMapping.Map.BubbleClick, SoundLayer.Main);
			for (int i = 0; i < effectButtons.Length; i++) 
			{
				LeanTween.scale(effectButtons[i],Vector3.one,0.7f).setEase(LeanTweenType.easeOutElastic);
			}
			yield return new WaitForSeconds (0.7f);
			tipTargetTrans = finishedCupEffectList.Count < 3 ? effectButtons [1].transform : effectButtons [0].transform;
			// Index 10 marks this tip; when it reports finished, onHandTipFinishedEvent starts the
			// idle timer.
			gameData.showFeedTipHandSignal.Dispatch (10,false,new Vector3[]{ effectButtons[0].transform.position,effectButtons[0].transform.position });

			// The judge dialog appears only when the completion count is exactly 3.
			if (recordStateModel.ShowCompleteTimes == 3) {
				LeanTween.moveLocalX(judgeDialogUI, 300f, 0.3f);
                yield return new WaitForSeconds (0.3f);
				soundManager.PlaySound (CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
                Text pText = judgeDialogUI.GetComponentInChildren<Text>();
				pText.text = GameLocalization.Get("txt_story_4_1_judge");
				LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
				yield return new WaitForSeconds (0.3f);
				judgeBgShield.SetActive(false);
				// Any tap ends the wait early by zeroing timeCount; AddOnce means only the first
				// tap is handled.
				System.Action<FingerDownEvent> onFingerDown = (gesture)=>{
					timeCount = 0;
					soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick,SoundLayer.Main);
				};
				fingerDownSignal.AddOnce(onFingerDown);
				// The deadline is 8 s away; the hint hand appears once under 4 s remain, checked
				// each frame.
				timeCount = UnityEngine.Time.time + 8;
				bool tipShowed = false;
				Transform tip = judgeDialogUI.transform.FindNode ("TipHandParent", true).GetChild(0);
				while(timeCount > UnityEngine.Time.time)
				{
					if(!tipShowed && (timeCount < UnityEngine.Time.time + 4 && tip != null))
					{
						tipShowed = true;
						tip.gameObject.SetActive(true);
					}
					yield return new WaitForEndOfFrame();
				}
				// Needed when the wait timed out, since the one-shot listener is still attached
				// then.
				fingerDownSignal.RemoveListener(onFingerDown);
				if(tip != null)
				{
					tip.gameObject.SetActive(false);
				}
				// The text shrinks out first, then the dialog slides back to its parked x of 1200.
				LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(()=>{
					LeanTween.moveLocalX (judgeDialogUI, 1200, 0.3f);
				});
			} else {
				judgeBgShield.SetActive(false);
			}
		}
		/// <summary>
		/// Called every frame by the style tween. Fill is the value over the maximum, and the text
		/// is clamped to styleScore; e.g. 55.7 of 100 shows fill 0.557 and "55 / 100". Reaching
		/// full enables the alpha and scale effect views under the bar's parent.
		/// </summary>
		private void ProcessAddLookScore (float pScore)
		{
				lookScoreImage.fillAmount = Mathf.Clamp(pScore / maxStyleScore, 0, 1);
				lookScoreImage.GetComponentInChildren<Text> ().text = Mathf.Clamp ((int)pScore, 0, styleScore).ToString () + " / " + maxStyleScore.ToString ();
				if (lookScoreImage.fillAmount >= 1) {
						GameLeanTweenAlphaView[] pAlphaGos = lookScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenAlphaView> ();
						for (var i = 0; i < pAlphaGos.Length; i++) {
								pAlphaGos [i].GetComponent<Image> ().enabled = true;	
								pAlphaGos [i].enabled = true;	
						}
						GameLeanTweenScaleView[] pScaleGos = lookScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenScaleView> ();
						for (var i = 0; i < pScaleGos.Length; i++) {
								pScaleGos [i].GetComponent<Image> ().enabled = true;
								pScaleGos [i].enabled = true;	
						}
				}
				AddTotalScore (pScore);
		}
		/// <summary>
		/// Same pattern as ProcessAddLookScore for the fitness bar.
		/// </summary>
		private void ProcessAddShapeScore (float pScore)
		{
			shapeScoreImage.fillAmount = Mathf.Clamp(pScore / maxFitnessScore, 0, 1);
			shapeScoreImage.GetComponentInChildren<Text>().text = Mathf.Clamp((int)pScore, 0, fitnessScore).ToString() + " / "+ maxFitnessScore.ToString ();
			if (shapeScoreImage.fillAmount >= 1) {
				GameLeanTweenAlphaView[] pAlphaGos = shapeScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenAlphaView> ();
				for (var i = 0; i < pAlphaGos.Length; i++) {
					pAlphaGos [i].GetComponent<Image> ().enabled = true;	
					pAlphaGos [i].enabled = true;	
				}
				GameLeanTweenScaleView[] pScaleGos = shapeScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenScaleView> ();
				for (var i = 0; i < pScaleGos.Length; i++) {
					pScaleGos [i].GetComponent<Image> ().enabled = true;
					pScaleGos [i].enabled = true;	
				}
			}
			AddTotalScore (pScore);
		}

		/// <summary>
		/// Same pattern as ProcessAddLookScore for the dance bar.
		/// </summary>
		private void ProcessAddDanceScore (float pScore)
		{
			danceScoreImage.fillAmount = Mathf.Clamp(pScore / maxDanceScore, 0, 1);
			danceScoreImage.GetComponentInChildren<Text>().text = Mathf.Clamp((int)pScore, 0, danceScore).ToString() + " / " + maxDanceScore.ToString ();
			if (danceScoreImage.fillAmount >= 1) {
				GameLeanTweenAlphaView[] pAlphaGos = danceScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenAlphaView> ();
				for (var i = 0; i < pAlphaGos.Length; i++) {
					pAlphaGos [i].GetComponent<Image> ().enabled = true;	
					pAlphaGos [i].enabled = true;	
				}
				GameLeanTweenScaleView[] pScaleGos = danceScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenScaleView> ();
				for (var i = 0; i < pScaleGos.Length; i++) {
					pScaleGos [i].GetComponent<Image> ().enabled = true;
					pScaleGos [i].enabled = true;	
				}
			}
			AddTotalScore (pScore);
		}
		IEnumerator ProcessCups ()
		{
			int cupsNum = 0;
			// Thresholds are above 241 for 3 cups, 122 to 241 for 2, 1 to 121 for 1, and 0
			// otherwise. Completion counts 1 to 5 then override this with fixed counts.
			if (totalScore > 241) 
			{
				cupsNum = 3;
			} 
			else if(totalScore > 121)
			{
				cupsNum = 2;
			}
			else if(totalScore > 0)
			{
				cupsNum = 1;
			}
			switch (recordStateModel.ShowCompleteTimes) {
			case 1:
				cupsNum = 2;
				break;
			case 2:
				cupsNum = 3;
				break;
			case 3:
				cupsNum = 2;
				break;
			case 4:
				cupsNum = 1;
				break;
			case 5:
				cupsNum = 3;
				break;
			}

			// Example: a completion count of 4 reveals one cup whatever the score, after this 0.8
			// s delay.
			yield return new WaitForSeconds (0.8f);
			// Cups reveal 0.8 s apart, each with its parent's particles, a sound and an elastic
			// scale from zero.
			for (int i = 0; i < cupsNum; i++) 
			{
				if(!finishedCupEffectList.Contains(i))
				{
				    finishedCupEffectList.Add(i);
					yellowStars [i].transform.localScale =  Vector3.zero;
				    yellowStars[i].transform.parent.GetComponentInChildren<ParticleSystem>().Play ();
					soundManager.PlaySound (CustomSoundMapping.Map.ShowStarEffect, SoundLayer.Main);
					LeanTween.scale (yellowStars [i], Vector3.one , 0.8f).setEase (LeanTweenType.easeOutElastic);
					yield return new WaitForSeconds (0.8f);
				}
			}
			// Three cups add an extra sound and play particleParent together with its child
			// systems.
			if(cupsNum == 3)
			{
				soundManager.PlaySound(new List<string>(){"9.99"},SoundLayer.Main);
				particleParent.GetComponent<ParticleSystem>().Play(true);
			}				
		}
		/// <summary>
		/// Adds the current category's tween value to the finished categories, clamped to
		/// 0..totalScore, so float overshoot never shows above the real total.
		/// </summary>
		private void AddTotalScore (float pScore)
		{
			float targetTotalScore = Mathf.Clamp(totalTempScore + pScore, 0, totalScore);
							totalScoreText.text = "+" + ((int)(targetTotalScore)).ToString ();
		}
		private void onAddFans (float pFans)
		{
			// Called per frame by the fans tween; the value is truncated, not rounded.
			fansScoreText.text = ((int)pFans).ToString ();
		}
		void OnDesignStagePopupShowed ()
		{
			soundManager.PlaySound (CustomSoundMapping.Map.OpenNextButton,SoundLayer.Main);
			LeanTween.scale (dialogUIParent, Vector3.one, 0.4f).setOnComplete (onDialogUIParentShow);
		}
		void onDialogUIParentShow ()
		{
			canClose = true;
		}
		private void ProcessNameButtonClicks (string pName)
		{
			// VotingClosePopup re-dispatches on the same signal; this handler has no case for
			// VotingFinishedToScore, so it ignores that echo.
			switch (pName) {
			case "VotingPlayButton":
				EnableTeachTip (false);
				previewVideoImage.transform.parent.localScale = Vector3.zero;
				break;
			case "VotingClosePopup":
				GetComponent<AppModalView>().Close();
				nameButtonSingal.Dispatch ("VotingFinishedToScore");
				break;
			case "DesignStagePopupClose":
				if (canClose) {
					// Slides the tip off to x 980 and closes on completion.
					LeanTween.moveLocalX (designStageTipUI, 980, 0.3f).setOnComplete(GetComponent<AppModalView>().Close);
				}
				break;
			case "ShowConfirmOk":
				DisappearPopupView ();
				break;
			case "FinalScoreSpecialOffer":
				pluginManager.LogEvent("StageScore_popup_click_on_special_offer");
				pluginManager.LogEvent("Special_offer_click");
				break;
			}
		}
		private void EnableTeachTip (bool pEnable)
		{
			// The tip shows only when enabling and ShowVideoTotalNum is exactly 1; every other
			// case hides both parts.
			if (recordStateModel.ShowVideoTotalNum != 1 || !pEnable) {
				tipShieldParent.transform.localScale = Vector3.zero;
				tipHandEffect.SetActive (false);
			} else {
				tipShieldParent.transform.localScale =Vector3.one;;
				tipHandEffect.SetActive (true);
			}
		}
		private static Dictionary<string,int> bkw;
		/// <summary>
		/// Denominators for the bar fills and the "/ 100" labels.
		/// </summary>
		private int maxStyleScore = 100;
		private int maxFitnessScore = 100;
		private int maxDanceScore = 100;
		private int styleScore = 0;
		private int fitnessScore = 0;
		private int danceScore = 0;
		/// <summary>
		/// Seconds without interaction before the tip hand is shown again.
		/// </summary>
		public float unhandleTime = 3;
		/// <summary>
		/// Deadline in Time.time seconds for the judge dialog; 0 ends the wait.
		/// </summary>
		private float timeCount = 0;
		private Image lookScoreImage;
		private Image shapeScoreImage;
		private Image danceScoreImage;
		private Text totalScoreText;
		private Text fansScoreText;
		private float totalTempScore = 0;
		private Transform tipTargetTrans;
		void onHandTipFinishedEvent (int pIndex)
		{
			// Other tip indices belong to other views and are ignored.
			if (pIndex != 10)
				return;
			showTipCoro = StartCoroutine (ShowTipAfterUnhandleTime ());
		}
		private Coroutine showTipCoro;
		/// <summary>
		/// Waits unhandleTime seconds, then re-dispatches the index-10 tip at tipTargetTrans once
		/// and exits. If that tip reports finished again, onHandTipFinishedEvent restarts the wait.
		/// </summary>
		IEnumerator ShowTipAfterUnhandleTime ()
		{
			float pTimeCount = UnityEngine.Time.time + unhandleTime;
			handledTool = false;
			bool pWork = false;
			while (!handledTool) {
				if (pTimeCount < UnityEngine.Time.time && !pWork) {
					gameData.showFeedTipHandSignal.Dispatch (10, false, new Vector3[]{ tipTargetTrans.position, tipTargetTrans.position });
					handledTool = true;
					pWork = true;
				}
				yield return new WaitForEndOfFrame ();
			}
		}	
		private bool handledTool;
	}
}
