/*
 * Runs the show scene's dance flow. InitCharacter builds the player and up to two crew dancers,
 * then hands a first step to ProcessDanceStepEvent, which reacts to every step sent through
 * danceStepSignal by moving the camera, opening popups and starting coroutines. During PlayDance,
 * StartPlayDanceAnims plays the designed moves in order. Meanwhile ShowTrainButton spawns tap
 * buttons whose hits and misses feed the dance score, StartRecordTime ticks the screenshot and
 * cheer schedule, and ShowAnimProgress fires timed auto effects. Scores, fans and a JSON show
 * record are written to gameData and recordStateModel, which almost every method here shares,
 * while timeCount and the current step decide when a tap or back press ends a wait.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using strange.extensions.context.api;
using strange.extensions.command.impl;
using System.Collections.Generic;
using LitJson;
using P31;
using System;
using UnityEngine.UI;
using DG.Tweening;
using TabTale.SongSelector;
namespace TabTale.Zenmenia
{
    public partial class GameShowSceneManager 
    {
        /// <summary>
        /// The scene's main camera. Steps set its local position and angles directly,
        /// StartPlayCameraAnim overwrites its position and rotation every frame while
        /// isCameraAnimPlaying holds, and StartRecordTime renders it for the preview screenshot.
        /// </summary>
        Camera mMainCamera;

        /// <summary>
        /// Step sent at the end of InitCharacter. ProcessDanceStepEvent ignores a step equal to
        /// gameData.curDanceStep, so this has to differ from the step already stored there or the
        /// scene never leaves its first state.
        /// </summary>
        public DanceStep initDanceStep;
        /// <summary>
        /// Controller put on the player in InitCharacter. The states and float parameters used
        /// below (Idle, Blend Tree, Blend Tree 0, StandbyToDance, DanceStart, End_0, Blend Tree
        /// Win, Blend Tree Pose; Blend, DanceStart0, DanceStart1, BlendPose) have to exist in it
        /// and in the crew controllers loaded from Show/ShowAnimController_girl and _boy, since
        /// Play and SetFloat address them by name.
        /// </summary>
        public RuntimeAnimatorController targetAnimController;
        /// <summary>
        /// The player's shadow follower, when the body carries one; InitCharacter stores its offset
        /// in shadowPosRecord before lifting it.
        /// </summary>
        GamePlayerShadowController shadowController;
        public GameObject curCurtainParent;
        public GameObject cameraAnimParent;
        public GameObject environmentParent;
        public GameObject environmentModelsParent;
        public GameObject animPlayProcessUI;
        public GameObject pauseButton;
        /// <summary>
        /// Player's local scale read in InitCharacter. CreateMainCharacter(true) has already set
        /// that scale to one by then, so the value read there is one.
        /// </summary>
        Vector3 mOrignCharacteLocalScale;

        /// <summary>
        /// Three slots for the dancers: 0 is always the player, 1 and 2 the crew in group order, or
        /// null when no crew is picked. characterAnimators runs parallel, so index i of both arrays
        /// is the same dancer, and the loops over them skip null slots.
        /// </summary>
        GameCharacterController[] characterControllers;
        Animator[] characterAnimators;
        /// <summary>
        /// Hash of the player's first state under the show controller, read a frame after the
        /// controller swap in InitCharacter.
        /// </summary>
        int recordAnimIndex;
        bool animChanged;
        float animDuration;

        /// <summary>
        /// Whether the player's body was active before InitCharacter switched it on.
        /// </summary>
        bool characterActiveStatus;

        Coroutine showNextSkillTipCoro;
        /// <summary>
        /// Raised when PlayDance is entered; haveCompleteDance is raised on Finished, and
        /// skillPopupIsClose is the flag onSkillPopupClose sets to end the wait in ShowSkillPopup.
        /// </summary>
        bool haveEnteredScene;
        bool skillPopupIsClose;
        bool haveCompleteDance;
        public GameObject bottomLeftPoint;

        /// <summary>
        /// Dancer at x 0 as found by SetDanceCharacterByPos. centerAnimator plays the raw move
        /// index in StartPlayDanceAnims, while leftAnimator (x &gt; 0) and rightAnimator (x &lt; 0)
        /// play the index mapped by GetAnimatorAnimIndex; a side field is only written when some
        /// dancer stands on that side.
        /// </summary>
        GameCharacterController centerCharacterController;
        Animator centerAnimator, leftAnimator, rightAnimator;

        #region 粒子效果
        /// <summary>
        /// Blinked by StartRecordTime on every fifth 0.1 s tick, so it toggles every half second
        /// during PlayDance, and switched off when that loop ends.
        /// </summary>
        public GameObject tipEffect;
        public GameObject roseParticle;
        public GameObject designDacneAudio;
        /// <summary>
        /// Voting panel: ProcessRecordVideoEvent scales it to zero while a recording plays,
        /// StartTimeCountToFinalScore uses its second child's texts for the count-down, and
        /// grayVotingShieldBg is the shade shown and hidden with it.
        /// </summary>
        public GameObject votingJudgeUIParent;
        public GameObject[] votingStars;
        public GameObject votingTip;
        public GameObject grayVotingShieldBg;
        public GameObject tipHandEffect;
        /// <summary>
        /// Marker that follows a selected dancer through AutoFollowPosTool; ShowSelectRoleEffect
        /// attaches it and HideSelectRoleEffect detaches and hides it.
        /// </summary>
        public GameObject selectRoleEffect;
        Vector3 curScreenPos = Vector3.zero;
        /// <summary>
        /// Next idle pose times for the centre, left and right dancers, each set to 0.3 to 1.5 s
        /// after Time.time at the close of StartPlayDanceAnims.
        /// </summary>
        float animTime,animTimeLeft,animTimeRight;

        public float limitDis = 0.2f;
        /// <summary>
        /// Seconds each swap in ExchangeRolesPos takes along its spline; the Blend remap happens at
        /// half of it (0.2 s with the default 0.4), and tweenType is the ease used for both
        /// dancers' paths.
        /// </summary>
        public float changeTime = 0.4f;
        public LeanTweenType tweenType = LeanTweenType.easeInOutQuad;
        /// <summary>
        /// Shadow offset the player had before InitCharacter lifted it to 0.01.
        /// </summary>
        Vector3 shadowPosRecord = Vector3.zero;

        /// <summary>
        /// Spline points in local space for the place swaps in ExchangeRolesPos. Centre is (0,0,0),
        /// left is (1,0,-0.9) and right is (-1,0,-0.9), the same spots InitCharacter gives the
        /// player and slots 2 and 1. LeanTween treats the first and last points of a spline as
        /// control handles, which is why each path repeats its start and end point.
        /// </summary>
        Vector3[] centerToLeftLine = new Vector3[6] { new Vector3(0,0,0), new Vector3(0,0,0),new Vector3(0,0,-0.45f),
                                                        new Vector3(0.5f,0,-0.9f),new Vector3(1,0,-0.9f),new Vector3(1,0,-0.9f)};
        Vector3[] leftToCenterLine = new Vector3[6] { new Vector3(1,0,-0.9f), new Vector3(1,0,-0.9f),new Vector3(1,0,-0.45f),
                                                        new Vector3(0.5f,0,0 ),new Vector3(0,0,0),new Vector3(0,0,0) };

        Vector3[] centerToRightLine = new Vector3[6] { new Vector3(0,0,0), new Vector3(0,0,0),new Vector3(-0.5f,0,0),
                                                        new Vector3(-1,0,-0.45f),new Vector3(-1,0,-0.9f),new Vector3(-1,0,-0.9f)};
        Vector3[] rightToCenterLine = new Vector3[6] { new Vector3(-1,0,-0.9f), new Vector3(-1,0,-0.9f),new Vector3(-0.5f,0,-0.9f),
                                                        new Vector3(0,0,-0.45f ),new Vector3(0,0,0),new Vector3(0,0,0) };

        /// <summary>
        /// The two side-to-side paths bend to different depths: left to right passes z -0.45, in
        /// front of the back row, while right to left passes z -1.35, behind it, so two dancers
        /// swapping sides take separate lanes instead of the same line.
        /// </summary>
        Vector3[] leftToRightLine = new Vector3[6] { new Vector3(1,0,-0.9f), new Vector3(1,0,-0.9f),new Vector3(0.4f,0,-0.45f),
                                                        new Vector3(-0.4f,0,-0.45f),new Vector3(-1,0,-0.9f),new Vector3(-1,0,-0.9f)};
        Vector3[] rightToLeftLine = new Vector3[6] { new Vector3(-1,0,-0.9f), new Vector3(-1,0,-0.9f),new Vector3(-0.4f,0,-1.35f),
                                                        new Vector3(0.4f,0,-1.35f),new Vector3(1,0,-0.9f),new Vector3(1,0,-0.9f)};
        #endregion


        #region Dance
        /// <summary>
        /// Builds the main character and, when a crew group is selected, up to two crew members
        /// dressed from saved crew data. Slot 0 is the player, 1 sits at x -1 and 2 at x +1. The
        /// routine starts only after all clothes are ready.
        /// </summary>
        IEnumerator InitCharacter()
        {
            // Waits one frame so injected views and the camera from OnRegister are in place first.
            yield return new WaitForEndOfFrame();

            // Starts the animation background music as soon as the characters begin loading.
            MusicControl.PlayAnimBgMusic();
            // Fresh arrays on every run, so slots 1 and 2 start null and stay null when no crew
            // group is used.
            characterControllers = new GameCharacterController[3];
            characterAnimators = new Animator[3];
            // Creates the player on the first call only and otherwise returns the character kept
            // across scenes; true resets its body to its root's origin, unturned and unscaled.
            characterControllers[0] = dressController.CreateMainCharacter(true);
            mOrignCharacteLocalScale = characterControllers[0].transform.localScale;
            // The root is put at its own origin and the body zeroed again, so a place left from an
            // earlier scene does not carry over; the player has to sit at exactly x 0 for
            // SetDanceCharacterByPos and ProcessDanceSkillItemSelectEvent to treat it as the
            // centre.
            dressController.mCharacterRootTrans.localPosition = Vector3.zero;
            dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
            dressController.mCharacterTrans.localScale = Vector3.one;
            dressController.mCharacterTrans.localPosition = Vector3.zero;
            dressController.mCharacterTrans.localEulerAngles = Vector3.zero;

            characterControllers[0].MakeCharacterFaceToCamera(mMainCamera.transform);
            characterAnimators[0] = characterControllers[0].GetComponent<Animator>();
            // Swaps the player's Animator to the show controller; every state name played later
            // depends on this.
            characterAnimators[0].runtimeAnimatorController = targetAnimController;
            // GetComponent gives null when the body has no shadow follower, and the offset is then
            // left as it is.
            shadowController = characterControllers[0].GetComponent<GamePlayerShadowController>();
            if (shadowController != null)
            {
                shadowPosRecord = shadowController.offsetPos;
                // Lifts the shadow to 0.01 so it does not z-fight with the stage; OnUnRegister
                // restores the recorded offset.
                shadowController.offsetPos = Vector3.up * 0.01f;
            }

            // The last crew group means no crew, so slots 1 and 2 stay null and every later use of
            // them checks for null.
            if (recordStateModel.curCrewGroupIndex < gameData.crewGroupsList.Count - 1)
            {
                // Roles of the chosen group, read from gameData by the saved group index.
                List<CrewRoleData> pCrewRoles = gameData.crewGroupsList[recordStateModel.curCrewGroupIndex];
                for (int i = 0; i < pCrewRoles.Count; i++)
                {
                    // Girl and Boy pick the Characters/Girl or Characters/Boy body in the dress
                    // controller.
                    DressPersonType pType = pCrewRoles[i].isGirl ? DressPersonType.Girl : DressPersonType.Boy;
                    // Crew members fill slots starting at 1; a group is expected to hold at most
                    // two roles, matching the 3-slot arrays.
                    characterControllers[i + 1] = dressController.CreateNewCharaterTrans("TempRole_" + (i + 1), pType);
                    // Reused for the role's cloth ids and then for its makeup ids.
                    string[] pAssetsArray = null;

                    pAssetsArray = pCrewRoles[i].allCloths.ToArray();
                    for (int j = 0; j < pAssetsArray.Length; j++)
                    {
                        // Each cloth is put on by its design id, the same call the player's record
                        // uses when an id has no catalogue holder.
                        characterControllers[i + 1].RequestNewClothByDesign(pAssetsArray[j]);
                    }
                    // Waits a frame after requesting clothes before adding makeup and animators to
                    // the new character.
                    yield return new WaitForEndOfFrame();

                    // Makeup and skin go through a GameCrewRoleController added to the crew body
                    // after its clothes have been requested.
                    var pCrewController = characterControllers[i + 1].gameObject.AddComponent<GameCrewRoleController>();
                    pAssetsArray = pCrewRoles[i].allMakeupTools.ToArray();
                    for (int j = 0; j < pAssetsArray.Length; j++)
                    {
                        pCrewController.SetMakeupData(pAssetsArray[j]);
                    }
                    // colorIndex is the role's saved skin colour index.
                    pCrewController.SetSkinColor(pCrewRoles[i].colorIndex);
                    // Crew animator controller chosen by gender and loaded from Resources; its
                    // state names must match the ones played on the player.
                    string pAnimName = pCrewRoles[i].isGirl ? "Show/ShowAnimController_girl" : "Show/ShowAnimController_boy";

                    characterAnimators[i + 1] = characterControllers[i + 1].GetComponent<Animator>();
                    characterAnimators[i + 1].runtimeAnimatorController = Resources.Load(pAnimName) as RuntimeAnimatorController;

                    var pShadowController = characterControllers[i + 1].GetComponent<GamePlayerShadowController>();
                    if (pShadowController != null)
                    {
                        // Same 0.01 lift as the player's shadow; no earlier offset is kept because
                        // these bodies are new.
                        pShadowController.offsetPos = Vector3.up * 0.01f;
                    }
                }
            }
            // Final places: player at centre x 0, slot 1 at x -1 and slot 2 at x +1, both 0.9
            // back. In SetDanceCharacterByPos terms slot 1 is the right dancer and slot 2 the
            // left.
            characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
            if (characterControllers[1] != null)
            {
                characterControllers[1].mCharacterRootTrans.localPosition = new Vector3(-1.0f, 0, -0.9f);
            }
            if (characterControllers[2] != null)
            {
                characterControllers[2].mCharacterRootTrans.localPosition = new Vector3(1.0f, 0, -0.9f); 
            }

            // Characters stay hidden below the stage until StartPlayDanceAnims shows them.
            HideRolesForChangePos();

            // Only the player's clothes are awaited; the crew's load on their own.
            while (characterControllers[0].IsAllClothReady == false)
            {
                yield return new WaitForEndOfFrame();
            }

            // Remembers the body's active state and forces it on, since the player may have been
            // hidden by an earlier scene.
            if (dressController.mCharacterTrans != null)
            {
                characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
                dressController.mCharacterTrans.gameObject.SetActive(true);
            }
            // Optional stage effects, placed 0.3 units back under environmentParent; a missing
            // resource is skipped.
            var pEffectsPrefab = Resources.Load("Show/ShowPlayDanceEffects", typeof(GameObject)) as GameObject;
            if (pEffectsPrefab != null)
            {
                var pEffect = GameObject.Instantiate(pEffectsPrefab) as GameObject;
                pEffect.transform.SetParent(environmentParent.transform);
                pEffect.transform.localPosition = Vector3.back * 0.3f;
            }
            yield return new WaitForEndOfFrame();

            // Recorded after the controller swap so it reflects the show controller's starting
            // state.
            recordAnimIndex = characterAnimators[0].GetCurrentAnimatorStateInfo(0).fullPathHash;
            // false goes to the level loading delay signal once the characters are placed.
            delayLoadLevelSignal.Dispatch(false);

            // Marks the show scene as entered in the record.
            recordStateModel.SetFirstEnteredScene(GameSceneID.Show, false);
            // First style score, set before the player redesigns; PlayDance computes it again.
            SetStyleScore();
            // Hands control to ProcessDanceStepEvent.
            danceStepSignal.Dispatch(initDanceStep);
        }

        /// <summary>
        /// Style score: base 50 to 80, plus 15 if any rewarded item is worn and 25 if any locked
        /// item is worn or the premium condition holds, clamped to 100. Example: 70 + 15 + 25 =
        /// 110, clamped to 100.
        /// </summary>
        void SetStyleScore()
        {
            int pStyleScore = 0;

            bool pHaveRvItem = false;
            bool pHaveLockItem = false;
            // Every item the player wears is checked; the else makes a rewarded item never also
            // count as locked.
            foreach (TallenorAssetData pData in characterControllers[0].GetDressupStatusDic.Values)
            {
                if (gameData.GetExistRvButtonData(pData.targetAssetId))
                {
                    pHaveRvItem = true;
                }
                else if (pData.AssetsHolder.isLock)
                {
                    pHaveLockItem = true;
                }
            }
            // Makeup ids used this visit are checked the same way, with each id's catalogue holder
            // looked up to read its lock.
            if (gameData.listMakupUsedItems != null)
            {
                for (int i = 0; i < gameData.listMakupUsedItems.Count; i++)
                {
                    if (gameData.GetExistRvButtonData(gameData.listMakupUsedItems[i]))
                    {
                        pHaveRvItem = true;
                    }
                    else if (tallenorAssetsManager.GetTallenorAssetsHolderById(gameData.listMakupUsedItems[i]).isLock)
                    {
                        pHaveLockItem = true;
                    }
                }
            }
            // The locked-item bonus is also granted outright when Spa is unlocked or all items
            // were bought.
            if (StoreData.Instance.IsSceneLocked(GameSceneID.Spa) == false || StoreData.Instance.IsPurchased(GameProductID.AllItems))
            {
                pHaveLockItem = true;
            }

            // Salon items can only give the rewarded bonus; the loop stops at the first hit.
            for (int i = 0; i < gameData.usedSalonItems.Count; i++)
            {
                if (gameData.GetExistRvButtonData(gameData.usedSalonItems[i]))
                {
                    pHaveRvItem = true;
                    break;
                }
            }

            if (pHaveRvItem)
            {
                pStyleScore += 15;
            }

            if (pHaveLockItem)
            {
                pStyleScore += 25;
            }
            // Integer Range excludes its upper bound, so the base is 50 to 80. With only the
            // rewarded bonus the total is 65 to 95; with only the locked bonus 75 to 105, clamped
            // to 100.
            pStyleScore += UnityEngine.Random.Range(50, 81);
            gameData.styleScore = Mathf.Clamp(pStyleScore, 0, 100);
        }

        /// <summary>
        /// Fitness scores zero unless Clinic or Training Room was completed; then it is 50 to 80,
        /// plus 25 when Clinic is still locked.
        /// </summary>
        void SetFitnessScore()
        {
            int pFitnessValue = 0;

            bool pHaveLockItem = false;
            // With neither scene completed the score stays 0, and the clamp keeps it 0.
            if (gameData.haveCompleteData.Contains(GameSceneID.Clinic) || gameData.haveCompleteData.Contains(GameSceneID.TrainingRoom))
            {
                if (StoreData.Instance.IsSceneLocked(GameSceneID.Clinic))
                {
                    pHaveLockItem = true;
                }
                if (pHaveLockItem)
                {
                    pFitnessValue += 25;
                }

                // Base 50 to 80; with Clinic still locked the total is 75 to 105, which the clamp
                // caps at 100.
                pFitnessValue += UnityEngine.Random.Range(50, 81);
            }
            gameData.fitnessScore = Mathf.Clamp(pFitnessValue, 0, 100);
        }

        /// <summary>
        /// Dance score: 15 for any rewarded move, stage item or used rewarded item, 25 for more
        /// than 6 moves or bought moves, plus a random part scaled by tap accuracy, then scaled by
        /// the effect pack and clamped to 30..100.
        /// </summary>
        void SetDanceScore()
        {
            int pDanceValue = 0;

            bool pHaveLockItem = false;
            bool pHaveRvItem = false;
            // Negative entries in designDanceDataArray are empty slots; only the rest count as
            // moves, and each one is checked as a rewarded item under "DanceMove_" plus its index.
            int cout = 0;
            for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                {
                    continue;
                }
                cout++;
                if (gameData.GetExistRvButtonData("DanceMove_" + gameData.designDanceDataArray[i]))
                {
                    pHaveRvItem = true;
                }
            }
            // Seven or more designed moves give the locked bonus.
            if (cout > 6)
            {
                pHaveLockItem = true;
            }

            // Any stage item that is a rewarded item gives the rewarded bonus.
            for (int i = 0; i < gameData.listDesignStageData.Count; i++)
            {
                if (gameData.GetExistRvButtonData(gameData.listDesignStageData[i]))
                {
                    pHaveRvItem = true;
                }
            }
            if (gameData.listUsedRvItems.Count > 0)
            {
                pHaveRvItem = true;
            }
            if (StoreData.Instance.IsPurchased(GameProductID.DanceMoves))
            {
                pHaveLockItem = true;
            }

            if (pHaveRvItem)
            {
                pDanceValue += 15;
            }
            if (pHaveLockItem)
            {
                pDanceValue += 25;
            }
            // The upper bound rises with accuracy: 31 + 50 * ratio. With 8 of 10 taps that is 71,
            // so 30 to 70 is added. When AllClickNum is 0, the float division gives NaN or
            // infinity before the int cast.
            int dis2 = (int)(31 + 50 * ((float)haveClickNum / AllClickNum));
            pDanceValue += UnityEngine.Random.Range(30, dis2);
            // Each pack index adds 10 percent; pack 3 multiplies by 1.3.
            pDanceValue = (int)(pDanceValue * (1 + gameData.selectEffectPackIndex * 0.1f));

            // The floor of 30 is applied after scaling. With no bonus and no hits the sum is 30;
            // 15 + 25 + 60 under pack 3 gives 130, shown as 100.
            gameData.danceScore = Mathf.Clamp(pDanceValue, 30, 100);
        }

        /// <summary>
        /// Design score: 100 per distinct move, or 400 when the slot is advanced. Repeated moves
        /// count once. The running total is kept between 100 and 3200 after each addition.
        /// </summary>
        void SetDesignDanceScore()
        {
            List<int> pProcessedList = new List<int>();
            // Reset first, so the total is rebuilt from the current design each time PlayDance is
            // entered.
            gameData.DanceScore = 0;
            for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                {
                    continue;
                }
                // A repeated move is skipped, so an advanced flag on a later slot holding the same
                // move is never read; the first slot with that move decides 100 or 400.
                if (pProcessedList.Contains(gameData.designDanceDataArray[i]))
                {
                    continue;
                }
                pProcessedList.Add(gameData.designDanceDataArray[i]);
                int pScore = gameData.designDanceAdvancedArray[i] ? 400 : 100;

                gameData.DanceScore += pScore;
                // Example: moves 3, 3 and 5 with the move-5 slot advanced give 100 for move 3 and
                // 400 for move 5, 500 in all. The lower bound of 100 leaves a first addition of
                // 100 unchanged.
                gameData.DanceScore = Mathf.Clamp(gameData.DanceScore, 100, 4*800);
            }
        }

        /// <summary>
        /// Previews a selected move on every character and schedules a tip for the next move in 8
        /// seconds. Only indices 0 to 15 are accepted, and nothing plays while characters are
        /// swapping places.
        /// </summary>
        private void ProcessDanceSkillItemSelectEvent(int pAnimIndex)
        {
            // Ignored until InitCharacter has built the animator array.
            if (characterAnimators == null || isExchangePos)
            {
                return;
            }

            // Values outside 0..15 are not moves and are dropped.
            if (pAnimIndex < 0 || pAnimIndex > 15)
            {
                return;
            }

            // pStandby stays true while a move is already playing; the Idle branch below makes it
            // false and picks the transition state instead.
            bool pStandby = true;
            // From Idle, Blend is set to -1 and the StandbyToDance transition is used; when
            // already dancing, picking the same move again is ignored.
            if (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                characterAnimators[0].SetFloat("Blend", -1);
                pStandby = false;
            }
            else if ((int)characterAnimators[0].GetFloat("Blend") == pAnimIndex)
            {
                return;
            }

            string pStateName = pStandby ? "Blend Tree 0" : "StandbyToDance";
            // Only the centre character, at exact x 0, uses the raw index. Side characters use the
            // mapped index, presumably a mirrored move.
            bool pCenter = characterAnimators[0].transform.parent.localPosition.x == 0;

            // The player's side is read from its root, the Animator's parent; a side dancer gets
            // the mapped variant of the move.
            int pDisAnimIndex = pCenter ? pAnimIndex : GetAnimatorAnimIndex(pAnimIndex);
            characterAnimators[0].SetFloat("Blend", pDisAnimIndex);
            // Play at normalized time 0 restarts the state even if it is already active, so each
            // pick previews from the start.
            characterAnimators[0].Play(pStateName, 0, 0f);

            // Crew slots get the same state, each with the raw or mapped index for its own side.
            if (characterAnimators[1] != null)
            {
                pCenter = characterAnimators[1].transform.parent.localPosition.x == 0;
                pDisAnimIndex = pCenter ? pAnimIndex : GetAnimatorAnimIndex(pAnimIndex);
                characterAnimators[1].SetFloat("Blend", pDisAnimIndex);
                characterAnimators[1].Play(pStateName, 0, 0f);
            }
            if (characterAnimators[2] != null)
            {
                pCenter = characterAnimators[2].transform.parent.localPosition.x == 0;
                pDisAnimIndex = pCenter ? pAnimIndex : GetAnimatorAnimIndex(pAnimIndex);
                characterAnimators[2].SetFloat("Blend", pDisAnimIndex);
                characterAnimators[2].Play(pStateName, 0, 0f);
            }

            // -1, a value outside the 0..15 move range, goes out before the tip for the next move
            // is scheduled.
            gameData.showSkillItemTipSignal.Dispatch(-1);
            if (showNextSkillTipCoro != null)
            {
                StopCoroutine(showNextSkillTipCoro);
            }
            // Wraps 15 to 0 so the tip cycles through all 16 moves.
            int pNextIndex = pAnimIndex + 1;
            if (pNextIndex > 15)
            {
                pNextIndex = 0;
            }
            // The new coroutine is not stored, so showNextSkillTipCoro stays null and earlier tips
            // are never stopped.
            StartCoroutine(ShowNextSkillItemTip(pNextIndex));
        }

        /// <summary>
        /// Waits 8 seconds, then until the preview ends, and skips the tip when the routine is
        /// already full.
        /// </summary>
        IEnumerator ShowNextSkillItemTip(int pIndex)
        {
            // WaitForSeconds counts scaled time.
            yield return new WaitForSeconds(8f);
            // Waits while the player is still in the preview state Blend Tree 0, so the tip does
            // not appear over a running move.
            while (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Blend Tree 0"))
            {
                yield return new WaitForEndOfFrame();
            }
            // No tip once every design slot is filled.
            if (gameData.designDanceIsFull)
            {
                yield break;
            }
            gameData.showSkillItemTipSignal.Dispatch(pIndex);
        }

        /// <summary>
        /// Runs while the step stays DesignDance and, on each frame the player is in Idle, sets
        /// Blend back to -1, so a finished preview leaves no move index behind for the next pick to
        /// compare with. It ends on the first check after the step changes.
        /// </summary>
        IEnumerator CheckAnimStatus()
        {
            if (characterAnimators == null)
            {
                yield break;
            }
            while (gameData.curDanceStep == DanceStep.DesignDance)
            {
                yield return new WaitForEndOfFrame();
                if (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    characterAnimators[0].SetFloat("Blend", -1);
                }
            }
        }
        /// <summary>
        /// While a recording plays (true) the voting panel is scaled to zero and the gray shade
        /// hidden; false brings the panel back at full scale with the shade. Without a voting panel
        /// nothing changes.
        /// </summary>
        private void ProcessRecordVideoEvent(bool pIsPlay)
        {
            if (votingJudgeUIParent == null)
            {
                return;
            }
            votingJudgeUIParent.transform.localScale = pIsPlay ? Vector3.zero : Vector3.one;
            grayVotingShieldBg.SetActive(!pIsPlay);
        }

        /// <summary>
        /// Central step machine. Dispatching the current step again does nothing, and every step
        /// turns pause off; only PlayDance turns it back on.
        /// </summary>
        private void ProcessDanceStepEvent(DanceStep pStep)
        {
            if (gameData.curDanceStep == pStep)
            {
                return;
            }
            // Stored before the switch, so handlers and coroutines started below already read the
            // new step, and a dispatch of the same step from inside them is ignored.
            gameData.curDanceStep = pStep;
            canPauseGame = false;
            switch (pStep)
            {
                case DanceStep.Start:
                    // Start uses the same camera spot as DesignStage; the roles stay hidden while
                    // StartCheckStarNnum decides whether entry is allowed.
                    mMainCamera.transform.localPosition = new Vector3(-1.25f, 3.6f, 12.37f);
                    HideRolesForChangePos();
                    StartCoroutine(StartCheckStarNnum());
                    break;

                case DanceStep.DesignStage:
                    // The home button is hidden during the first two shows, so leaving from here
                    // is only offered from the third show on.
                    homeButton.transform.localScale = recordStateModel.showTimes < 2 ? Vector3.zero : Vector3.one;
                    // The saved key only records that the first stage design happened; the same
                    // event is logged in both branches.
                    if (recordStateModel.HasKey("FirstStartStageDesign") == false)
                    {
                        pluginManager.LogEvent("PostFirstTime_Stage_Design_Start");
                        recordStateModel.SetData("FirstStartStageDesign", "AsFirstFlow");
                    }
                    else
                    {
                        pluginManager.LogEvent("PostFirstTime_Stage_Design_Start");
                    }
                    StopActivityBgMusic();
                    // The design stage tip popup opens once; the saved key keeps it from showing
                    // again.
                    if (recordStateModel.HasKey("ShowDesignStageTIpPopup") == false)
                    {
                        closeDesignStageTipButton.SetActive(true);
                        recordStateModel.SetData("ShowDesignStageTIpPopup", 0);
                        modalityManager.Add(new AppModalHandle("UIPrefabs/ShowDesignStageTIpPopup", magnitude: IModalMaskType.NonMasked), true, false);
                    }

                    EntryShowAfterFirstFlowFlurry();

                    pluginManager.StartSceneEntryFlurryForPartyDance(DanceStep.DesignStage);
                    MusicControl.FlurryLogMusicEvent_StepCompleted("enter_show");
                    MusicControl.PlayAnimBgMusic();
                    MusicControl.ChangeAudioVolume(1.0f);
                    // The design dance audio is stopped whenever stage design is entered,
                    // including by back from DesignDance.
                    StopDesignDanceAudio();
                    mMainCamera.transform.localPosition = new Vector3(-1.25f, 3.6f, 12.37f);
                    mMainCamera.transform.localEulerAngles = new Vector3(10, -180, 0);
                    HideRolesForChangePos();
                    HideSelectRoleEffect();

                    break;
                // Outside the tutorial the player picks an effect pack; in the tutorial pack 3 is
                // forced and the popup close path runs directly.
                case DanceStep.DesignDance:
                    HideMusicPauseButton();
                    MusicControl.FlurryLogMusicEvent_StepCompleted("start_show_design_part");
                    if (mainController.GuideOver)
                    {
                        mainController.ShowPopup("UIPrefabs/selectEffectPopup", IModalMaskType.NonMasked);
                    }
                    else
                    {
                        // Pack 3 gives the largest auto-effect mix in addAutoEffect (5 + 4 + 3 =
                        // 12) and the 1.3 dance score multiplier in SetDanceScore.
                        gameData.selectEffectPackIndex = 3;
                        OnSelectEffectPopupClose();
                    }
                    break;
                case DanceStep.PlayDance:
                    haveEnteredScene = true;
                    // Home stays hidden for the whole dance.
                    homeButton.transform.localScale = Vector3.zero;
                    pluginManager.StartSceneEntryFlurryForPartyDance(DanceStep.PlayDance);
                    MusicControl.StopAnimBgMusic(true);

                    StopDesignDanceAudio();
                    HideSelectRoleEffect();

                    // Marks the show as entered for other views that read gameData.
                    gameData.isEnteredShow = true;
                    // curShowTimes guards against counting the same show twice when PlayDance is
                    // entered again, for example after a replay.
                    if (curShowTimes != recordStateModel.showTimes)
                    {
                        recordStateModel.showTimes++;
                        curShowTimes = recordStateModel.showTimes;
                        FirstTimeShowFinishedFlurry();
                    }

                    // A new empty list, so scene completions gathered before this show are not
                    // carried into it.
                    gameData.sceneIdList = new List<GameSceneID>();
                    // Lets SaveRecordData write one record for this run when Finished arrives.
                    recordDataSaved = false;

                    // Must run before StartPlayDanceAnims, which uses centerAnimator and the side
                    // animators chosen here from x positions.
                    SetDanceCharacterByPos();

                    // A fresh record per run; the Record* calls below fill it before scoring and
                    // playback start.
                    gameData.curRecordVideoData = new RecordVideoData();
                    RecordClothData();
                    RecordSceneModelsData();
                    RecordCharacterAnims();
                    RecordMakeupData();
                    RecordMorphData();

                    // Ticks only while curDanceStep stays PlayDance, so the schedule ends with the
                    // step change.
                    StartCoroutine(StartRecordTime());
                    // Pausing is allowed from here until StartPlayDanceAnims turns it off after
                    // the end pose, or the next step change does.
                    canPauseGame = true;
                    // SetDanceScore is left until the routine ends, because it needs the tap
                    // counts from the mini-game.
                    SetDesignDanceScore();
                    SetStyleScore();
                    SetFitnessScore();
                    // Reads selectEffectPackIndex, which DesignDance sets.
                    addAutoEffect();
                    HideRolesForChangePos();
                    // Starting camera spot; StartPlayCameraAnim takes over the camera from the
                    // entrance sequence on.
                    mMainCamera.transform.localPosition = new Vector3(3.2f, 2.68f, 26.96f);
                    mMainCamera.transform.localEulerAngles = new Vector3(3.6f, -173.162f, 0);
                    // Effects score and the list of dance effects are cleared for this run.
                    gameData.EffectsScore = 0;
                    gameData.listRecordDanceEffect = new List<string>();
                    StartCoroutine(StartPlayDanceAnims());
                    if (recordStateModel.ShowCompleteTimes < 1)
                    {
                        pluginManager.LogEvent("First_Time_Flow_7_Show_Start");
                    }
                    break;
                case DanceStep.Finished:
                    haveCompleteDance = true;
                    // The first two completions log their own events, keyed on the count before it
                    // is raised below.
                    if (recordStateModel.ShowCompleteTimes < 1)
                    {
                        pluginManager.LogEvent("First_Time_Flow_8_Show_Completed");
                    }
                    else if(recordStateModel.ShowCompleteTimes == 1)
                    {
                        pluginManager.LogEvent("First_Time_Flow_24_complete_show2");
                    }

                    // Scores and fans are assigned once per completed show, and the first
                    // completion moves the guide to index 3. SaveRecordData has its own guard.
                    if (curCompleteTimes != recordStateModel.ShowCompleteTimes)
                    {
                        recordStateModel.ShowCompleteTimes++;
                        curCompleteTimes = recordStateModel.ShowCompleteTimes;
                        if (recordStateModel.ShowCompleteTimes == 1)
                        {
                            // The guide moves to index 3 only on the first completion.
                            recordStateModel.curGuideIndex = 3;
                        }
                        ResultScoreAndFansData();
                    }
                    // Runs on every Finished, but after the first call per PlayDance the
                    // recordDataSaved flag makes it return at once.
                    SaveRecordData();
                    modalityManager.Add(new AppModalHandle("UIPrefabs/ShowViewVideoUIPrefab", magnitude: IModalMaskType.NonMasked), true, false);
                    break;
                case DanceStep.ShowFinalScore:
                    // Plays the end sound and opens the final score popup; one event is logged
                    // while the guide is not over and another at the second completed show.
                    soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, SoundLayer.Main, false);
                    modalityManager.Add(new AppModalHandle("UIPrefabs/ShowFinalScoreUIPrefab", magnitude: IModalMaskType.NonMasked), true, false);
                    if (gameData.isGuideOver(recordStateModel.curGuideIndex) == false)
                    {
                        pluginManager.LogEvent("First_Time_Flow_Show_Results");
                    }
                    else if(recordStateModel.ShowCompleteTimes == 2)
                    {
                        pluginManager.LogEvent("First_Time_Flow_26_Show_Results2");
                    }
                    break;
                case DanceStep.ViewVideo:
                    // ViewVideo starts the voting judge UI coroutine.
                    StartCoroutine(ShowVotingJudgeUI());
                    break;
            }
        }
        /// <summary>
        /// Plays the whole show: intro camera and random entrance poses, an optional tutorial
        /// story, then each designed move in order while the tap mini-game runs, then scoring, the
        /// end pose and the switch to Finished.
        /// </summary>
        IEnumerator StartPlayDanceAnims()
        {
            MusicControl.PlayAnimBgMusic();
            // Set before the camera coroutine starts, since its follow loop exits as soon as this
            // flag is false.
            isCameraAnimPlaying = true;
            Debug.LogWarning("-----camera anim ----------");

            StartCoroutine(StartPlayCameraAnim(0));

            // Combo and perfect panels are shown and the progress bar emptied and slid in to y 8
            // for the run; after the last move they are hidden and the bar slides back to y 120.
            CombooPanel.SetActive(true);
            PerfectPanel.SetActive(true);
            SetProgress(0);
            LeanTween.moveLocalY(ProgressPanel, 8, 0.3f);

            // Shows the roles hidden since DesignStage.
            ShowRolesForChangePos();
            // Each pool is drawn without replacement, so up to three dancers get distinct
            // DanceStart0 and DanceStart1 values.
            List<int> pRandonValues = new List<int>() { 0, 1, 2 }, pRandonValues1 = new List<int>() { 0, 1, 2 };
            // Range over the list's count always gives a valid index; with three dancers the three
            // draws take each of 0, 1 and 2 once.
            int pValue = UnityEngine.Random.Range(0, pRandonValues.Count);
            characterAnimators[0].SetFloat("DanceStart0", pRandonValues[pValue]);
            pRandonValues.RemoveAt(pValue);
            pValue = UnityEngine.Random.Range(0, pRandonValues1.Count);
            characterAnimators[0].SetFloat("DanceStart1", pRandonValues1[pValue]);
            pRandonValues1.RemoveAt(pValue);
            // DanceStart starts from time 0 with the two drawn blend values.
            characterAnimators[0].Play("DanceStart", 0, 0f);

            if (characterAnimators[1] != null)
            {
                pValue = UnityEngine.Random.Range(0, pRandonValues.Count);
                characterAnimators[1].SetFloat("DanceStart0", pRandonValues[pValue]);
                pRandonValues.RemoveAt(pValue);
                pValue = UnityEngine.Random.Range(0, pRandonValues1.Count);
                characterAnimators[1].SetFloat("DanceStart1", pRandonValues1[pValue]);
                pRandonValues1.RemoveAt(pValue);
                characterAnimators[1].Play("DanceStart", 0, 0f);
            }
            if (characterAnimators[2] != null)
            {
                pValue = UnityEngine.Random.Range(0, pRandonValues.Count);
                characterAnimators[2].SetFloat("DanceStart0", pRandonValues[pValue]);
                pRandonValues.RemoveAt(pValue);
                pValue = UnityEngine.Random.Range(0, pRandonValues1.Count);
                characterAnimators[2].SetFloat("DanceStart1", pRandonValues1[pValue]);
                pRandonValues1.RemoveAt(pValue);
                characterAnimators[2].Play("DanceStart", 0, 0f);
            }

            soundManager.PlaySound(CustomSoundMapping.Map.ShowBeforeCurtainOpen, SoundLayer.Main, false);
            // Lets dance effects play from the entrance until the flag is cleared after the end
            // pose.
            gameData.canPlayDanceEffect = true;

            // Length of the entrance camera sequence.
            yield return new WaitForSeconds(7.6f);

            if (!mainController.GuideOver)
            {
                // In the tutorial the hand tip is held back while the story plays;
                // ShowStoryForDesignDance clears the flag when it ends.
                gameData.IsDelayShowHandTip = true;
                yield return StartCoroutine(ShowStoryForDesignDance());
            }

            // Setting the flag to false for 0.1 seconds ends the running camera coroutine before
            // the next one starts; without the gap two would drive the camera at once.
            isCameraAnimPlaying = false;
            yield return new WaitForSeconds(0.1f);
            isCameraAnimPlaying = true;
            StartCoroutine(StartPlayCameraAnim(1));

            int pCurIndex = 0;
            // ShowTeachStep 1 sends the signal that shows the effect UI for that teaching step.
            if (recordStateModel.ShowTeachStep == 1)
            {
                gameData.showEffectUISingal.Dispatch();
            }

            // Kept so the endless spawn loop can be stopped after the last move.
            tapGameButtonCoroutine = StartCoroutine(ShowTrainButton());

            // Slots play in array order; empty slots are skipped without a wait, so only designed
            // moves take time.
            for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                {
                    continue;
                }
                // The centre dancer plays the raw index and the side dancers its mapped variant.
                centerAnimator.SetFloat("Blend", gameData.designDanceDataArray[i]);
                centerAnimator.Play("Blend Tree", 0, 0f);
                if (leftAnimator != null)
                {
                    leftAnimator.SetFloat("Blend",GetAnimatorAnimIndex( gameData.designDanceDataArray[i]));
                    leftAnimator.Play("Blend Tree", 0, 0f);
                }
                if (rightAnimator != null)
                {
                    rightAnimator.SetFloat("Blend", GetAnimatorAnimIndex(gameData.designDanceDataArray[i]));
                    rightAnimator.Play("Blend Tree", 0, 0f);
                }
                yield return new WaitForEndOfFrame();
                // Waits out the move while its state is active, feeding progress. The wait frame
                // before it gives Play time to enter the state.
                while (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Blend Tree"))
                {
                    ShowAnimProgress(pCurIndex, characterAnimators[0].GetCurrentAnimatorStateInfo(0).normalizedTime);
                    yield return new WaitForEndOfFrame();
                }
                // pCurIndex counts moves played, not slot positions, so gaps in the design do not
                // shift the progress.
                pCurIndex++;
            }
            if (tapGameButtonCoroutine != null)
            {
                StopCoroutine(tapGameButtonCoroutine);
                // Buttons still on screen when the moves end are removed.
                CombooButPanel.transform.RemoveAllChildren();
            }
            
            // The tap counts are final now, so the dance score reads the whole mini-game.
            SetDanceScore();
            CombooPanel.SetActive(false);
            PerfectPanel.SetActive(false);
            LeanTween.moveLocalY(ProgressPanel, 120, 0.3f);
            yield return new WaitForSeconds(0.5f);
            isCameraAnimPlaying = false;
            yield return new WaitForSeconds(0.3f);
            MusicControl.StopAnimBgMusic(false);
            isCameraAnimPlaying = true;
            StartCoroutine(StartPlayCameraAnim(2));
            soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, SoundLayer.Main, false);
            // The rose signal gets 0 here and 1 once the end pose has run.
            gameData.showEffectRoseSingal.Dispatch(0);
            // Both branches give the same list, so dancers simply get distinct win blend values
            // from 0 to 2.
            List<int> pRandmWinAnim = UnityEngine.Random.value > 0.5f
                                ? new List<int>() { 0, 1, 2 }
                                : new List<int>() { 0, 1, 2 };

            int pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);

            characterAnimators[0].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
            pRandmWinAnim.RemoveAt(pRandomIndex);

            // End_0 plays with each dancer's drawn Blend of 0, 1 or 2.
            string pEndStateName = "End_0";

            characterAnimators[0].Play(pEndStateName, 0, 0f);

            if (characterAnimators[1] != null)
            {
                pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);
                characterAnimators[1].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
                pRandmWinAnim.RemoveAt(pRandomIndex);
                characterAnimators[1].Play(pEndStateName, 0, 0f);
            }
            if (characterAnimators[2] != null)
            {
                pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);
                characterAnimators[2].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
                pRandmWinAnim.RemoveAt(pRandomIndex);
                characterAnimators[2].Play(pEndStateName, 0, 0f);
            }
            // Blocks until the end animation reaches Blend Tree Win; if the controller never gets
            // there, the show never finishes.
            while (!characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Blend Tree Win"))
            {
                yield return new WaitForEndOfFrame();
            }
            // Once Blend Tree Win is reached the pose runs 4.7 s before the effects are cleared.
            yield return new WaitForSeconds(4.7f);
            // Turns off cloth mesh rendering through enableMeshRenderCloth.
            gameData.enableMeshRenderCloth.Dispatch(false);
            gameData.showEffectRoseSingal.Dispatch(1);
            // Unselects the light effect on the stage.
            gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Light_Effect_unSelect");
            gameData.canPlayDanceEffect = false;
            // Removes only the first light-effect entry from the stage list.
            for (int i = 0; i < gameData.listDesignStageData.Count; i++)
            {
                if (gameData.listDesignStageData[i].Contains("Light_Effect_"))
                {
                    gameData.listDesignStageData.RemoveAt(i);
                    break;
                }
            }
            // No more pausing, and the camera follow loop ends.
            canPauseGame = false;
            isCameraAnimPlaying = false;
            // Staggers each dancer's first idle pose change by 0.3 to 1.5 seconds so they do not
            // move together.
            animTime = Time.time + UnityEngine.Random.Range(0.3f, 1.5f);
            animTimeLeft = Time.time + UnityEngine.Random.Range(0.3f, 1.5f);
            animTimeRight = Time.time + UnityEngine.Random.Range(0.3f, 1.5f);
            // Finished saves the record and opens the video popup; the room background music then
            // loops.
            danceStepSignal.Dispatch(DanceStep.Finished);
            PlayActivityBgMusic();

        }

        /// <summary>
        /// Makes the main camera follow the camera rig's "camera" child and look at "cameratarget"
        /// until isCameraAnimPlaying goes false. Index 1 picks the shorter cut when exactly 8 moves
        /// are designed.
        /// </summary>
        IEnumerator StartPlayCameraAnim(int pIndex)
        {
            if (cameraAnimParent == null)
            {
                Debug.LogError("cameraAnimParent is null !");
                yield break;
            }
            // First Animator under the rig; a rig without one ends the coroutine with an error
            // log.
            Animator pCameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();
            if (pCameraAnimator == null)
            {
                Debug.LogError("cameraAnimator is null !");
                yield break;
            }
            // Counts non-empty slots, as the other move counters in this class do.
            int pAnimCount = 0;
            for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                {
                    continue;
                }
                pAnimCount++;

            }

            string pStateName = string.Empty;
            switch (pIndex)
            {
                case 0:
                    pStateName = "StartEntry";
                    break;
                case 1:
                    pStateName = "stage_dance_001";

                    // Eight moves play the short cut of stage_dance_001; any other count plays the
                    // long one.
                    if (pAnimCount == 8)
                    {
                        pCameraAnimator.SetBool("Short", true);
                    }
                    else
                    {
                        pCameraAnimator.SetBool("Short", false);
                    }
                    break;
                case 2:
                    pStateName = "End";

                    break;
            }

            // Any index other than 0, 1 or 2 leaves the name empty and ends here without playing.
            if (string.IsNullOrEmpty(pStateName))
            {
                yield break;
            }

            // Restarts the chosen state from its start.
            pCameraAnimator.Play(pStateName, 0, 0f);
            // Both points are children of the rig's first child; each pass of the loop below
            // copies the "camera" position and aims at "cameratarget" until the flag drops.
            Transform pFollowTrans = cameraAnimParent.transform.GetChild(0).FindChild("camera");
            Transform pFocusTrans = cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");
            while (isCameraAnimPlaying)
            {
                yield return new WaitForEndOfFrame();
                mMainCamera.transform.position = pFollowTrans.position;
                // Every index used here is 0 to 2, so LookAt is always the branch taken.
                if (pIndex != 100)
                {
                    mMainCamera.transform.LookAt(pFocusTrans);
                }
                else
                {
                    Vector3 pCharacterPos = pFocusTrans.position;
                    Vector3 pDir = pCharacterPos - mMainCamera.transform.position;
                    Quaternion pRotation = Quaternion.LookRotation(pDir);
                    mMainCamera.transform.rotation = pRotation;
                }
            }
        }

        /// <summary>
        /// Maps a move to its variant through danceAnimIndexDic and returns it unchanged when there
        /// is no dictionary or entry.
        /// </summary>
        int GetAnimatorAnimIndex(int pIndex)
        {
            if (gameData.danceAnimIndexDic == null)
            {
                return pIndex;
            }
            // Example: with an entry mapping 3 to 19, a side dancer given move 3 plays 19; move 4
            // with no entry plays 4.
            if (gameData.danceAnimIndexDic.ContainsKey(pIndex))
            {
                return gameData.danceAnimIndexDic[pIndex];
            }
            else
            {
                return pIndex;
            }

        }
        void PlayActivityBgMusic()
        {
            // Loops (third argument true) on the Main layer until StopActivityBgMusic stops it.
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Main,true);
        }

        void StopActivityBgMusic()
        {
            soundManager.StopSound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Main);
        }

        void PlayDesignDanceAudio()
        {
            // Nothing is played while the music layer is muted; StopDesignDanceAudio checks the
            // same way.
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }
            AudioSource pSource = designDacneAudio.GetComponent<AudioSource>();
            pSource.Play();
        }

        void StopDesignDanceAudio()
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                return;
            }
            AudioSource pSource = designDacneAudio.GetComponent<AudioSource>();
            pSource.Stop();
        }

        void SetAnimPlayProgressUI(int pIndex, float pVaule)
        {
            // Sets the fill, 0 to 1, of the pIndex-th child image of animPlayProcessUI.
            animPlayProcessUI.transform.GetChild(pIndex).GetComponent<Image>().fillAmount = pVaule;
        }

        /// <summary>
        /// Sides are chosen from screen view: negative x is the right animator, positive x the
        /// left, and x 0 the centre.
        /// </summary>
        void SetDanceCharacterByPos()
        {
            // Runs on PlayDance, after any swaps, so the side and centre animators follow where
            // each dancer stands at that moment. Slots at the same x overwrite each other in slot
            // order.
            for (int i = 0; i < characterControllers.Length; i++)
            {
                if (characterControllers[i] == null)
                {
                    continue;
                }
                if (characterControllers[i].mCharacterRootTrans.localPosition.x < 0)
                {
                    rightAnimator = characterAnimators[i];
                }
                else if (characterControllers[i].mCharacterRootTrans.localPosition.x > 0)
                {
                    leftAnimator = characterAnimators[i];
                }
                else
                {
                    centerCharacterController = characterControllers[i];
                    centerAnimator = characterAnimators[i];
                }
            }
        }

        /// <summary>
        /// Ticks every 0.1 seconds during PlayDance. It takes one screenshot at a random tick and
        /// plays cheers at pre-rolled ticks. With 8 moves the maximum is 641 ticks, and cheers are
        /// planned only for ticks below 571.
        /// </summary>
        IEnumerator StartRecordTime()
        {
            // Shared tick counter reset for this run.
            gameData.curTimeIndex = 0;
            int pMaxTime = 0;
            for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                {
                    continue;
                }
                pMaxTime++;
            }
            // 80 ticks of 0.1 s, that is 8 s, per designed move, plus one.
            pMaxTime = 1 + 80 * pMaxTime;
            // A run that ends before the chosen tick gets no screenshot, and SaveRecordData then
            // saves whatever TempScreenCaptureTexture already holds.
            int pCaptureTime = UnityEngine.Random.Range(5, pMaxTime);
            gameData.curRecordVideoData.cheerAudioList = new List<int>();

            // Plans cheers before playback: each step has a 30 percent chance to skip 10 to 20
            // ticks and a 70 percent chance to place a cheer at tick i and skip 70 to 89 more,
            // both on top of the loop's own +1. The last 70 ticks never get a planned cheer.
            for (int i = 0; i < pMaxTime - 70; i++)
            {
                if (UnityEngine.Random.value > 0.7)
                {
                    i = i + UnityEngine.Random.Range(10, 21);
                }
                else
                {
                    gameData.curRecordVideoData.cheerAudioList.Add(i);
                    i = i + UnityEngine.Random.Range(70, 90);
                }
            }
            int pCurIndex = 0;
            while (gameData.curDanceStep == DanceStep.PlayDance)
            {
                // WaitForSeconds uses scaled time, so with timeScale 0 during a pause the ticks
                // stop and the schedule resumes with the game.
                yield return new WaitForSeconds(0.1f);
                if (gameData.curTimeIndex % 5 == 0)
                {
                    tipEffect.SetActive(!tipEffect.activeSelf);
                }
                gameData.curTimeIndex++;
                if (pCaptureTime == gameData.curTimeIndex)
                {
                    // Renders the main camera at half the screen width and height into
                    // TempScreenCaptureTexture, which SaveRecordData writes out.
                    pluginManager.TempScreenCaptureTexture = pluginManager.TakeCameraScreenCapture(mMainCamera, (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f));
                    Debug.LogWarning("Screen Shot Scapture " + gameData.curTimeIndex);
                }
                // Scanning starts from the last matched cheer, so earlier entries are not checked
                // again.
                for (int i = pCurIndex; i < gameData.curRecordVideoData.cheerAudioList.Count; i++)
                {
                    if (gameData.curRecordVideoData.cheerAudioList[i] == gameData.curTimeIndex)
                    {
                        soundManager.PlaySound(CustomSoundMapping.Map.ShowRandomCheer, SoundLayer.Main, false);
                        pCurIndex = i;
                        break;
                    }
                }
            }
            tipEffect.SetActive(false);
            gameData.curRecordVideoData.DebugDatas();
        }

        void RecordClothData()
        {
            // isMy marks the record as the player's own show.
            gameData.curRecordVideoData.isMy = true;
            gameData.curRecordVideoData.hairColor = recordStateModel.GirlHairColor;
            gameData.curRecordVideoData.crewIndex = recordStateModel.curCrewGroupIndex;
            gameData.curRecordVideoData.crewSkinIndex = recordStateModel.curCrewSkinColorIndex;
            gameData.curRecordVideoData.isPickedSong = gameData.havePickedSong;
            gameData.curRecordVideoData.pickedSongInfo = gameData.pickedSongInfo;
            // Crew achievements are set only when a crew group is used, by the same last-index
            // test as InitCharacter.
            if (recordStateModel.curCrewGroupIndex < gameData.crewGroupsList.Count - 1)
            {
                mainController.SetCrewsAchievements(recordStateModel.curCrewGroupIndex);
            }
            // Ids of every item the player wears.
            foreach (TallenorAssetData pData in characterControllers[0].GetDressupStatusDic.Values)
            {
                gameData.curRecordVideoData.allCloths.Add(pData.targetAssetId);
            }
            // One entry per existing dancer, in slot order.
            gameData.curRecordVideoData.rolesPosIndex = new List<int>();
            for (int i = 0; i < characterControllers.Length; i++)
            {
                if (characterControllers[i] == null)
                {
                    continue;
                }
                // Uses the same sign convention as SetDanceCharacterByPos: 1 is right (x < 0), 2
                // is left and 0 is centre, in slot order.
                if (characterControllers[i].mCharacterRootTrans.localPosition.x < 0)
                {
                    gameData.curRecordVideoData.rolesPosIndex.Add(1);
                }
                else if (characterControllers[i].mCharacterRootTrans.localPosition.x > 0)
                {
                    gameData.curRecordVideoData.rolesPosIndex.Add(2);
                }
                else
                {
                    gameData.curRecordVideoData.rolesPosIndex.Add(0);
                }
            }
        }

        void RecordSceneModelsData()
        {
            // Each model on the designed stage is recorded by the name of its first child.
            DesignStageModelView[] pModels = environmentModelsParent.GetComponentsInChildren<DesignStageModelView>();
            for (int i = 0; i < pModels.Length; i++)
            {
                gameData.curRecordVideoData.sceneModels.Add(pModels[i].transform.GetChild(0).name);
            }
        }

        /// <summary>
        /// Adds the lip entry last; when several match, only the final one is kept.
        /// </summary>
        void RecordMakeupData()
        {
            string pLipMakeupData = string.Empty;
            // ToLower makes the check case-insensitive. Example: Blush_1, Red_Lip and Eye_2 are
            // stored as Blush_1, Eye_2, Red_Lip.
            foreach (string pMakeupData in gameData.MakeupToolsRecordNameList)
            {
                if (pMakeupData.ToLower().Contains("_lip"))
                {
                    pLipMakeupData = pMakeupData;
                }
                else
                {
                    gameData.curRecordVideoData.allMakeupTools.Add(pMakeupData);
                }
            }
            if (string.IsNullOrEmpty(pLipMakeupData))
            {
                return;
            }
            gameData.curRecordVideoData.allMakeupTools.Add(pLipMakeupData);
        }

        void RecordMorphData()
        {
            // Each face design step becomes "step,value" from the enum name and the value's
            // ToString.
            gameData.curRecordVideoData.morphData = new List<string>();
            foreach (DesignFaceStep pStep in gameData.DesignFaceDataDic.Keys)
            {
                gameData.curRecordVideoData.morphData.Add(pStep.ToString() + "," + gameData.DesignFaceDataDic[pStep].ToString());
            }
        }

        void RecordCharacterAnims()
        {
            // Moves are recorded in slot order without empty slots, and each one also updates the
            // dance move achievements.
            for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                {
                    continue;
                }
                mainController.SetDanceMovesAchievements(gameData.designDanceDataArray[i]);
                gameData.curRecordVideoData.animOrderIndex.Add(gameData.designDanceDataArray[i]);
            }
        }
        /// <summary>
        /// Saves the show record once per PlayDance run; the recordDataSaved flag, reset on
        /// PlayDance, blocks a second save. The preview name and show name share the
        /// "completeTimes_index" suffix.
        /// </summary>
        void SaveRecordData()
        {
            if (recordDataSaved)
            {
                return;
            }
            recordDataSaved = true;
            // Raised before use, so the first saved show is numbered 1.
            recordStateModel.ShowVideoTotalNum++;
            Debug.LogWarning("Show Video Total Num " + recordStateModel.ShowVideoTotalNum);
            gameData.curRecordVideoData.showTimesIndex = recordStateModel.ShowVideoTotalNum;
            // The stored fans number is the total fans before this show plus the three sub-scores,
            // not gameData.fansNum.
            int pFinalScore = recordStateModel.fansValue + gameData.styleScore + gameData.fitnessScore + gameData.danceScore;
            // Random likes of 15 to 40 and a time factor of 60 to 100, integer upper bounds
            // excluded.
            gameData.curRecordVideoData.likesNum = UnityEngine.Random.Range(15, 41);
            gameData.curRecordVideoData.timeBaseFactor = UnityEngine.Random.Range(60, 101);
            // Stored in the current culture's default date format.
            gameData.curRecordVideoData.saveTime = System.DateTime.Now.ToString();
            gameData.curRecordVideoData.fansNum = pFinalScore;
            // Example: at completion 3 and the first video of this scene instance, the show is
            // named "3_0" and its preview path is TempTextureName followed by "3_0".
            gameData.curRecordVideoData.showName = recordStateModel.ShowCompleteTimes + "_" + curShowVideoIndex;
            gameData.curRecordVideoData.preViewTexturePath = pluginManager.TempTextureName + recordStateModel.ShowCompleteTimes + "_" + curShowVideoIndex;

            // The next save in this scene instance uses the next index, so names stay distinct
            // when the same completion count is saved again.
            curShowVideoIndex++;
            pluginManager.ShowVideoAccumulateFlurry(recordStateModel.ShowVideoTotalNum.ToString());

            // The screenshot taken in StartRecordTime is written under the preview path.
            pluginManager.SaveTextureToPersistentDataPath(pluginManager.TempScreenCaptureTexture, gameData.curRecordVideoData.preViewTexturePath);
            string pJsonData = LitJson.JsonMapper.ToJson(gameData.curRecordVideoData);
            // The same JSON is appended to the show records and kept as PlayerRankVideo, the
            // latest show.
            recordStateModel.AddShowRecordData(pJsonData);
            recordStateModel.PlayerRankVideo = pJsonData;
        }

        #endregion
        

        #region Common
        void OnApplicationFocus(bool pFocus)
        {
            // Losing focus logs the current step as an app close event.
            if (pFocus == false)
            {
                pluginManager.StartAppCloseFlurryForPartyDance(gameData.curDanceStep);
            }
        }

        /// <summary>
        /// Only resume while dancing is handled, and that resume then shows the pause popup. Going
        /// to the background changes nothing here.
        /// </summary>
        void OnApplicationPause(bool pPause)
        {
            // Skipped in the macOS editor.
            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                return;
            }

            if (gameData.curDanceStep != DanceStep.PlayDance)
            {
                return;
            }
            // pPause false means the app came back; !pPause is then true, so the game is paused
            // with its popup.
            if (!pPause)
            {
                ProcessGamePause(!pPause);
            }
        }

        void OnApplicationQuit()
        {
            // Quitting logs the current step the same way as losing focus.
            pluginManager.StartAppCloseFlurryForPartyDance(gameData.curDanceStep);
        }

        /// <summary>
        /// Does nothing unless pausing is allowed, which is only during PlayDance. timeScale 0
        /// marks the paused state, so repeated calls do not stack popups.
        /// </summary>
        private void ProcessGamePause(bool pIsPause)
        {
            if (canPauseGame == false)
            {
                return;
            }
            // The pause button is shown while paused and hidden when resumed.
            pauseButton.SetActive(pIsPause);
            if (pIsPause)
            {
                if (Time.timeScale != 0)
                {
                    // Popup created under uiParentTrans.
                    CreateUIPopup("UIPrefabs/ShowPauseUIPrefab");
                    Time.timeScale = 0;
                    MusicControl.PauseAnimBgMusic(true);
                    // true goes out while paused, false on resume.
                    gameData.pauseGameSignal.Dispatch(true);
                }
            }
            else
            {
                if (Time.timeScale == 0)
                {
                    Time.timeScale = 1;
                    MusicControl.PauseAnimBgMusic(false);
                    gameData.pauseGameSignal.Dispatch(false);
                }
            }
        }
        #endregion
        #region FanNum
        /// <summary>
        /// The first five completed shows use fixed scores and fans. Later shows use 1800 * sum /
        /// 300 + 20 * count; for 80+60+70 at show 6 that is 1260 + 120 = 1380.
        /// </summary>
        void ResultScoreAndFansData()
        {
            #region 根据表格写入的数据
            // Keyed on ShowCompleteTimes after the increment in the Finished step, so case 1 is
            // the first completed show.
            switch (recordStateModel.ShowCompleteTimes)
            {
                case 1:
                    // The first five completions overwrite the random scores computed during
                    // PlayDance with these fixed values.
                    gameData.styleScore = 80;
                    gameData.fitnessScore = 20;
                    gameData.danceScore = 75;
                    gameData.fansNum = 337;
                    break;
                case 2:
                    gameData.styleScore = 90;
                    gameData.fitnessScore = 20;
                    gameData.danceScore = 90;
                    gameData.fansNum = 712;
                    break;
                case 3:
                    gameData.styleScore = 70;
                    gameData.fitnessScore = 55;
                    gameData.danceScore = 80;
                    gameData.fansNum = 970;
                    break;
                case 4:
                    gameData.styleScore = 55;
                    gameData.fitnessScore = 50;
                    gameData.danceScore = 40;
                    gameData.fansNum = 125;
                    break;
                case 5:
                    gameData.styleScore = 85;
                    gameData.fitnessScore = 65;
                    gameData.danceScore = 95;
                    gameData.fansNum = 1500;
                    break;
                default:
                    float pScore = gameData.styleScore + gameData.fitnessScore + gameData.danceScore;
                    gameData.fansNum = Mathf.RoundToInt((1800 * pScore) / 300 + 20 * recordStateModel.ShowCompleteTimes);
                    break;
            }
            #endregion
        }
        #endregion

        #region UI Logic
        /// <summary>
        /// Sets the step to None first, so the later PlayDance dispatch is not dropped as a repeat.
        /// It then waits for the star popup to close.
        /// </summary>
        IEnumerator ShowSkillPopup()
        {
            gameData.curDanceStep = DanceStep.None;
            gameData.hideFeedTipHandSignal.Dispatch(3);
            // Star popup opened without a mask.
            var pModalHandle = modalityManager.Add(new AppModalHandle("UIPrefabs/FinishedStarPrefab", magnitude: IModalMaskType.NonMasked), true, false);
            yield return new WaitForEndOfFrame();
            // The flag is cleared only after the popup is added and a frame has passed; the close
            // event then sets it.
            skillPopupIsClose = false;
            pModalHandle.CloseCompleteEvent += onSkillPopupClose;
            while (!skillPopupIsClose)
            {
                yield return new WaitForEndOfFrame();
            }
            pModalHandle.CloseCompleteEvent -= onSkillPopupClose;
            yield return new WaitForEndOfFrame();
            // Sending PlayDance is not dropped as a repeat because the step was set to None above.
            danceStepSignal.Dispatch(DanceStep.PlayDance);
        }
        private void onSkillPopupClose(IModalHandle pHandle)
        {
            skillPopupIsClose = true;
        }
        #endregion
        #region 对话界面

        public GameObject bgShield;
        public GameObject bgButton;
        public GameObject mentorDialogUI;
        public GameObject judgeDialogUI;
        bool isProcessVotingFlurry;
        float timeCount;
        bool isCameraAnimPlaying;
        int curShowVideoIndex;
        bool recordDataSaved;
        void InitDialogUIs()
        {
            // Puts both dialogs off screen, mentor at x -1200 and judge at 1200, with their text
            // parents scaled to zero; ShowStoryForDesignDance slides them in to -300 and 300 and
            // back out.
            bgShield.SetActive(false);
            bgButton.SetActive(false);
            Vector3 pPos = mentorDialogUI.transform.localPosition;
            pPos.x = -1200;
            mentorDialogUI.transform.localPosition = pPos;
            mentorDialogUI.transform.FindNode("TextParent", true).transform.localScale = Vector3.zero;
            pPos = judgeDialogUI.transform.localPosition;
            pPos.x = 1200;
            judgeDialogUI.transform.localPosition = pPos;
            judgeDialogUI.transform.FindNode("TextParent", true).transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Tutorial story: the judge and mentor slide in and show lines; the last line waits 8
        /// seconds or a tap, with the hand tip appearing in the final 4 seconds. Then both slide
        /// off.
        /// </summary>
        IEnumerator ShowStoryForDesignDance()
        {
            // The shield stays on during the slide-ins and the first two lines, and goes off
            // before the last line's tap wait.
            bgShield.SetActive(true);
            yield return new WaitForSeconds(0.8f);
            LeanTween.moveLocalX(judgeDialogUI, 300, 0.3f);
            yield return new WaitForSeconds(0.3f);
            yield return StartCoroutine(ShowDialogUI(judgeDialogUI, GameLocalization.Get("txt_tutorial_6_1_judge")));
            LeanTween.moveLocalX(mentorDialogUI, -300, 0.3f);
            yield return new WaitForSeconds(0.3f);
            yield return StartCoroutine(ShowDialogUI(mentorDialogUI, GameLocalization.Get("txt_tutorial_6_2_mentor")));
            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);
            // The third line goes on the judge's text without ShowDialogUI; its wait ends on a
            // finger-down gesture rather than the background button.
            Text pText = judgeDialogUI.GetComponentInChildren<Text>();
            pText.text = GameLocalization.Get("txt_tutorial_6_3_judge");
            LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.4f);
            bgShield.SetActive(false);
            // timeCount is shared with HandleBackButtonPress, which sets it to 0, so a back press
            // also ends this wait.
            timeCount = Time.time + 8;
            System.Action<FingerDownEvent> onFingerDown = (gesture) =>
            {
                soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
                timeCount = 0;
            };
            // AddOnce fires once; the removal below covers the case where the 8 s ran out without
            // a tap.
            downGestureSignal.AddOnce(onFingerDown);
            Transform pTip = judgeDialogUI.transform.FindNode("TipHandParent", true).GetChild(0);
            bool pTipShowed = false;
            while (timeCount > Time.time)
            {
                // The tip appears once 4 of the 8 s remain, about 4 s after the line shows.
                if (!pTipShowed && timeCount < Time.time + 4)
                {
                    pTipShowed = true;
                    if (pTip != null)
                    {
                        pTip.gameObject.SetActive(true);
                    }
                }

                yield return new WaitForEndOfFrame();
            }
            if (pTip != null)
            {
                pTip.gameObject.SetActive(false);
            }
            downGestureSignal.RemoveListener(onFingerDown);
            LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.3f);
            LeanTween.moveLocalX(mentorDialogUI, -1200, 0.3f);
            LeanTween.moveLocalX(judgeDialogUI, 1200, 0.3f);
            // Releases the hand tip held back in StartPlayDanceAnims.
            gameData.IsDelayShowHandTip = false;
        }

        /// <summary>
        /// Shows one line until a background button tap or 8 seconds pass. Button listeners are
        /// removed after, so repeated calls do not pile up handlers.
        /// </summary>
        IEnumerator ShowDialogUI(GameObject pDialogUI, string pContent)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);
            Text pText = pDialogUI.GetComponentInChildren<Text>();
            pText.text = pContent;
            LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
            // Waits for the 0.3 s scale-in plus a margin before the timer starts.
            yield return new WaitForSeconds(0.4f);
            timeCount = Time.time + 8;
            bgButton.SetActive(true);
            // A tap on the background button sets timeCount to 0 and ends the wait below.
            bgButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
                timeCount = 0;
            });
            Transform pTip = pDialogUI.transform.FindNode("TipHandParent", true).GetChild(0);
            bool pTipShowed = false;
            while (timeCount > Time.time)
            {
                if (!pTipShowed && timeCount < Time.time + 4)
                {
                    pTipShowed = true;
                    if (pTip != null)
                    {
                        pTip.gameObject.SetActive(true);
                    }
                }

                yield return new WaitForEndOfFrame();
            }
            if (pTip != null)
            {
                pTip.gameObject.SetActive(false);
            }
            // RemoveAllListeners clears every listener on that button, not only the one added
            // here.
            bgButton.GetComponent<Button>().onClick.RemoveAllListeners();
            bgButton.SetActive(false);
            LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.3f);
        }

        IEnumerator ShowVoteVideoTip(string pTexcontent, bool pNeedDelay = false)
        {
            // Waits 3 s or until a finger goes down, whichever comes first, then clears
            // delayPlayVideo and drops the gesture handler.
            timeCount = Time.time + 3f;
            System.Action<FingerDownEvent> onFingerDown = (gesture) =>
            {
                timeCount = 0;
                soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
            };
            downGestureSignal.AddOnce(onFingerDown);
            while (timeCount > Time.time)
            {
                yield return new WaitForEndOfFrame();
            }
            gameData.delayPlayVideo = false;
            downGestureSignal.RemoveListener(onFingerDown);

        }

        /// <summary>
        /// When delayed, it waits for the video to be ready before showing a tip, then hides it
        /// after 5 seconds if it is still open.
        /// </summary>
        IEnumerator ShowTipDialog(string pTexcontent, bool pNeedDelay = false)
        {
            // Index 1 is passed for the delayed form, 0 otherwise.
            int pIndex = pNeedDelay ? 1 : 0;
            if (pNeedDelay)
            {
                while (!gameData.videoIsReady && pNeedDelay)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            mainController.ShowTipDialogUI(pTexcontent, pIndex);
            float pTime = Time.time + 5f;
            // Ends after 5 s or as soon as the dialog is closed elsewhere; only a dialog still
            // open is hidden here.
            while (pTime > Time.time && mainController.TipDialogIsShow)
            {
                yield return new WaitForEndOfFrame();
            }
            if (mainController.TipDialogIsShow)
            {
                mainController.HideTipDialogUI();
            }
            gameData.delayPlayVideo = false;
        }
        #endregion

        #region 投票界面相关
        void ProcessTapGesture(TapGesture pGesture)
        {
        }
        /// <summary>
        /// Swaps two characters along preset spline paths picked by which side each one starts on.
        /// isExchangePos is cleared before the tween ends, so a preview is not blocked during the
        /// move. Blend indices switch to the destination's variant halfway through.
        /// </summary>
        IEnumerator ExchangeRolesPos(Transform pFromRole, Transform pToRole)
        {
            isExchangePos = true;

            Animator pFromAnimator = pFromRole.GetComponentInChildren<Animator>();
            Animator pToAnimator = pToRole.GetComponentInChildren<Animator>();

           

            // Each role's end x is the other role's start x, read from world positions.
            float pFromRoleEndPosX = pToRole.position.x;
            float pToRoleEndPosX = pFromRole.position.x;

            Vector3[] pFromLine,pToLine;
            // Paths are picked from the start sides. Example: from x 0 to a dancer at x -1, the
            // mover takes centerToRightLine and the other rightToCenterLine.
            if (pFromRole.position.x == 0)
            {
                pFromLine = pToRole.position.x < 0 ? centerToRightLine : centerToLeftLine;
                pToLine = pToRole.position.x < 0 ? rightToCenterLine : leftToCenterLine;
            }
            else if (pFromRole.position.x < 0)
            {
                pFromLine = pToRole.position.x > 0 ? rightToLeftLine : rightToCenterLine;
                pToLine = pToRole.position.x > 0 ? leftToRightLine : centerToRightLine;
            }
            else
            {
                pFromLine = pToRole.position.x < 0 ? leftToRightLine : leftToCenterLine ;
                pToLine = pToRole.position.x < 0 ? rightToLeftLine : centerToLeftLine ;
            }

            // Both tweens run at once over changeTime with the same ease.
            LeanTween.moveSplineLocal(pFromRole.gameObject, pFromLine, changeTime).setEase(tweenType);
            LeanTween.moveSplineLocal(pToRole.gameObject, pToLine, changeTime).setEase(tweenType);

            // With false, only dancers in Idle get a random pose; a running move or pose is left
            // alone.
            PlaySelectRolePosAnim(new Animator[] { pFromAnimator, pToAnimator }, false);

            isExchangePos = false;

            // Halfway through the move each dancer's Blend is switched to the form for its
            // destination.
            yield return new WaitForSeconds(changeTime * 0.5f);
            ChangePosFinished(pFromRole, pFromRoleEndPosX);
            ChangePosFinished(pToRole, pToRoleEndPosX);

            // The select effect is hidden 0.5 s after the swap finishes.
            yield return new WaitForSeconds(changeTime * 0.5f + 0.5f);
            HideSelectRoleEffect();
        }

        /// <summary>
        /// pDir is the destination x. At centre, the mapped index is turned back to the raw one
        /// through the first matching dictionary key; at a side, the mapping is applied.
        /// </summary>
        void ChangePosFinished(Transform pTrans,float pDir)
        {
            Animator pDirAnimator = pTrans.GetComponentInChildren<Animator>();
            int pDirAnimIndex = (int)pDirAnimator.GetFloat("Blend");
            // Destination x 0 means the centre.
            if ( pDir == 0)
            {
                int pLeftNum = pDirAnimIndex;
                // Reverse lookup: with an entry mapping 3 to 19, a dancer blending 19 that arrives
                // at the centre goes back to 3; a value no entry maps to stays as it is.
                foreach(int num in gameData.danceAnimIndexDic.Keys)
                {
                    if(gameData.danceAnimIndexDic[num] == pDirAnimIndex)
                    {
                        pLeftNum = num;
                        break;
                    }
                }
                pDirAnimIndex = pLeftNum;
            }
            else
            {
                // Any side destination gets the forward mapping of the current value.
                pDirAnimIndex = GetAnimatorAnimIndex(pDirAnimIndex);
            }
            pDirAnimator.SetFloat("Blend", pDirAnimIndex);
        }
        void PlaySelectRolePosAnim(Animator[] pAnimators,bool pBreakPose)
        {
            for (int i = 0; i < pAnimators.Length; i++)
            {
                // Unless pBreakPose is set, only animators in Idle get a random pose, so no active
                // move or pose is cut off.
                if (pAnimators[i].GetCurrentAnimatorStateInfo(0).IsName("Blend Tree Pose") || !pAnimators[i].GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    if(!pBreakPose)
                    {
                        continue;
                    }
                }

                // Integer Range gives 0, 1 or 2 for BlendPose.
                float pRandomTrigger = (float)UnityEngine.Random.Range(0, 3);
                pAnimators[i].SetFloat("BlendPose", pRandomTrigger);
                pAnimators[i].Play("Blend Tree Pose", 0, 0f);
            }
        }
        void ShowSelectRoleEffect(Transform pTrans)
        {
            selectRoleEffect.SetActive(true);
            var pEffect = selectRoleEffect.GetComponent<AutoFollowPosTool>();
            if (pEffect == null)
            {
                pEffect = selectRoleEffect.AddComponent<AutoFollowPosTool>();
            }

            // Follows the first child of the given transform.
            pEffect.SetFollowTrans(pTrans.GetChild(0));
        }
        void HideSelectRoleEffect()
        {
            // The follower is added if missing, so the detach below always has a component to
            // call.
            AutoFollowPosTool pEffect = selectRoleEffect.GetComponent<AutoFollowPosTool>();
            if (pEffect == null)
            {
                pEffect = selectRoleEffect.AddComponent<AutoFollowPosTool>();
            }
            pEffect.SetFollowTrans(null);

            // Drops the effect 5 units before disabling it, so it does not flash at the old spot
            // when shown again.
            selectRoleEffect.transform.localPosition -=  Vector3.up*5;
            selectRoleEffect.SetActive(false);
        }
        Vector3 GetScreenToWorldPos(Camera pTargetCamera, Vector3 pScreenPos)
        {
            var worldPos = pTargetCamera.ScreenToWorldPoint(pScreenPos);
            return worldPos;
        }
        Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pZ)
        {
            // Example: a ray starting at z 10 with direction z -1 reaches z 0 at k = 10.
            Ray ray = pCamera.ScreenPointToRay(pScreenPos);
            // Finds the point on the ray at world z pZ. A ray parallel to that plane divides by
            // zero.
            var _k = (pZ - ray.origin.z) / ray.direction.z;
            return ray.GetPoint(_k);
        }

        /// <summary>
        /// Counts 3 to 0 once a second with a tick sound, hides the panel, and then moves to the
        /// final score.
        /// </summary>
        IEnumerator StartTimeCountToFinalScore()//对战后，延迟出分数界面
        {
            // The panel is reset to the centre at full size, its first child hidden and its second
            // shown with the judge's line.
            votingJudgeUIParent.transform.localPosition = Vector3.zero;
            votingJudgeUIParent.transform.localScale = Vector3.one;
            votingJudgeUIParent.transform.GetChild(0).localScale = Vector3.zero;
            votingJudgeUIParent.transform.GetChild(1).localScale = Vector3.one;
            votingJudgeUIParent.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = GameLocalization.Get("txt_tutorial_11_1_judge");
            Text pText = votingJudgeUIParent.transform.GetChild(1).GetChild(2).GetComponent<Text>();
            // Shows 3, 2, 1 and 0, one second each with a tick, 4 s in all.
            for (int i = 3; i >= 0; i--)
            {
                pText.text = i.ToString();
                soundManager.PlaySound(CustomSoundMapping.Map.Timing, SoundLayer.Main, false);
                yield return new WaitForSeconds(1.0f);
            }
            // Moved 400 units down, out of view.
            votingJudgeUIParent.transform.localPosition = Vector3.down * 400;
            grayVotingShieldBg.SetActive(false);
            // The voting duration is logged once, then the flag is cleared.
            if (isProcessVotingFlurry)
            {
                isProcessVotingFlurry = false;
                pluginManager.ShowSceneEndDurationFlurry("Voting_duration_unlocked", false);
            }
            yield return new WaitForEndOfFrame();
            // The camera move and final score step follow in a separate coroutine.
            StartCoroutine(ReadyDelayToFinalScoreStep());
        }
        IEnumerator ReadyDelayToFinalScoreStep()
        {
            yield return new WaitForSeconds(0.3f);
            // Close-up camera spot, reached in 0.5 s together with the rotation.
            Vector3 pTargetLocalPos = new Vector3(-0.81f, 0.89f, 2.82f);
            LeanTween.moveLocal(mMainCamera.gameObject, pTargetLocalPos, 0.5f);
            LeanTween.rotateLocal(mMainCamera.gameObject, new Vector3(3.0f, -180, 0), 0.5f);
            yield return new WaitForSeconds(0.5f);
            // Leaving the show during the countdown stops the results step from firing after the
            // scene load starts.
            if(isEndGame)
            {
                yield break;
            }
            danceStepSignal.Dispatch(DanceStep.ShowFinalScore);

            // Win blends are drawn from either {0,0,1} or {0,1,1}, so dancers can repeat a pose
            // here.
            List<int> pRandmWinAnim =UnityEngine.Random.value > 0.5f
                                ? new List<int>() {0,0,1 }
                                : new List<int>() {0,1,1 };

            int pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);

            characterAnimators[0].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
            pRandmWinAnim.RemoveAt(pRandomIndex);

            // Blend Tree Win is played directly with the drawn blend values.
            string pEndStateName = "Blend Tree Win";

            characterAnimators[0].Play(pEndStateName, 0, 0f);

            if (characterAnimators[1] != null)
            {
                pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);
                characterAnimators[1].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
                pRandmWinAnim.RemoveAt(pRandomIndex);
                characterAnimators[1].Play(pEndStateName, 0, 0f);
            }
            if (characterAnimators[2] != null)
            {
                pRandomIndex = UnityEngine.Random.Range(0, pRandmWinAnim.Count);
                characterAnimators[2].SetFloat("Blend", pRandmWinAnim[pRandomIndex]);
                pRandmWinAnim.RemoveAt(pRandomIndex);
                characterAnimators[2].Play(pEndStateName, 0, 0f);
            }

            // Clearing showTimeCount means a back press in ViewVideo is no longer consumed.
            showTimeCount = false;
        }

        void ProcessChangeTextAfterVoting()
        {
            // Opens the final score popup directly, without a step change, and lifts the panel's
            // first child to y 40 with the judge's line.
            grayVotingShieldBg.SetActive(false);
            modalityManager.Add(new AppModalHandle("UIPrefabs/ShowFinalScoreUIPrefab", magnitude: IModalMaskType.NonMasked), true, false);
            votingJudgeUIParent.transform.localPosition = Vector3.zero;
            Text pText = votingJudgeUIParent.transform.GetChild(1).GetComponentInChildren<Text>();
            pText.text = GameLocalization.Get("txt_tutorial_11_1_judge");
            LeanTween.moveLocalY(votingJudgeUIParent.transform.GetChild(0).gameObject, 40, 0.2f);
        }

        private void ProcessDelayToFinalScoreStep()
        {
            // Same step that ReadyDelayToFinalScoreStep sends, without the camera move.
            danceStepSignal.Dispatch(DanceStep.ShowFinalScore);
        }
        #endregion

        #region backButton
        public void SubscribeToBackButtonEvent()
        {
            // Registers this manager with the back button service; UnSubscribeFromBackButtonEvent
            // removes it again.
            backButtonService.AddListener(this);
        }

        public void UnSubscribeFromBackButtonEvent()
        {
            backButtonService.RemoveListener(this);
        }
        /// <summary>
        /// An active timed tip takes the back press first and is skipped. During the tutorial, back
        /// in DesignDance is consumed without leaving.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            // The result tells the service whether the press was consumed; false leaves it to the
            // default handling.
            bool pResult = false;
            if (timeCount > Time.time)
            {
                timeCount = 0;
                return true;
            }
            switch (gameData.curDanceStep)
            {
                case DanceStep.DesignStage:
                    // From the second show on, back opens the leave confirmation; before that the
                    // press is not consumed.
                    if (recordStateModel.showTimes > 1)
                    {
                        CreateUIPopup("UIPrefabs/ShowLeaveConfirmPopup");
                        pResult = true;
                    }
                    break;
                case DanceStep.DesignDance:
                    if (gameData.isGuideOver(recordStateModel.curGuideIndex) == false)
                    {
                        return true;
                    }
                    // Outside the tutorial, back in DesignDance returns to stage design.
                    danceStepSignal.Dispatch(DanceStep.DesignStage);
                    return true;
                case DanceStep.PlayDance:
                    // While dancing, back pauses the game with its popup.
                    ProcessGamePause(true);
                    pResult = true;
                    break;
                case DanceStep.ViewVideo:
                    if (showTimeCount == true)
                    {
                        pResult = true;
                    }
                    break;
                // Back at the final score is not consumed.
                case DanceStep.ShowFinalScore:
                    break;
                default:
                    break;
            }

            return pResult;
        }
        #endregion
        /// <summary>
        /// Waits for the scene transition to finish, then enters the next step directly when stars
        /// allow or Ultimate Dance is bought. Otherwise it shows the limit popup and waits until
        /// entry is granted.
        /// </summary>
        IEnumerator StartCheckStarNnum()
        {
            // When the guide is over, stage design is skipped and the show starts right away.
            DanceStep pNextStep = gameData.isGuideOver(recordStateModel.curGuideIndex) ? DanceStep.PlayDance : DanceStep.DesignStage;
            while (!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
            // Record music plays only when going straight to PlayDance.
            if (pNextStep != DanceStep.DesignStage)
            {
                MusicControl.PlayRecordMusic();
            }
            // Entry is free when the stars reach maxStar or Ultimate Dance is bought; the
            // analytics calls below get the inverse, whether the entry was limited.
            bool isUnLimit = recordStateModel.currentStar >= recordStateModel.maxStar || StoreData.Instance.IsPurchased(GameProductID.UltimateDance);
            pluginManager.SceneEntryRecord(GameSceneID.Show, !isUnLimit);
            pluginManager.StartSceneEntryFlurry(!isUnLimit, GameSceneID.Show);
            pluginManager.ShowSceneStartDurationFlurry("Show", !isUnLimit);
            if (isUnLimit)
            {
                danceStepSignal.Dispatch(pNextStep);
                yield break;
            }
            // Masked limit popup; the loop below rechecks entry each frame.
            var pModalHandle = modalityManager.Add(new AppModalHandle("UIPrefabs/ShowEnterLimitUIPrefab", magnitude: IModalMaskType.Masked), true, false);
            // pModalHandle is never set to null inside the loop, so only an unlock condition ends
            // it.
            while (!isUnLimit && pModalHandle != null)
            {
                yield return new WaitForEndOfFrame();
                // CanEnterDoor is read from gameData each frame, so whatever grants entry while
                // the popup is open ends the loop.
                isUnLimit = gameData.CanEnterDoor || StoreData.Instance.IsPurchased(GameProductID.UltimateDance);
            }
            pluginManager.ShowSceneEndDurationFlurry("Show_Scene", true);
            if (pModalHandle != null)
            {
                // The popup is closed here before the next step is sent.
                pModalHandle.Close();
                danceStepSignal.Dispatch(pNextStep);
            }
        }

        #region Flurry
        void FirstTimeShowFinishedFlurry()
        {
        }
        void EntryShowAfterFirstFlowFlurry()
        {
            // From the third show on, counts entries under ShowEntryTimes: the first logged count
            // is 1, then 2, 3 and so on.
            if (recordStateModel.showTimes < 3)
            {
                return;
            }
            int pTimes = 1;
            if (recordStateModel.HasKey("ShowEntryTimes") == false)
            {
                recordStateModel.SetData("ShowEntryTimes", 1);
            }
            else
            {
                pTimes = recordStateModel.GetInt("ShowEntryTimes") + 1;
                recordStateModel.SetData("ShowEntryTimes", pTimes);
            }
            pluginManager.LogEvent("Show_Scene_Entry_After_1st_Time_Flow", "Count", pTimes.ToString());
        }
        void ProcessResetFlurry()
        {
            // Same third-show threshold as the entry count.
            if (recordStateModel.showTimes < 3)
            {
                return;
            }
            pluginManager.LogEvent("Show_Scene_Progress_Reset_After_1st");
        }
        #endregion


        //触摸效果 
        #region  treainButton
        public Transform uiParentTrans;
        Coroutine tapGameButtonCoroutine;
        private int DoubleButtonRatio;
        private bool isCreayTime = false;
        /// <summary>
        /// Loads and stretches a popup under uiParentTrans; it does nothing when the parent or
        /// prefab is missing.
        /// </summary>
        void CreateUIPopup(string pPath)
        {
            if (uiParentTrans == null)
            {
                return;
            }
            GameObject pPopup = Resources.Load<GameObject>(pPath);
            if (pPopup == null)
            {
                return;
            }
            pPopup = Instantiate(pPopup);
            pPopup.transform.SetParent(uiParentTrans);
            pPopup.transform.localPosition = Vector3.zero;
            pPopup.transform.localScale = Vector3.one;
            // Zero offsets stretch the popup's RectTransform to fill its parent.
            pPopup.GetComponent<RectTransform>().offsetMin = Vector3.zero;
            pPopup.GetComponent<RectTransform>().offsetMax = Vector3.zero;
        }


        /// <summary>
        /// Falls back to the component on this object when the serialized field is empty.
        /// </summary>
        [SerializeField] GameMusicControl m_MusicControl;
        GameMusicControl MusicControl
        {
            get
            {
                if (m_MusicControl == null)
                {
                    m_MusicControl = GetComponent<GameMusicControl>();
                }
                return m_MusicControl;
            }
        }

        [SerializeField] TallenorNameButtonView m_MusicPauseButton;
        void SwitchMusicPauseButtonStatus()
        {
            // Running tweens are cancelled first so pulses do not stack; when on, the button
            // pulses to 1.2 times and back for as long as the tween repeats.
            LeanTween.cancel(m_MusicPauseButton.gameObject);
            if (m_MusicPauseButton.isOn)
            {
                LeanTween.scale(m_MusicPauseButton.gameObject, Vector3.one * 1.2f, 1.2f).setRepeat(int.MaxValue).setLoopPingPong().setEase(LeanTweenType.easeInOutQuad);
            }
            // isOn true pauses the animation music and false resumes it.
            MusicControl.PauseAnimBgMusic(m_MusicPauseButton.isOn);
        }
        public void HideMusicPauseButton()
        {
            // Stops taps reaching the button, then shrinks it to zero in 0.5 s.
            m_MusicPauseButton.GetComponent<Image>().raycastTarget = false;
            LeanTween.cancel(m_MusicPauseButton.gameObject);
            LeanTween.scale(m_MusicPauseButton.gameObject, Vector3.zero, 0.5f);
        }
        void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
        {
            // Only a DesignStage item whose name contains "music" acts.
            if (pStep != DanceStep.DesignStage || string.IsNullOrEmpty(pName) || !pName.Contains("music"))
            {
                return;
            }
            // When a song is picked while the toggle is on, its pulse stops and the toggle and
            // sprite go back to off.
            if (m_MusicPauseButton.isOn)
            {
                LeanTween.cancel(m_MusicPauseButton.gameObject);
                m_MusicPauseButton.isOn = false;
                m_MusicPauseButton.SetSpriteStatus(false);
            }
        }

/// <summary>
/// Tap totals for SetDanceScore: hits raise both, misses only AllClickNum; ShowTrainButton zeroes
/// both when the mini-game starts.
/// </summary>
int AllClickNum;
int haveClickNum;
/// <summary>
/// Spawns a tap button at each level interval until the coroutine is stopped; the leftover time
/// carries over. The level uses showTimes clamped to 1..11, so tapGameLevelInfo needs index 11.
/// </summary>
IEnumerator ShowTrainButton()
{
    yield return new WaitForEndOfFrame();
        
    AllClickNum = 0;
    haveClickNum = 0;
    // Level from showTimes clamped to 1..11.
    int tapGameTimes = Mathf.Clamp(recordStateModel.showTimes, 1, 11);
    // Seconds between two buttons at that level.
    float randomtime = gameData.tapGameLevelInfo[tapGameTimes].apperaInterval;
    // Starting just over the interval makes the first button appear on the first pass.
    float recordTime = randomtime + 0.01f;
    // Loops until StartPlayDanceAnims stops the coroutine after the last move.
    while (true)
    {
        if (recordTime > randomtime)
        {
            // Example: interval 1.0 with 1.03 gathered spawns a button and keeps 0.03 toward the
            // next one.
            recordTime = Mathf.Abs(recordTime - randomtime);
            RandomButton();
        }
        else
        {
            // Time.deltaTime is 0 while timeScale is 0, so no time gathers while paused.
            recordTime += Time.deltaTime;
        }
        yield return new WaitForEndOfFrame();
    }
}
        void RandomButton()
        {
            float speed = 0;
            ButtonType type = ButtonType.None;

            // Uses curShowTimes, the show's count after its increment, the level that
            // ShowTrainButton takes from showTimes.
            int tapGameTimes = Mathf.Clamp(curShowTimes, 1, 11);
            TapGameData levelData = gameData.tapGameLevelInfo[tapGameTimes];
            // Whole numbers 1 to 100 compared with doubleBtnRate as a percentage.
            float randomdoublebtn = UnityEngine.Random.Range(1, 101);
            // Example: doubleBtnRate 30 gives a double button for draws 1 to 30, about 30 percent
            // of spawns.
            type = randomdoublebtn <= levelData.doubleBtnRate ? ButtonType.Double : ButtonType.One;
            // Speed is the inverse of the level's animation time: 2 s gives 0.5.
            speed = 1f / levelData.animTime;
            GenerButton(type, speed);
        }
        [SerializeField]
        GameObject combooIcon;
        [SerializeField]
        GameObject perfectIcon;
        [SerializeField]
        GameObject CombooButPanel;
        void GenerButton(ButtonType type, float speed)
        {
            string nextEffectname = string.Empty;
            // Set by OnButtonClick after the third hit, so the button after it carries a random
            // effect of the current pack.
            if (nextIsEffectButton)
            {
                nextEffectname = gameData.GetRandomEffectCurPack();
            }
            switch (type)
            {
                case ButtonType.One:
                    GameObject btn = CCTool.AddChild(CombooButPanel, Resources.Load("Show/show_effect_button_one") as GameObject);
                    DanceSceneButton danceBtn = btn.GetComponent<DanceSceneButton>();
                    // Placed from the one-button layout data, with the combo icon's position
                    // passed along.
                    danceBtn.SetButtonPosition(gameData.getDanceOneButtonData(), true, combooIcon.transform.position);
                    danceBtn.SetAnimSpeed(speed);
                    if (!string.IsNullOrEmpty(nextEffectname))
                    {
                        ShowEffectButtonView si = btn.GetComponent<ShowEffectButtonView>();
                        // One-button effect buttons are named with a "_b" suffix; double buttons
                        // use the effect name as it is.
                        si.ButtonName = nextEffectname + "_b";
                        si.effectName = nextEffectname;
                    }
                    break;
                case ButtonType.Double:
                    GameObject btn2 = CCTool.AddChild(CombooButPanel, Resources.Load("Show/show_effect_button_double") as GameObject);
                    DanceSceneDoubleButton danceBtn2 = btn2.GetComponent<DanceSceneDoubleButton>();
                    danceBtn2.setButtonPosition(gameData.getDanceTwoButtonData(), true, combooIcon.transform.position);
                    danceBtn2.SetAnimSpeed(speed);
                    if (!string.IsNullOrEmpty(nextEffectname))
                    {
                        ShowEffectButtonView si = btn2.GetComponent<ShowEffectButtonView>();
                        si.ButtonName = nextEffectname;
                        si.effectName = nextEffectname;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows mini-game tips until the first-guide flag is saved, and dance starts when they
        /// close. It removes itself, so reopening design dance later does not reach this handler.
        /// </summary>
        void OnSelectEffectPopupClose()
        {
            // Until "ShowScene_First_Guide" is saved true, the mini-game tips open first and
            // onTipsClose starts the dance.
            if (!recordStateModel.GetBool("ShowScene_First_Guide"))
            {
                modalityManager.Add(new AppModalHandle("UIPrefabs/MiniGameTips"), false, false);
            }
            else
            {
                danceStepSignal.Dispatch(DanceStep.PlayDance);
            }
            gameData.OnCloseSelectEffectSignal.RemoveListener(OnSelectEffectPopupClose);
        }

        void onTipsClose(string key)
        {
            // Only the MiniGameTips close acts; the handler removes itself before sending
            // PlayDance, so a second close does not send it again.
            if (!key.Equals("MiniGameTips"))
            {
                return;
            }
            onPopupCloseSignal.RemoveListener(onTipsClose);
            danceStepSignal.Dispatch(DanceStep.PlayDance);
        }
        #endregion

        #region ButtonClick

        private bool nextIsEffectButton;
        int missNum;
        Coroutine combooAnim;
        Coroutine PerfectAnim;
        int CurDanceAnimNum;
        /// <summary>
        /// Every fourth hit fires that button's effect after 0.2 seconds. After the third hit the
        /// next spawned button carries a random effect.
        /// </summary>
        void OnButtonClick(string effectname)
        {
            Debug.LogWarning("----------" + effectname);
            // Each hit raises the combo.
            gameData.CombooNum++;
            if (combooAnim != null)
            {
                // The running icon animation is cut, so the text always ends on the latest combo.
                StopCoroutine(combooAnim);
            }
            combooAnim = StartCoroutine(OnClickAction());
            // A hit counts toward both totals, while a miss increments only AllClickNum.
            if ((++clickNum) >= 4)
            {
                StartCoroutine(showEffect(effectname));
                clickNum = 0;
            }

            // Example: hits 1, 2 and 3 leave clickNum 3 and mark the next button; the fourth hit
            // fires its effect after 0.2 s and resets clickNum to 0.
            if (clickNum == 3)
            {
                nextIsEffectButton = true;
            }
            else
            {
                nextIsEffectButton = false;
            }
            AllClickNum++;
            haveClickNum++;
        }
        IEnumerator showEffect(string effectname)
        {
            yield return new WaitForSeconds(0.2f);
            // A button without an effect name gives no effect.
            if (!string.IsNullOrEmpty(effectname))
            {
                gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, effectname);
            }
        }

        IEnumerator OnClickAction()
        {
            yield return new WaitForEndOfFrame();
            LeanTween.scale(combooIcon, Vector3.one * 1.2f, 0.3f).setEase(LeanTweenType.easeInOutElastic);
            yield return new WaitForSeconds(0.3f);
            LeanTween.scale(combooIcon, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutElastic);
            yield return new WaitForSeconds(0.2f);
            // The text is updated only after the 0.5 s pulse.
            combooText.text = gameData.CombooNum.ToString();
            combooAnim = null;
        }
        /// <summary>
        /// Hits since the last fired effect, 0 to 3 between calls.
        /// </summary>
        int clickNum;
        void OnClickPerfect()
        {
            // Each perfect hit raises the count; a running icon animation is restarted so the text
            // ends on the latest count.
            gameData.PerfectNum++;
            if (PerfectAnim != null)
            {
                StopCoroutine(PerfectAnim);
            }
            PerfectAnim = StartCoroutine(playPerfectAnim());
        }
        IEnumerator playPerfectAnim()
        {
            LeanTween.scale(perfectIcon, Vector3.one * 1.2f, 0.3f).setEase(LeanTweenType.easeInOutElastic);
            yield return new WaitForSeconds(0.3f);
            LeanTween.scale(perfectIcon, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutElastic);
            yield return new WaitForSeconds(0.2f);
            perfectText.text = gameData.PerfectNum.ToString();
            PerfectAnim = null;
        }
        /// <summary>
        /// A miss resets the combo; every third miss plays a boo.
        /// </summary>
        void OnButtonMiss()
        {
            // A miss zeroes the combo and its text at once.
            gameData.CombooNum = 0;
            combooText.text = gameData.CombooNum.ToString();

            AllClickNum++;
            // missNum is not reset by hits, so the boo plays on every third miss overall.
            if ((++missNum) >= 3)
            {
                missNum = 0;
                soundManager.PlaySound(CustomSoundMapping.Map.Boo, SoundLayer.Main, false);
            }
        }

        UnityEngine.UI.Text combooText;
        UnityEngine.UI.Text perfectText;
        [SerializeField]
        GameObject CombooPanel;
        [SerializeField]
        GameObject PerfectPanel;
        #endregion
        #region Sudden
        #region ButtonSetting

        /// <summary>
        /// Auto effects for the run in time order, filled by addAutoEffect and taken from the front
        /// by ShowAnimProgress.
        /// </summary>
        List<AutoEffectData> autoEffectInfo;
        #endregion

        /// <summary>
        /// Overall progress is moves done plus the current fraction, over the move count. For 2
        /// done plus 0.5 of 8 that is 0.3125. Due auto effects fire in order, at most one per call.
        /// </summary>
        void ShowAnimProgress(int curIndex, float curprogress)
        {
            float total = ((float)curIndex + curprogress) / (float)CurDanceAnimNum;
            SetProgress(total);
            if (autoEffectInfo == null || autoEffectInfo.Count <= 0)
            {
                return;
            }
            // Only the front entry is checked; since this runs on every frame of a move, several
            // due entries fire on consecutive frames.
            if (autoEffectInfo[0].time <= total)
            {

                gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, autoEffectInfo[0].effectname);
                autoEffectInfo.RemoveAt(0);
            }
        }

        /// <summary>
        /// Builds the timed auto-effect list from the pack mix, doubled for more than 6 moves.
        /// Effects are spread evenly from 0.01 to 0.99 of progress, with pack 3 giving 12 or 24 of
        /// them.
        /// </summary>
        void addAutoEffect()
        {
            // The list is cleared and reused on each PlayDance.
            if (autoEffectInfo != null)
            {
                autoEffectInfo.Clear();
            }
            else
            {
                autoEffectInfo = new List<AutoEffectData>();
            }


            int count = 0;
            for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
            {
                if (gameData.designDanceDataArray[i] < 0)
                {
                    continue;
                }
                count++;
            }

            List<string> dataList = new List<string>();
            int achNum = 0;
            int unachNum = 0;
            int gameNum = 0;
            // Mix of GetRandomEffect categories 0, 1 and 2: pack 0 gives 0+2+3, pack 1 gives
            // 2+0+3, pack 2 gives 4+5+0 and pack 3 gives 5+4+3; any other index gives none.
            switch (gameData.selectEffectPackIndex)
            {
                case 0:

                    unachNum = 2;
                    gameNum = 3;
                    break;
                case 1:

                    achNum = 2;
                    gameNum = 3;
                    break;
                case 2:

                    achNum = 4;
                    unachNum = 5;
                    break;
                case 3:
                    achNum = 5;
                    unachNum = 4;
                    gameNum = 3;
                    break;
                default:
                    break;
            }
            // Example: pack 0 with 8 moves doubles to 0+4+6, 10 effects.
            achNum *= count > 6 ? 2 : 1;
            unachNum *= count > 6 ? 2 : 1;
            gameNum *= count > 6 ? 2 : 1;

            for (int i = 0; i < achNum; i++)
            {
                dataList.Add(gameData.GetRandomEffect(0));
            }
            for (int i = 0; i < unachNum; i++)
            {
                dataList.Add(gameData.GetRandomEffect(1));
            }
            for (int i = 0; i < gameNum; i++)
            {
                dataList.Add(gameData.GetRandomEffect(2));
            }

            int pTotalNum = achNum + unachNum + gameNum;

            // A total of 1 divides by zero and gives an infinite spacing; totals of 2 or more give
            // a step of 0.98 / (n - 1).
            float dis = 0.98f / (pTotalNum - 1);

            // Example: 5 effects give a step of 0.245 and times 0.01, 0.255, 0.5, 0.745 and 0.99.
            for (int i = 0; i < pTotalNum; i++)
            {
                // Names are drawn at random from the pool, so the times stay in order while the
                // effect at each time is shuffled.
                int index = UnityEngine.Random.Range(0, dataList.Count);
                string effectname = dataList[index];
                autoEffectInfo.Add(new AutoEffectData(effectname, 0.01f + i * dis));
                // Remove drops the first equal string, so duplicate effect names still leave one
                // entry per draw.
                dataList.Remove(effectname);
            }
        }

        [SerializeField]
        Image progressBar;
        void SetProgress(float progress)
        {
            // Fill of the progress image, 0 to 1.
            progressBar.fillAmount = progress;
        }
        [SerializeField]
        GameObject ProgressPanel;

        #endregion
    }
}
