using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The age gate: the player sets an age with the up and down buttons and confirms with the
    /// name button AgeGateOK (so the scene hears the answer too). The age, and that the gate was
    /// answered, go into the record; then the popup closes.
    /// </summary>
    public class AgeGatePopupView : GameView
    {
        const string OkButtonName = "AgeGateOK";
        const int MaxAge = 99;

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GameMainController mainController { get; set; }

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        public Text ageText;

        int mAge;

        protected override void OnRegister()
        {
            base.OnRegister();
            nameButtonSignal.AddListener(OnNameButtonClick);
            ShowAge();
        }

        protected override void OnUnRegister()
        {
            nameButtonSignal.RemoveListener(OnNameButtonClick);
            base.OnUnRegister();
        }

        public void AgeUp()
        {
            mAge = Mathf.Min(mAge + 1, MaxAge);
            ShowAge();
        }

        public void AgeDown()
        {
            mAge = Mathf.Max(mAge - 1, 0);
            ShowAge();
        }

        void ShowAge()
        {
            ageText.text = mAge.ToString();
        }

        void OnNameButtonClick(string pName)
        {
            if (pName != OkButtonName)
            {
                return;
            }
            recordStateModel.SetData(mainController.AgeGateAgeKey, mAge);
            recordStateModel.SetData(mainController.AgeGatePopupKey, true);
            GetComponent<AppModalView>().Close();
        }
    }
}
