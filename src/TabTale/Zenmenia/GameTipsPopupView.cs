namespace TabTale.Zenmenia
{
    /// <summary>
    /// A first-time tips popup (UIPrefabs/TrainingTips): its close button closes it; once it is
    /// closed the tips count as seen in the record (guideRecordKey) and its key goes out
    /// (OnPopupClosedSingnal) for the scene that opened it to go on.
    /// </summary>
    public class GameTipsPopupView : CCPopupView
    {
        /// <summary>The key that the popup's close sends.</summary>
        public string tipsKey;

        /// <summary>The record's flag of the tips seen.</summary>
        public string guideRecordKey;

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public OnPopupClosedSingnal popupClosedSignal { get; set; }

        protected override void OnButtonClick(CCButton button)
        {
            if (button.ButtonID == GameButtonID.Popup_Close)
            {
                ClosePopup();
            }
        }

        public override void OnDelayClose()
        {
            recordStateModel.SetData(guideRecordKey, true);
            base.OnDelayClose();
            popupClosedSignal.Dispatch(tipsKey);
        }
    }
}
