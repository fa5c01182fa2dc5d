/*
 * Plays the end-of-scene reward popup. It first adds skill progress for the finished scene to the
 * record model, then animates a star flying from the on-screen status icon to a star progress bar,
 * and a skill icon flying into one of three profile slots whose fill and level label are tweened
 * up. Start caches the status icon, both cameras and the icon's scale, then launches the
 * ProcessEffect coroutine; its chain of waits sets the timing of every tween. The Show scene takes
 * a shorter icon-only path. An end-scene signal cuts the coroutine short, restores the icon's
 * scale and closes the modal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

public class GameFinishedStarView : GameView
{
    /// <summary>
    /// Status icon found by name in Start; the fly effects start from its on-screen position, and
    /// its scale is zeroed or restored around the effect.
    /// </summary>
    private UnityEngine.GameObject	starUI;
    /// <summary>
    /// Camera that renders starUI, used to turn the icon's world position into a screen point.
    /// </summary>
    private UnityEngine.Camera	uiCamera;
    /// <summary>
    /// Camera above this popup, used to turn that screen point back into a world position inside
    /// the popup.
    /// </summary>
    private UnityEngine.Camera	popupUICamera;
    public UnityEngine.GameObject	flyStarUI;
    public UnityEngine.GameObject	progressBarUI;

    public UnityEngine.GameObject	profileUI;
    private float	timeCount;
    /// <summary>
    /// starUI's scale captured in Start, written back at every exit path so the icon is never left
    /// at zero scale.
    /// </summary>
    private UnityEngine.Vector3 recordScale;

    /// <summary>
    /// The three slot arrays share one index order: 0 is style, 1 is fitness, 2 is dance, matching
    /// the cases in ProcessEffect.
    /// </summary>
    public GameObject[] profileIcons;
    public GameObject[] profileFillUIs;
    /// <summary>
    /// Element 0 trails the flying icon; element 1 bursts at the target slot when it arrives.
    /// </summary>
    public ParticleSystem[] profileParticles;
    public GameObject[] flyIconUIs;
    /// <summary>
    /// Picked from flyIconUIs by the current scene inside ProcessEffect; stays null until that
    /// switch runs.
    /// </summary>
    private GameObject flyIconUI;
    public Text[] levelTexts;
    public Color changeColor;
    public GameObject shiledImage;
    /// <summary>
    /// Handle of the running ProcessEffect, kept so onEndSceneEvent can stop it.
    /// </summary>
    private Coroutine effectCoro;
    [Inject]
    public SoundManager soundManager {get;set;}

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }
    
    [Inject]
    public GameMainController mainController {get;set;}

    protected override void OnRegister()
    {
        base.OnRegister();

        for (int i = 0; i < flyIconUIs.Length; i++)
        {
            // Parks every fly icon 1000 units above its parent so none shows before ProcessEffect
            // places the chosen one at its start point.
            flyIconUIs[i].transform.localPosition = Vector3.up * 1000;
        }

        // Lets a scene end that arrives mid-animation close the popup early; paired with the
        // removal in OnUnRegister.
        gameData.endSceneSignal.AddListener(onEndSceneEvent);

        shiledImage.SetActive(false);
    }

    protected override void OnUnRegister()
    {
        gameData.endSceneSignal.RemoveListener(onEndSceneEvent);

        base.OnUnRegister();

    }


    /// <summary>
    /// Early-exit path. The listener is removed first so a repeated dispatch cannot close the modal
    /// twice. Stopping the coroutine leaves tweens it already started running, but the model values
    /// were written at the start of ProcessEffect, so the progress gain is kept.
    /// </summary>
    private void onEndSceneEvent(GameSceneID pSceneId)
    {
        gameData.endSceneSignal.RemoveListener(onEndSceneEvent);
        if (effectCoro != null)
        {
            StopCoroutine(effectCoro);
        }
        if (starUI != null)
        {
            // The icon-only path sets starUI's scale to zero, so it must be restored here when
            // that path is cut short.
            starUI.transform.localScale = recordScale;
        }

        GetComponent<AppModalView>().Close();
    }

    /// <summary>
    /// Requires an object named "statesIcon" with a Camera in its parents. Its scale is stored so
    /// it can be restored as the popup closes after the icon-only path has set it to zero.
    /// </summary>
    void Start(){

        starUI = GameObject.Find ("statesIcon");
        uiCamera = starUI.GetComponentInParent <Camera>();
        recordScale = starUI.transform.localScale;

        popupUICamera = GetComponentInParent<Camera>();
    
        ShowStarEffect();

    }

    void ShowStarEffect()
    {
        // The handle is stored so onEndSceneEvent can stop this effect.
        effectCoro = StartCoroutine(ProcessEffect());
    }

    /// <summary>
    /// Drives the whole popup in fixed order: bind old values, apply and log the gain, tint the
    /// inactive slots, run one of two animation paths, then restore the icon and close. The model
    /// is updated before any animation, so the visuals only replay a change that is already saved.
    /// </summary>
    IEnumerator ProcessEffect()
    {
        //绑定进度数据
        profileFillUIs[0].GetComponent<UnityEngine.UI.Image>().fillAmount = recordStateModel.styleProgress;
        // Bars and labels are bound while the model still holds the pre-gain values; the fill
        // tween later animates from these to the new ones.
        levelTexts[0].text = "LV." + recordStateModel.styleLevel.ToString();

        profileFillUIs[1].GetComponent<UnityEngine.UI.Image>().fillAmount = recordStateModel.fitnessProgress;
        levelTexts[1].text = "LV." + recordStateModel.fitnessLevel.ToString();

        profileFillUIs[2].GetComponent<UnityEngine.UI.Image>().fillAmount = recordStateModel.danceProgress;
        levelTexts[2].text = "LV." + recordStateModel.danceLevel.ToString();

        Vector3 pOldPos = progressBarUI.transform.localPosition;
        // Starts the star bar off to the left; the star path slides it to 126.7324 and back to
        // -110 at the end.
        pOldPos.x = -110f;
        progressBarUI.transform.localPosition = pOldPos;

        GameObject pFillUI = null;
        GameObject pEndPosUI = null;
        int pCurIndex = -1;
        Text pLevelText = null;
        float pFromValue = 0f;
        float pToValue = 1f;
        int pCurLevel = 1;
        // Only the Show case clears pFlyStar and nothing clears pFlyIcon, so Show takes the
        // icon-only branch and every other case takes the full star branch.
        bool pFlyStar = true;
        bool pFlyIcon = true;

        switch (gameData.CurSceneID)
        {
            case GameSceneID.Dress:
            case GameSceneID.Spa:
            case GameSceneID.MakeUp:
            case GameSceneID.HairSalon:
                {
                    pEndPosUI = profileIcons[0];
                    flyIconUI = flyIconUIs[0];
                    pFillUI = profileFillUIs[0];
                    pLevelText = levelTexts[0];
                    pCurIndex = 0;
                    pCurLevel = recordStateModel.styleLevel;
                    pFromValue = recordStateModel.styleProgress;
                    // Gain per scene is 0.5 at level 1 and drops 0.05 per level, with a floor of
                    // 0.15: level 5 gives 0.3, level 8 and above gives 0.15. Example: progress 0.8
                    // at level 1 gives pToValue 1.3, stored progress 0.3 and level 2.
                    pToValue = pFromValue + Mathf.Clamp(0.5f - 0.05f * (recordStateModel.styleLevel - 1) * 1f, 0.15f, float.MaxValue);
                    // The fractional part stays as progress and the whole part becomes levels
                    // gained, so a gain crossing 1.0 carries over rather than being lost.
                    recordStateModel.styleProgress = pToValue % 1f;
                    recordStateModel.styleLevel += Mathf.FloorToInt(pToValue);

                    // The logged level and percent are the values after the gain, with progress
                    // rounded to a whole percent.
                    pluginManager.LogEvent("Skills_Progress", "Style", "Level_" + recordStateModel.styleLevel.ToString() + "_Skill_" + Mathf.RoundToInt(recordStateModel.styleProgress * 100f).ToString());
                }
                break;
            case GameSceneID.TrainingRoom:
                {
                    pEndPosUI = profileIcons[1];
                    flyIconUI = flyIconUIs[1];
                    pFillUI = profileFillUIs[1];
                    pLevelText = levelTexts[1];
                    pCurIndex = 1;
                    pCurLevel = recordStateModel.fitnessLevel;
                    pFromValue = recordStateModel.fitnessProgress;
                    pToValue = pFromValue + Mathf.Clamp(0.5f - 0.05f * (recordStateModel.fitnessLevel - 1) * 1f, 0.15f, float.MaxValue);
                    recordStateModel.fitnessProgress = pToValue % 1f;
                    recordStateModel.fitnessLevel += Mathf.FloorToInt(pToValue);

                    pluginManager.LogEvent("Skills_Progress", "Fitness", "Level_" + recordStateModel.fitnessLevel.ToString() + "_Skill_" + Mathf.RoundToInt(recordStateModel.fitnessProgress * 100f).ToString());
                }
                break;
            case GameSceneID.Clinic:
                {
                    pEndPosUI = profileIcons[1];
                    flyIconUI = flyIconUIs[1];
                    pFillUI = profileFillUIs[1];
                    pLevelText = levelTexts[1];
                    pCurIndex = 1;
                    pCurLevel = recordStateModel.fitnessLevel;
                    pFromValue = recordStateModel.fitnessProgress;

                    // Difficulty scales the usual gain: Hard ×1.5, Medium ×1, any other value
                    // ×0.5. At level 1 on Hard the gain is 0.5 × 1.5 = 0.75.
                    float pDiffFactor = gameData.mcurSlectDegree == Degree.Hard ? 1.5f : (gameData.mcurSlectDegree == Degree.Medium ? 1f : 0.5f);
                    pToValue = pFromValue + (Mathf.Clamp(0.5f - 0.05f * (recordStateModel.fitnessLevel - 1), 0.15f, float.MaxValue) * pDiffFactor);
                    recordStateModel.fitnessProgress = pToValue % 1f;
                    recordStateModel.fitnessLevel += Mathf.FloorToInt(pToValue);

                    pluginManager.LogEvent("Skills_Progress", "Fitness", "Level_" + recordStateModel.fitnessLevel.ToString() + "_Skill_" + Mathf.RoundToInt(recordStateModel.fitnessProgress * 100f).ToString());
                }
                break;
            case GameSceneID.Show:
                {
                    pEndPosUI = profileIcons[2];
                    flyIconUI = flyIconUIs[2];
                    pFillUI = profileFillUIs[2];
                    pLevelText = levelTexts[2];
                    pCurIndex = 2;
                    pCurLevel = recordStateModel.danceLevel;
                    pFromValue = recordStateModel.danceProgress;
                    pToValue = pFromValue + Mathf.Clamp(0.5f - 0.05f * (recordStateModel.danceLevel - 1) * 1f, 0.15f, float.MaxValue);
                    recordStateModel.danceProgress = pToValue % 1f;
                    recordStateModel.danceLevel += Mathf.FloorToInt(pToValue);

                    pluginManager.LogEvent("Skills_Progress", "Dance", "Level_" + recordStateModel.danceLevel.ToString() + "_Skill_" + Mathf.RoundToInt(recordStateModel.danceProgress * 100f).ToString());

                    // Show skips the star flight and uses the icon-only branch below.
                    pFlyStar = false;
                }
                break;
            case GameSceneID.Dance:
                {
                    pEndPosUI = profileIcons[2];
                    flyIconUI = flyIconUIs[2];
                    pFillUI = profileFillUIs[2];
                    pLevelText = levelTexts[2];
                    pCurIndex = 2;
                    pCurLevel = recordStateModel.danceLevel;
                    pFromValue = recordStateModel.danceProgress;
                    pToValue = pFromValue + Mathf.Clamp(0.5f - 0.05f * (recordStateModel.danceLevel - 1) * 1f, 0.15f, float.MaxValue);
                    recordStateModel.danceProgress = pToValue % 1f;
                    recordStateModel.danceLevel += Mathf.FloorToInt(pToValue);

                    pluginManager.LogEvent("Skills_Progress", "Dance", "Level_" + recordStateModel.danceLevel.ToString() + "_Skill_" + Mathf.RoundToInt(recordStateModel.danceProgress * 100f).ToString());
                }
                break;
            default:
                break;
        }

        // Every slot other than the one gaining progress is tinted with changeColor so the active
        // skill stands out; in the default case pCurIndex stays -1 and all three are tinted.
        for (int i = 0; i < 3; i++)
        {
            if (pCurIndex != i)
            {
                Image pChildImage = profileFillUIs[i].transform.parent.GetComponent<Image>();
                pChildImage.color = changeColor;
                pChildImage = profileFillUIs[i].GetComponent<Image>();
                pChildImage.color = changeColor;

                pChildImage = profileIcons[i].GetComponentInChildren<Image>();
                pChildImage.color = changeColor;
                levelTexts[i].color = changeColor;
            }
        }

        if (pFlyStar && pFlyIcon)
        {
            #region 飞星
            // The profile panel is parked off-screen at x = -400 and slides to 0 after the star
            // has reached the bar.
            pOldPos = profileUI.transform.localPosition;
            pOldPos.x = -400f;
            profileUI.transform.localPosition = pOldPos;

            ProgressBarControl pBarContrl = progressBarUI.GetComponent<ProgressBarControl>();
            // During the guide on Dress the stored star count is lowered by one before the bar is
            // drawn, and the clamp below adds it back, so the net change is zero. Example with max
            // 5: currentStar 3 shows 2/5 and then fills to 3/5; outside the guide it shows 3/5 and
            // fills to 4/5.
            if (!mainController.GuideOver && gameData.CurSceneID == GameSceneID.Dress)
            {
                recordStateModel.currentStar--;
                pBarContrl.updateStatus(recordStateModel.currentStar, recordStateModel.maxStar);
                pluginManager.LogEvent("First_Time_Flow_17_complete_play_scene_for_1st_star", "scene", "DU");
            } else
            {
                pBarContrl.updateStatus(recordStateModel.currentStar, recordStateModel.maxStar);
            }

            // The increment is clamped to [0, maxStar], so a full bar stays full.
            recordStateModel.currentStar = Mathf.Clamp(recordStateModel.currentStar + 1, 0, recordStateModel.maxStar);

            starUI.transform.localScale = recordScale;

            // Converts from the status icon's camera space to the popup camera's space so both fly
            // objects appear exactly over the icon.
            Vector3 pStartPos = uiCamera.WorldToScreenPoint(starUI.transform.position);
            pStartPos = popupUICamera.ScreenToWorldPoint(pStartPos);

            flyStarUI.transform.position = pStartPos;
            flyIconUI.transform.position = pStartPos;

            Transform pShineParticleTrans = flyStarUI.transform.FindChild("Particle System - Star");
            ParticleSystem pShineParticle = (pShineParticleTrans == null) ? null : pShineParticleTrans.GetComponent<ParticleSystem>();
            if (pShineParticle != null)
            {
                pShineParticle.Play();
                soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main);
            }

            Transform pLightTrans = flyStarUI.transform.FindChild("GiftLighting");
            // The glow children named GiftLighting start at zero scale and grow in 0.1 s into the
            // fall. Both lookups must succeed, because their results are used without a null
            // check.
            pLightTrans.localScale = Vector3.zero;
            Transform pIconLightTrans = flyIconUI.transform.FindChild("GiftLighting");
            pIconLightTrans.localScale = Vector3.zero;

            // The star spins one way when its local x is right of -100 and the other way
            // otherwise.
            float pDir = flyStarUI.transform.localPosition.x > -100f ? 1f : -1f;
            float pFallTime = 1f;
            LeanTween.moveLocalY(flyIconUI, -28, pFallTime).setEase(LeanTweenType.easeOutBounce);
            LeanTween.moveLocalX(flyIconUI, 100, pFallTime);
            LeanTween.rotateAroundLocal(flyStarUI.transform.FindChild("Image_Star").GetComponent<RectTransform>(), Vector3.forward, 144f * pDir, pFallTime);
            // The fall bounces to local y 0 over pFallTime; onStarFallUpdate plays the landing
            // sound once the star is near rest.
            LeanTween.moveLocalY(flyStarUI, 0, pFallTime).setEase(LeanTweenType.easeOutBounce).setOnUpdate(onStarFallUpdate);
            LeanTween.moveLocalX(flyStarUI, -30, pFallTime);
            LeanTween.scale(flyStarUI, Vector3.one * 1.5f, pFallTime * 0.66f);

            float pShowLightTime = 0.1f;
            yield return new WaitForSeconds(pShowLightTime);

            LeanTween.scale(pLightTrans.gameObject, Vector3.one, 0.3f);
            LeanTween.scale(pIconLightTrans.gameObject, Vector3.one, 0.3f);
            // Wait 0.7 s, so 0.8 s of the 1 s fall has passed when the progress bar starts sliding
            // in.
            yield return new WaitForSeconds(pFallTime - pShowLightTime - 0.2f);

            LeanTween.moveLocalX(progressBarUI, 126.7324f, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.35f);

            if (pShineParticle != null)
            {
                pShineParticle.Play();
            }

            yield return new WaitForSeconds(0.01f);
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main);

            float pFlyTime = 0.65f;
            LeanTween.scale(pLightTrans.gameObject, Vector3.zero, pFlyTime * 0.8f);
            LeanTween.rotateAroundLocal(flyStarUI.transform.FindChild("Image_Star").GetComponent<RectTransform>(), Vector3.forward, 144f, pFlyTime);
            LeanTween.scale(flyStarUI, Vector3.one * 0.5f, pFlyTime);
            // Flight path to the bar's star: the start and end points are each repeated because
            // the spline treats the outer points as control points, so the doubled ones make the
            // curve begin and end exactly there. The middle points sit at one third of the x
            // distance with y 0, and at two thirds with y equal to 0.2 times the summed end
            // heights.
            Vector3 pFirstPos = flyStarUI.transform.position;
            Vector3 pEndPos = progressBarUI.transform.FindChild("star").position;
            float pFactor = (pEndPos.y - pFirstPos.y) / (pEndPos.x - pFirstPos.x);
            List<Vector3> pPath = new List<Vector3>();
            pPath.Add(pFirstPos);
            pPath.Add(pFirstPos);
            float pX = pFirstPos.x + (pEndPos.x - pFirstPos.x) * 0.33f;
            float pY = 0;
            Vector3 pTempPos = new Vector3(pX, pY, pFirstPos.z);
            pPath.Add(pTempPos);
            pX = pFirstPos.x + (pEndPos.x - pFirstPos.x) * 0.66f;
            pY = (pEndPos.y + pFirstPos.y) * 0.2f;
            pTempPos = new Vector3(pX, pY, pFirstPos.z);
            pPath.Add(pTempPos);
            pPath.Add(pEndPos);
            pPath.Add(pEndPos);
            LeanTween.moveSpline(flyStarUI, pPath.ToArray(), pFlyTime);

            yield return new WaitForSeconds(pFlyTime);
            flyStarUI.SetActive(false);
            ParticleSystem pParticle = progressBarUI.GetComponentInChildren<ParticleSystem>();
            pParticle.Play();

            Animation pBarStarAnim = progressBarUI.GetComponentInChildren<Animation>();
            pBarStarAnim.Play();

            soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main);

            // The bar fills only after the star lands, using the count already clamped above.
            pBarContrl.setProgressPrecent(recordStateModel.currentStar, recordStateModel.maxStar);
            yield return new WaitForSeconds(0.3f);
            #endregion

            LeanTween.moveLocalX(profileUI, 0f, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.35f);

            #region GiftIcon逻辑
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main);

            if (pEndPosUI != null)
            {
                // The trail particle moves alongside the icon so it follows the icon's flight to
                // the target slot.
                profileParticles[0].transform.position = flyIconUI.transform.position;
                profileParticles[0].Play();
                LeanTween.move(profileParticles[0].gameObject, pEndPosUI.transform.position, pFlyTime);

                LeanTween.scale(pIconLightTrans.gameObject, Vector3.zero, pFlyTime * 0.8f);

                LeanTween.move(flyIconUI, pEndPosUI.transform.position, pFlyTime);
                // The icon shrinks to 0.55 while flying so it lands at about the slot's size.
                LeanTween.scale(flyIconUI, Vector3.one * 0.55f, pFlyTime);
            }
            yield return new WaitForSeconds(pFlyTime);
            flyIconUI.SetActive(false);
            profileParticles[0].Stop();
            if (pEndPosUI != null)
            {
                profileParticles[1].transform.position = pEndPosUI.transform.position;
                profileParticles[1].Play();
                Animation pAnim = pEndPosUI.GetComponent<Animation>();
                if (pAnim != null)
                {
                    pAnim.Play();
                }

                soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main);
            }
            yield return new WaitForSeconds(0.4f);

            if (pFillUI != null)
            {
                Image pFillImage = pFillUI.GetComponent<Image>();
                // Tweens from old to new progress. fillAmount wraps with % 1 while the label adds
                // whole units, so a level-up visibly empties the bar. Example: 0.8 → 1.3 at level
                // 1 shows LV.1 filling to full, then LV.2 filling from 0 to 0.3.
                LeanTween.value(gameObject, pFromValue, pToValue, 0.6f).setOnUpdate((float f) =>
                {
                    pFillImage.fillAmount = f % 1f;
                    int pResultLevel = pCurLevel + Mathf.FloorToInt(f);
                    if (pLevelText != null)
                    {
                        pLevelText.text = "LV." + pResultLevel.ToString();
                    }
                    
                });
                // Waits 0.7 s, just past the 0.6 s tween, so the fill ends before the next step.
                yield return new WaitForSeconds(0.7f);
            }
                                 
            // One-time skill tip, shown only after the guide has finished. The key is written
            // before the tip appears, so an early close still prevents a repeat.
            if (gameData.isGuideOver(recordStateModel.curGuideIndex) && !recordStateModel.HasKey("SkillTipDialogKey"))
            {
                recordStateModel.SetData("SkillTipDialogKey", 1);

                // Places the pointing hand 130 local units to the right of the active fill bar.
                Vector3 pWorldPos = pFillUI.transform.TransformPoint(pFillUI.transform.localPosition + Vector3.right * 130);
                gameData.showFeedTipHandSignal.Dispatch(100, false, new Vector3[] { pWorldPos, pWorldPos });
                mainController.ShowTipDialogUI(GameLocalization.Get("txt_tip_skill"), 1);

                yield return new WaitForSeconds(0.7f);

                // A full-screen button whose click hides the tip dialog; the loop below waits
                // frame by frame until the dialog reports itself closed.
                shiledImage.SetActive(true);
                shiledImage.GetComponent<Button>().onClick.AddListener(() => {
                    mainController.HideTipDialogUI();
                });

                while (mainController.TipDialogIsShow)
                {
                    yield return new WaitForEndOfFrame();
                }

                // Listeners are cleared before hiding the button so a later showing does not stack
                // duplicate handlers.
                shiledImage.GetComponent<Button>().onClick.RemoveAllListeners();
                shiledImage.SetActive(false);

                #region 隐藏hand效果

                gameData.hideFeedTipHandSignal.Dispatch(100);

                #endregion

                yield return new WaitForEndOfFrame();
            }

            // Slides both panels back to their starting off-screen positions before closing.
            LeanTween.moveLocalX(profileUI, -400f, 0.3f).setEase(LeanTweenType.easeInBack);
            LeanTween.moveLocalX(progressBarUI, -110f, 0.3f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.3f);

            #endregion
        }
        else if (!pFlyStar && pFlyIcon)
        {
            #region 不飞星，只飞预览图
            pOldPos = profileUI.transform.localPosition;
            pOldPos.x = -400f;
            profileUI.transform.localPosition = pOldPos;
            // Hides the status star for this path; its scale is restored at the end or in
            // onEndSceneEvent.
            starUI.transform.localScale = Vector3.zero;
            Vector3 pStartPos = uiCamera.WorldToScreenPoint(starUI.transform.position);
            pStartPos = popupUICamera.ScreenToWorldPoint(pStartPos);

            flyStarUI.SetActive(false);
            flyIconUI.transform.position = pStartPos;

            Transform pIconLightTrans = flyIconUI.transform.FindChild("GiftLighting");
            pIconLightTrans.localScale = Vector3.zero;

            float pFallTime = 1f;
            // Only the icon falls here, so onIconFallUpdate plays the landing sound instead of the
            // star's handler.
            LeanTween.moveLocalY(flyIconUI, -28, pFallTime).setEase(LeanTweenType.easeOutBounce).setOnUpdate(onIconFallUpdate);
            LeanTween.moveLocalX(flyIconUI, 100, pFallTime);
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main);

            float pShowLightTime = 0.1f;
            yield return new WaitForSeconds(pShowLightTime);

            LeanTween.scale(pIconLightTrans.gameObject, Vector3.one, 0.3f);
            // Waits 0.71 s, so about 0.81 s of the fall has passed before the profile panel slides
            // in.
            yield return new WaitForSeconds(pFallTime - pShowLightTime - 0.2f + 0.01f);

            float pFlyTime = 0.65f;
            LeanTween.moveLocalX(profileUI, 0f, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.35f);

            #region 飞图标
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main);

            if (pEndPosUI != null)
            {
                profileParticles[0].transform.position = flyIconUI.transform.position;
                profileParticles[0].Play();
                LeanTween.move(profileParticles[0].gameObject, pEndPosUI.transform.position, pFlyTime);

                LeanTween.scale(pIconLightTrans.gameObject, Vector3.zero, pFlyTime * 0.8f);

                LeanTween.move(flyIconUI, pEndPosUI.transform.position, pFlyTime);
                LeanTween.scale(flyIconUI, Vector3.one * 0.55f, pFlyTime);
            }
            yield return new WaitForSeconds(pFlyTime);
            flyIconUI.SetActive(false);
            profileParticles[0].Stop();
            if (pEndPosUI != null)
            {
                profileParticles[1].transform.position = pEndPosUI.transform.position;
                profileParticles[1].Play();
                Animation pAnim = pEndPosUI.GetComponent<Animation>();
                if (pAnim != null)
                {
                    pAnim.Play();
                }

                soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main);
            }
            yield return new WaitForSeconds(0.4f);
                        
            if (pFillUI != null)
            {
                Image pFillImage = pFillUI.GetComponent<Image>();
                // Same wrapping fill and level-label tween as in the star path.
                LeanTween.value(gameObject, pFromValue, pToValue, 0.6f).setOnUpdate((float f) =>
                {
                    pFillImage.fillAmount = f % 1f;
                    int pResultLevel = pCurLevel + Mathf.FloorToInt(f);
                    if (pLevelText != null)
                    {
                        pLevelText.text = "LV." + pResultLevel.ToString();
                    }
                });
                yield return new WaitForSeconds(0.7f);
            }
            #endregion

            LeanTween.moveLocalX(profileUI, -400f, 0.3f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.3f);
            #endregion
        }

        // Normal end: restore the icon, start the bubble animation, then close the popup.
        starUI.transform.localScale = recordScale;
        gameData.OpenBubbleAni.Dispatch();

        GetComponent<AppModalView>().Close();
    }

    /// <summary>
    /// Removes any Button component from the flying star and resets timeCount.
    /// </summary>
    private void onStarClicked(){
        Button	pButton = flyStarUI.GetComponent<Button>();
        if(pButton != null){
            GameObject.Destroy(pButton);
        }
        timeCount = 0;
    }

    /// <summary>
    /// Runs on every update of the star's fall tween and plays the landing sound on each update
    /// once the star is at or below local y 5, so it sounds near the end of the bounce.
    /// </summary>
    private void onStarFallUpdate(float pValue)
    {
        if (flyStarUI.transform.localPosition.y > 5)
        {
            return;
        }
        soundManager.PlaySound(CustomSoundMapping.Map.GoldDown, SoundLayer.Main);
    }
    /// <summary>
    /// Same rule as onStarFallUpdate, applied to the flying icon.
    /// </summary>
    private void onIconFallUpdate(float pValue)
    {
        if (flyIconUI.transform.localPosition.y > 5)
        {
            return;
        }

        soundManager.PlaySound(CustomSoundMapping.Map.GoldDown, SoundLayer.Main);
    }
}
