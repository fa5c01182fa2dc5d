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

        #region Stores, in-app purchases and rewarded video (A04)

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
