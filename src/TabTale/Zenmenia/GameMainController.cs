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
    }
}
