namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training room's difficulty popup (UIPrefabs/TrainingSelectPrefab): a tap on a
    /// difficulty (its "Degree_*" name button, which the room hears too) closes it, and once it is
    /// closed the room hears it (CloseRankAndVideoSignal) and goes on to the games.
    /// </summary>
    public class GameTrainingSelectPopupView : CCPopupView
    {
        private const string DegreeButtonPrefix = "Degree_";

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        [Inject]
        public CloseRankAndVideoSignal popupCloseSignal { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            nameButtonSignal.AddListener(OnNameButtonClick);
        }

        protected override void RemoveListeners()
        {
            nameButtonSignal.RemoveListener(OnNameButtonClick);
            base.RemoveListeners();
        }

        public override void OnDelayClose()
        {
            base.OnDelayClose();
            popupCloseSignal.Dispatch();
        }

        private void OnNameButtonClick(string pName)
        {
            if (pName.StartsWith(DegreeButtonPrefix))
            {
                ClosePopup();
            }
        }
    }
}
