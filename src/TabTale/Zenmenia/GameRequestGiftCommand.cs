using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Hands out the gift of a finished activity: its star waits for the hub, the map lights the
    /// venue, and the star and skill popup opens (its view raises the skill and the stars). A
    /// request made while that popup is still open is the same completion, asked twice (the
    /// training room's score bar and its game both ask): it gives nothing more.
    /// </summary>
    public class GameRequestGiftCommand : Command
    {
        private const string FinishedStarPrefabPath = "UIPrefabs/FinishedStarPrefab";

        private static IModalHandle s_GiftPopup;

        [Inject]
        public GameSceneID sceneId { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        public override void Execute()
        {
            if (s_GiftPopup != null && s_GiftPopup.Parent != null)
            {
                return;
            }
            gameData.AddCompleteScene(sceneId);
            if (!gameData.sceneIdList.Contains(sceneId))
            {
                gameData.sceneIdList.Add(sceneId);
            }
            s_GiftPopup = modalityManager.Add(new AppModalHandle(FinishedStarPrefabPath, IModalMaskType.NonMasked), true, false);
        }
    }
}
