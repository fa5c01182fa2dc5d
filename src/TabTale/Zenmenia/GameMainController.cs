using System.Collections.Generic;
using TabTale;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The game's controller on the root object: it outlives the scenes, so commands run their
    /// coroutines on it, and it opens the popups that any scene asks for.
    /// </summary>
    public class GameMainController : GameView
    {
        public static GameMainController Instance { get; private set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        /// <summary>False while a scene switch runs; a second switch asked meanwhile is dropped.</summary>
        public bool SceneTranstionFinished = true;

        /// <summary>Scene switches may show an interstitial (when everything else allows it).</summary>
        public bool shouldShowInsterstitial = true;

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        public bool GuideOver
        {
            get { return gameData.isGuideOver(recordStateModel.curGuideIndex); }
        }

        public void ShowPopup(string pPrefabPath)
        {
            ShowPopup(pPrefabPath, IModalMaskType.Masked);
        }

        public void ShowPopup(string pPrefabPath, IModalMaskType pMaskType)
        {
            modalityManager.Add(new AppModalHandle(pPrefabPath, pMaskType), false, false);
        }

        #region Cover page

        const string AgeGatePopupPath = "UIPrefabs/AgeGatePrefab";
        const int AgeGateMinAge = 13;

        /// <summary>The record key set once the age gate has been answered.</summary>
        public string AgeGatePopupKey
        {
            get { return "AgeGatePopupKey"; }
        }

        /// <summary>The record key of the age that the player gave.</summary>
        public string AgeGateAgeKey
        {
            get { return "AgeGateAgeKey"; }
        }

        /// <summary>True once the player gave an age above 13: only then is the game service
        /// (sign-in, leaderboards) offered.</summary>
        public bool IsAgeGateAllowed
        {
            get { return recordStateModel.HasKey(AgeGatePopupKey) && recordStateModel.GetInt(AgeGateAgeKey) > AgeGateMinAge; }
        }

        /// <summary>Asks the player's age, until the gate has been answered once.</summary>
        public void ShowAgeGatePopup()
        {
            if (!recordStateModel.HasKey(AgeGatePopupKey))
            {
                ShowPopup(AgeGatePopupPath);
            }
        }

        /// <summary>Signs the player in to the game service if not signed in yet.</summary>
        public void ProcessAuthenticateGameCenter()
        {
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate(success => Debug.Log("Game Center: " + (success ? "signed in" : "not signed in")));
            }
        }

        /// <summary>Shows the leaderboards, signing the player in first if needed.</summary>
        public void ShowLeaderboard()
        {
            if (Social.localUser.authenticated)
            {
                Social.ShowLeaderboardUI();
                return;
            }
            Social.localUser.Authenticate(success =>
            {
                if (success)
                {
                    Social.ShowLeaderboardUI();
                }
            });
        }

        #endregion

        #region Stores, in-app purchases and rewarded video

        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }

        /// <summary>Leaves for the scene, as a load button does.</summary>
        public static void EnterScene(GameSceneID pSceneID)
        {
            Instance.loadLevelSignal.Dispatch(pSceneID);
        }

        #endregion

        #region Dance design

        /// <summary>The player's league, 1 (the top) to 5, by rank: twenty ranks a league; a
        /// player not ranked yet is in the last one.</summary>
        public int curRankLevel
        {
            get
            {
                int pRank = recordStateModel.rankValue;
                return pRank <= 0 ? 5 : Mathf.Clamp(pRank, 1, 99) / 20 + 1;
            }
        }

        #endregion

        #region Map and hub

        /// <summary>Whether the map takes drags and its status buttons take taps; off while the
        /// map enters or travels.</summary>
        public bool isCanDrag;

        /// <summary>Rate-us is asked on the map while the session still allows it and the player
        /// has left a scene other than the cover page and the map since it was last asked.</summary>
        public bool canShowRateus
        {
            get
            {
                return gameData.isCanShowRateUs && gameData.RateusSceneList.Exists(id => id != GameSceneID.CoverPage && id != GameSceneID.Map);
            }
        }

        /// <summary>The time left until the record's next daily time; once it has passed, the
        /// next daily time moves on to the coming midnight.</summary>
        public System.TimeSpan dailyRemaining
        {
            get
            {
                if (recordStateModel.nextDailyTime <= System.DateTime.Now)
                {
                    recordStateModel.nextDailyTime = System.DateTime.Today.AddDays(1);
                }
                return recordStateModel.nextDailyTime - System.DateTime.Now;
            }
        }

        /// <summary>Turns the taps and drags of the UI on or off.</summary>
        public void SetTouchEnable(bool pEnable)
        {
            if (UnityEngine.EventSystems.EventSystem.current != null)
            {
                UnityEngine.EventSystems.EventSystem.current.enabled = pEnable;
            }
        }

        /// <summary>Carries a tip bubble's text and its side (0 left, 1 right); an empty text
        /// closes the bubble that shows.</summary>
        public strange.extensions.signal.impl.Signal<string, int> showOrHideTipDialogSignal = new strange.extensions.signal.impl.Signal<string, int>();

        #endregion

        #region Home and crew

        /// <summary>Whether the finger that is down touched the UI (a drag that starts there
        /// turns nothing in the scene).</summary>
        public bool IsUGUITouched
        {
            get
            {
                UnityEngine.EventSystems.EventSystem pEventSystem = UnityEngine.EventSystems.EventSystem.current;
                return pEventSystem != null && pEventSystem.IsPointerOverGameObject();
            }
        }

        #endregion

        #region Hair salon and activity completion

        const string GymAchievementsKey = "GymAchievements";

        /// <summary>Counts the training sessions completed, toward the gym achievement (kept in
        /// the record).</summary>
        public void SetGymAchievements(int pCount)
        {
            recordStateModel.SetData(GymAchievementsKey, recordStateModel.GetInt(GymAchievementsKey) + pCount);
        }

        GameTipDialogUIView m_TipDialog;

        /// <summary>Has the scene's tip bubble show the text on a side (0 left, 1 right).</summary>
        public void ShowTipDialogUI(string pText, int pIndex)
        {
            GameTipDialogUIView[] pTips = FindObjectsOfType<GameTipDialogUIView>();
            m_TipDialog = pTips.Length > 0 ? pTips[0] : null;
            showOrHideTipDialogSignal.Dispatch(pText, pIndex);
        }

        /// <summary>Closes the tip bubble that shows.</summary>
        public void HideTipDialogUI()
        {
            showOrHideTipDialogSignal.Dispatch(string.Empty, 0);
        }

        /// <summary>True from ShowTipDialogUI until the tip bubble that showed the text is gone
        /// (a bubble removes itself once it has closed).</summary>
        public bool TipDialogIsShow
        {
            get { return m_TipDialog != null; }
        }

        #endregion

        #region Saved videos and rank

        const string RankVideoConfigPath = "DB/RankVideoConfig";

        static LitJson.JsonData s_RankVideoConfig;

        /// <summary>The number of rivals in the rank table.</summary>
        public int GetRankPlayerCount
        {
            get { return RankVideos.Count; }
        }

        /// <summary>The rival at that index of the rank table with its video (index 0 has the
        /// fewest fans).</summary>
        public RecordVideoData GetRecordVideoDataByIndex(int pIndex)
        {
            return LitJson.JsonMapper.ToObject<RecordVideoData>(RankVideos[pIndex]);
        }

        /// <summary>The league, 1 (the top) to 5, that the rank-up popup last showed (the last one
        /// until it has shown one).</summary>
        public int lastRank
        {
            get { return recordStateModel.RankPopShowLevel; }
        }

        /// <summary>Shows the achievements, signing the player in first if needed.</summary>
        public void ShowAchievements()
        {
            if (Social.localUser.authenticated)
            {
                Social.ShowAchievementsUI();
                return;
            }
            Social.localUser.Authenticate(success =>
            {
                if (success)
                {
                    Social.ShowAchievementsUI();
                }
            });
        }

        /// <summary>A show made up from the parts of DB/RankVideoConfig: an outfit, make-up and
        /// face, a crew (the last crew group dances alone) with skin colours, a stage, eight moves
        /// and the effects and cheers of one of the recorded timings.</summary>
        public RecordVideoData CreateRandomVideoData()
        {
            LitJson.JsonData pConfig = RankVideoConfig;
            RecordVideoData pData = new RecordVideoData();
            pData.allCloths = RandomStrings(pConfig["outfits"]);
            pData.allMakeupTools = RandomStrings(pConfig["makeups"]);
            pData.morphData = RandomStrings(pConfig["faces"]);
            pData.sceneModels = RandomStrings(pConfig["stages"]);
            pData.danceEffectData = RandomStrings(pConfig["effects"]);

            int pSkinColorCount = (int)pConfig["skinColorCount"];
            pData.crewIndex = Random.Range(0, gameData.crewGroupsList.Count);
            pData.crewSkinIndex = new List<int> { Random.Range(0, pSkinColorCount), Random.Range(0, pSkinColorCount) };
            pData.rolesPosIndex = pData.crewIndex < gameData.crewGroupsList.Count - 1 ? new List<int> { 0, 1, 2 } : new List<int> { 0 };

            int pMoveCount = (int)pConfig["moveCount"];
            for (int i = 0; i < (int)pConfig["danceLength"]; i++)
            {
                pData.animOrderIndex.Add(Random.Range(0, pMoveCount));
            }

            LitJson.JsonData pCheers = pConfig["cheers"];
            LitJson.JsonData pTimes = pCheers[Random.Range(0, pCheers.Count)];
            for (int i = 0; i < pTimes.Count; i++)
            {
                pData.cheerAudioList.Add((int)pTimes[i]);
            }
            return pData;
        }

        /// <summary>The rivals' videos as the record keeps them (JSON); a record that has none yet
        /// gets the rank table's dancers (DB/RankVideoConfig, "players", the fewest fans first),
        /// each with a show made up for it.</summary>
        List<string> RankVideos
        {
            get
            {
                if (recordStateModel.RankVideoList.Count == 0)
                {
                    LitJson.JsonData pPlayers = RankVideoConfig["players"];
                    List<string> pVideos = new List<string>();
                    for (int i = 0; i < pPlayers.Count; i++)
                    {
                        RecordVideoData pData = CreateRandomVideoData();
                        pData.showName = gameData.getPlayerName(i);
                        pData.avatarImage = (string)pPlayers[i]["avatar"];
                        pData.showTimesIndex = (int)pPlayers[i]["shows"];
                        pData.fansNum = (int)pPlayers[i]["fans"];
                        pVideos.Add(LitJson.JsonMapper.ToJson(pData));
                    }
                    recordStateModel.RankVideoList = pVideos;
                }
                return recordStateModel.RankVideoList;
            }
        }

        static LitJson.JsonData RankVideoConfig
        {
            get
            {
                if (s_RankVideoConfig == null)
                {
                    s_RankVideoConfig = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>(RankVideoConfigPath).text);
                }
                return s_RankVideoConfig;
            }
        }

        // One of the lists of strings, picked at random.
        static List<string> RandomStrings(LitJson.JsonData pLists)
        {
            LitJson.JsonData pList = pLists[Random.Range(0, pLists.Count)];
            List<string> pStrings = new List<string>();
            for (int i = 0; i < pList.Count; i++)
            {
                pStrings.Add((string)pList[i]);
            }
            return pStrings;
        }

        #endregion

        #region Photo studio

        /// <summary>Tells the cover tiles which cover is chosen (GameData.CurSelectCoverIndex
        /// sends it).</summary>
        [Inject]
        public SelectCoverChangeSignal selectCoverChangeSignal { get; set; }

        #endregion

        #region Make-up

        /// <summary>Counts a make-up item toward the make-up achievement: the record keeps each
        /// item put on the face once.</summary>
        public void SetMakeupAchievements(string pAssetId)
        {
            List<string> pItems = recordStateModel.makeupAchievementsList;
            if (!pItems.Contains(pAssetId))
            {
                pItems.Add(pAssetId);
                recordStateModel.makeupAchievementsList = pItems;
            }
        }

        #endregion

        #region Show

        [Inject]
        public GameShowRateUsSignal showRateUsSignal { get; set; }

        /// <summary>Counts a crew group toward the crews achievement: the record keeps each crew
        /// danced with once.</summary>
        public void SetCrewsAchievements(int pCrewGroupIndex)
        {
            List<int> pCrews = recordStateModel.crewsAchievementsList;
            if (!pCrews.Contains(pCrewGroupIndex))
            {
                pCrews.Add(pCrewGroupIndex);
                recordStateModel.crewsAchievementsList = pCrews;
            }
        }

        /// <summary>Counts a move toward the dance moves achievement: the record keeps each move
        /// danced once.</summary>
        public void SetDanceMovesAchievements(int pMoveIndex)
        {
            List<int> pMoves = recordStateModel.danceMovesAchievementsList;
            if (!pMoves.Contains(pMoveIndex))
            {
                pMoves.Add(pMoveIndex);
                recordStateModel.danceMovesAchievementsList = pMoves;
            }
        }

        /// <summary>Posts the score on the game service's leaderboard, when the player is signed in.</summary>
        public void SetLeaderboardScore(string pLeaderboardId, int pScore)
        {
            if (Social.localUser.authenticated)
            {
                Social.ReportScore(pScore, pLeaderboardId, success => Debug.Log("Game Center: score " + (success ? "posted" : "not posted")));
            }
        }

        /// <summary>The rivals of league three (ranks 40 to 59 of the table) dance new shows.</summary>
        public void RefreshRankDataByLeagueThree()
        {
            RefreshRankDataByLeague(3);
        }

        /// <summary>The rivals of league four (ranks 60 to 79 of the table) dance new shows.</summary>
        public void RefreshRankDataByLeagueFour()
        {
            RefreshRankDataByLeague(4);
        }

        /// <summary>Asks the player to rate the game (GameShowRateUsSignal) while the session and
        /// the record still allow it; true when it was asked.</summary>
        public bool ShowRateUs()
        {
            if (!gameData.isCanShowRateUs || !recordStateModel.getCanRateus())
            {
                return false;
            }
            showRateUsSignal.Dispatch();
            return true;
        }

        // The rivals whose place in the rank table (the most fans first, twenty places a league)
        // is in the league get a new show made up for them; their names, fans and shows stay.
        void RefreshRankDataByLeague(int pLeague)
        {
            List<string> pVideos = RankVideos;
            for (int i = 0; i < pVideos.Count; i++)
            {
                int pPlace = pVideos.Count - 1 - i;
                if (Mathf.Clamp(pPlace, 1, 99) / 20 + 1 != pLeague)
                {
                    continue;
                }
                RecordVideoData pOld = LitJson.JsonMapper.ToObject<RecordVideoData>(pVideos[i]);
                RecordVideoData pNew = CreateRandomVideoData();
                pNew.showName = pOld.showName;
                pNew.avatarImage = pOld.avatarImage;
                pNew.showTimesIndex = pOld.showTimesIndex;
                pNew.fansNum = pOld.fansNum;
                pVideos[i] = LitJson.JsonMapper.ToJson(pNew);
            }
            recordStateModel.RankVideoList = pVideos;
        }

        #endregion
    }
}
