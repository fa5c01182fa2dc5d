using System.Collections.Generic;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The game's shared state for the running session (what is saved lives in
    /// GameRecordStateModel): the current scene, the scene switch in progress, the day's dress
    /// codes and the tutorial's progress.
    /// </summary>
    public class GameData
    {
        public static GameData Instance { get; private set; }

        public GameData()
        {
            Instance = this;
        }

        #region scenes

        public GameSceneID CurSceneID = GameSceneID.CoverPage;
        public GameSceneID lastSceneId = GameSceneID.None;

        /// <summary>The scenes left so far, each once; rate-us is asked after one of them.</summary>
        public List<GameSceneID> RateusSceneList = new List<GameSceneID>();

        /// <summary>Dispatched with the target just before the current scene is left; a listener
        /// that needs time sets delayEndScene and clears it when done.</summary>
        public Signal<GameSceneID> endSceneSignal = new Signal<GameSceneID>();
        public bool delayEndScene;
        public bool GameSceneIsSwitching;

        /// <summary>The scene that the host loads for a scene id.</summary>
        public string GetSceneName(GameSceneID pSceneID)
        {
            return pSceneID.ToString();
        }

        public EnteySceneClickType ClickEnteySceneType = EnteySceneClickType.From_Other;
        public int clickNumVbutton;
        public PopupStatus curMapPopupStatus = PopupStatus.none;

        #endregion

        #region dress codes

        static readonly string[] DressCodeProperties = { "Elegant", "Sporty", "Cute", "Rock", "Glamorous", "Casual" };

        public string CurMasterProperty = string.Empty;
        public string CurDeputyProperty = string.Empty;

        /// <summary>Picks the day's two dress codes, never the same one twice.</summary>
        public void RandromPropertys()
        {
            int master = Random.Range(0, DressCodeProperties.Length);
            int deputy = (master + Random.Range(1, DressCodeProperties.Length)) % DressCodeProperties.Length;
            CurMasterProperty = DressCodeProperties[master];
            CurDeputyProperty = DressCodeProperties[deputy];
        }

        #endregion

        #region guide

        /// <summary>The tutorial's steps; the guide is over once the saved index passes the last.</summary>
        public List<GuideInfo> guideInfos = new List<GuideInfo>();

        public int GuideNum
        {
            get { return guideInfos.Count; }
        }

        public bool isGuideOver(int pGuideIndex)
        {
            return pGuideIndex >= GuideNum;
        }

        #endregion

        #region Cover page

        /// <summary>Set once the player pressed Start on the cover page.</summary>
        public bool GamePlayStarted;

        /// <summary>Whether rate-us may still be asked this session; its popup clears it.</summary>
        public bool isCanShowRateUs = true;

        List<List<CrewRoleData>> m_CrewGroupsList;
        string[] m_MentorDress;

        /// <summary>The crews to dance with, from DB/CrewConfig; choosing the last one means
        /// dancing without a crew.</summary>
        public List<List<CrewRoleData>> crewGroupsList
        {
            get
            {
                LoadCrewConfig();
                return m_CrewGroupsList;
            }
        }

        /// <summary>The clothes that the mentor wears, from DB/CrewConfig.</summary>
        public string[] GetMentorDressInfo
        {
            get
            {
                LoadCrewConfig();
                return m_MentorDress;
            }
        }

        void LoadCrewConfig()
        {
            if (m_CrewGroupsList != null)
            {
                return;
            }
            LitJson.JsonData config = LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("DB/CrewConfig").text);
            m_CrewGroupsList = LitJson.JsonMapper.ToObject<List<List<CrewRoleData>>>(config["crewGroups"].ToJson());
            m_MentorDress = LitJson.JsonMapper.ToObject<string[]>(config["mentorDress"].ToJson());
        }

        #endregion

        #region Stores, in-app purchases and rewarded video

        /// <summary>The store's god and reset buttons belong to test builds; this is not one.</summary>
        public const bool TestMode = false;

        /// <summary>The product whose lock sent the player from the dance or show scene to the
        /// mini store, which then offers it.</summary>
        public GameProductID LimitShowSceneProductId;

        /// <summary>The rank (from 1) that a rank-locked item needs; the rank store shows it.</summary>
        public int rankStoreLimitIndex;

        public DanceStep curDanceStep = DanceStep.None;
        public int styleScore;
        public int fitnessScore;
        public int danceScore;

        /// <summary>Dispatched when a training hat is tapped, to close the hat tip.</summary>
        public Signal CloseHatTip = new Signal();

        /// <summary>Carries the training hat that an unlocked hat button chose.</summary>
        public Signal<CCButton> ChooseHat = new Signal<CCButton>();

        /// <summary>The items unlocked by a watched rewarded ad in this session.</summary>
        private List<string> rvGetButtonDatas = new List<string>();

        public void AddRvGetButtonDatas(string pKey)
        {
            if (!rvGetButtonDatas.Contains(pKey))
            {
                rvGetButtonDatas.Add(pKey);
            }
        }

        public bool GetExistRvButtonData(string pKey)
        {
            return rvGetButtonDatas.Contains(pKey);
        }

        #endregion
    }
}
