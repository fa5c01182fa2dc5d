using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Hands out the gift of a finished activity: its star waits for the hub, the map lights the
    /// venue, and the star and skill popup opens (its view raises the skill and the stars).
    /// </summary>
    public class GameRequestGiftCommand : Command
    {
        private const string FinishedStarPrefabPath = "UIPrefabs/FinishedStarPrefab";

        [Inject]
        public GameSceneID sceneId { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        public override void Execute()
        {
            gameData.AddCompleteScene(sceneId);
            if (!gameData.sceneIdList.Contains(sceneId))
            {
                gameData.sceneIdList.Add(sceneId);
            }
            modalityManager.Add(new AppModalHandle(FinishedStarPrefabPath, IModalMaskType.NonMasked), true, false);
        }
    }
}
