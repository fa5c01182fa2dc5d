namespace TabTale.Zenmenia
{
    /// <summary>
    /// The spa's plate of tools: when a spa category is chosen, it shows that treatment's tools
    /// (ShowOrHideSpaPlateSignal with the category's first treatment).
    /// </summary>
    public class GameSpaPlateView : GameView
    {
        [Inject]
        public UICategoryButtonSelectSignal categoryButtonSelectSignal { get; set; }

        [Inject]
        public ShowOrHideSpaPlateSignal showOrHidePlateSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            categoryButtonSelectSignal.AddListener(OnCategorySelected);
        }

        protected override void OnUnRegister()
        {
            categoryButtonSelectSignal.RemoveListener(OnCategorySelected);
            base.OnUnRegister();
        }

        private void OnCategorySelected(TallenorUICategoryData pCategoryData)
        {
            if (pCategoryData.targetSceneId == GameSceneID.Spa && pCategoryData.assetCategoryTypes.Length > 0)
            {
                showOrHidePlateSignal.Dispatch(true, pCategoryData.assetCategoryTypes[0]);
            }
        }
    }
}
