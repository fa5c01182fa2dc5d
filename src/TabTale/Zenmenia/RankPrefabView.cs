using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The rank list popup (UIPrefabs/RankBackground, opened from the map): a row (UIPrefabs/
    /// RankItem, named after its place, "RankItem_0" the best) for each rival of the rank table and
    /// one for the player, sorted by fans, most first (the player below the rivals of as many fans).
    /// Closing it clears the map's popup flag and dispatches CloseRankAndVideoSignal.
    /// </summary>
    public class RankPrefabView : GameView
    {
        private const string RankItemPrefabPath = "UIPrefabs/RankItem";

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public CloseRankAndVideoSignal closeSignal { get; set; }

        /// <summary>The rows' parent.</summary>
        public GameObject rankGrid;

        protected override void Start()
        {
            base.Start();
            CreateRankItems();
        }

        /// <summary>Closes the rank list.</summary>
        public void prefabViewDisAppear()
        {
            gameData.popupIsShow = false;
            Destroy(gameObject);
            closeSignal.Dispatch();
        }

        private void CreateRankItems()
        {
            List<RankList> pRanks = new List<RankList>();
            for (int i = 0; i < mainController.GetRankPlayerCount; i++)
            {
                RecordVideoData pData = mainController.GetRecordVideoDataByIndex(i);
                pRanks.Add(new RankList(pData.showName, pData.showTimesIndex, pData.fansNum, false, i));
            }
            pRanks.Add(new RankList(gameData.curCharacterName, recordStateModel.ShowVideoTotalNum, recordStateModel.fansValue, true, 0));
            pRanks = pRanks.OrderByDescending(r => r.playerFans).ToList();

            GameObject pItemPrefab = Resources.Load<GameObject>(RankItemPrefabPath);
            for (int i = 0; i < pRanks.Count; i++)
            {
                GameObject pItem = CCTool.AddChild(rankGrid, pItemPrefab);
                pItem.name = "RankItem_" + i;
                RankItemView pItemView = pItem.GetComponent<RankItemView>();
                pItemView.initInfo();
                pItemView.isMy = pRanks[i].isMy;
                pItemView.rankValue = i;
                pItemView.fansNum = pRanks[i].playerFans;
                pItemView.mPlayerFans.text = pRanks[i].playerFans.ToString();
                pItemView.mPlayerShows.text = pRanks[i].playerShows.ToString();
                if (pRanks[i].isMy)
                {
                    pItemView.setMyRank();
                }
                else
                {
                    pItemView.ResetRankBG();
                    pItemView.mPlayerName.text = pRanks[i].playerName;
                    pItemView.SetVideoData(pRanks[i].playerIndex);
                }
            }
        }
    }
}
