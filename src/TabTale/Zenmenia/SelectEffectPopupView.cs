namespace TabTale.Zenmenia
{
    /// <summary>
    /// The effect pack popup (UIPrefabs/selectEffectPopup): once a pack is chosen
    /// (CloseSelectPackSignal) it closes and says so (OnCloseSelectEffectSignal), for the show to
    /// go on.
    /// </summary>
    public class SelectEffectPopupView : GameView
    {
        [Inject]
        public GameData gameData { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.CloseSelectPackSignal.AddListener(OnPackSelected);
        }

        protected override void OnUnRegister()
        {
            gameData.CloseSelectPackSignal.RemoveListener(OnPackSelected);
            base.OnUnRegister();
        }

        private void OnPackSelected()
        {
            gameData.CloseSelectPackSignal.RemoveListener(OnPackSelected);
            GetComponent<AppModalView>().Close();
            gameData.OnCloseSelectEffectSignal.Dispatch();
        }
    }
}
