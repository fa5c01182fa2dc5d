namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training room's hats: the hat chosen (ChooseHat, from an unlocked hat button named
    /// after its item of the asset catalogue) is put on the player's character in place of the hat
    /// she had on.
    /// </summary>
    public class GameTrainingHatView : GameView
    {
        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public TallenorAssetsManager assetsManager { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.ChooseHat.AddListener(OnChooseHat);
        }

        protected override void OnUnRegister()
        {
            gameData.ChooseHat.RemoveListener(OnChooseHat);
            base.OnUnRegister();
        }

        private void OnChooseHat(CCButton pButton)
        {
            TallenorAssetsHolder pHolder = assetsManager.GetTallenorAssetsHolderById(pButton.name);
            if (pHolder == null)
            {
                return;
            }
            TallenorAssetData pData = new TallenorAssetData();
            pData.InitAssetData(pHolder);
            dressController.mCharacterController.RequestNewClothByClothAssetData(pData, false);
        }
    }
}
