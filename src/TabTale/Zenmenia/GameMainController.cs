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
    }
}
