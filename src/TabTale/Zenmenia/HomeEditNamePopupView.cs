using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The popup that edits the player's name: its field starts with the name; what is typed goes
    /// out on characterNameChangeSingal (the scene keeps it until OK). Its name buttons
    /// HomeEditNameOk and HomeEditNameClose (the scene hears them too) close it, as does
    /// CCPopupViewCloseSignal when the scene goes.
    /// </summary>
    public class HomeEditNamePopupView : GameView
    {
        private const string OkButtonName = "HomeEditNameOk";
        private const string CloseButtonName = "HomeEditNameClose";

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        [Inject]
        public CCPopupViewCloseSignal closePopupSignal { get; set; }

        public InputField nameInput;

        protected override void OnRegister()
        {
            base.OnRegister();
            nameInput.text = gameData.curCharacterName;
            nameInput.onValueChanged.AddListener(OnNameChanged);
            nameButtonSignal.AddListener(OnNameButtonClick);
            closePopupSignal.AddListener(ClosePopup);
        }

        protected override void OnUnRegister()
        {
            nameInput.onValueChanged.RemoveListener(OnNameChanged);
            nameButtonSignal.RemoveListener(OnNameButtonClick);
            closePopupSignal.RemoveListener(ClosePopup);
            base.OnUnRegister();
        }

        private void OnNameChanged(string pName)
        {
            gameData.characterNameChangeSingal.Dispatch(pName);
        }

        private void OnNameButtonClick(string pName)
        {
            if (pName == OkButtonName || pName == CloseButtonName)
            {
                ClosePopup();
            }
        }

        private void ClosePopup()
        {
            GetComponent<AppModalView>().Close();
        }
    }
}
