using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training room's stars: the stars that a tap earned (GenerateTraningStarSignal) come out
    /// where the tap was, as coins of a point each (UIPrefabs/Gold, under this view), and fly to
    /// the room's score bar.
    /// </summary>
    public class GameGenerateTraningStarView : GameView
    {
        private const string StarPrefabName = "UIPrefabs/Gold";
        private const int StarValue = 1;

        [Inject]
        public GenerateTraningStarSignal mGenerateTraningStarSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            mGenerateTraningStarSignal.AddListener(GenerateStar);
        }

        protected override void OnUnRegister()
        {
            mGenerateTraningStarSignal.RemoveListener(GenerateStar);
            base.OnUnRegister();
        }

        /// <summary>The coins hop out to either side in turn.</summary>
        private void GenerateStar(int pCount, Vector3 pPos)
        {
            GameObject pPrefab = Resources.Load<GameObject>(StarPrefabName);
            for (int i = 0; i < pCount; i++)
            {
                GameObject pStar = CCTool.AddChild(gameObject, pPrefab);
                pStar.transform.position = pPos;
                GameRestaurantGoldMoveView pGold = pStar.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>();
                pGold.value = StarValue;
                pGold.isLeft = i % 2 == 1;
            }
        }
    }
}
