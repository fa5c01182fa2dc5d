using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A button known by its name: a tap dispatches GameCommonNameButtonSignal with the object's
    /// name, for the scene's manager to handle. A toggle button flips isOn first and shows the
    /// matching sprite. HandleCommonNameButtonSignal with its name presses it from code.
    /// </summary>
    public class TallenorNameButtonView : GameView, IPointerClickHandler
    {
        public bool isToggle;
        public bool isOn;
        public Sprite onSprite;
        public Sprite offSprite;

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        [Inject]
        public HandleCommonNameButtonSignal handleNameButtonSignal { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            handleNameButtonSignal.AddListener(HandleNameButton);
        }

        protected override void RemoveListeners()
        {
            handleNameButtonSignal.RemoveListener(HandleNameButton);
            base.RemoveListeners();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isToggle)
            {
                isOn = !isOn;
                SetSpriteStatus(isOn);
            }
            nameButtonSignal.Dispatch(gameObject.name);
        }

        /// <summary>HandleCommonNameButtonSignal presses the shown button of that name from code:
        /// everything that a tap on it does is done.</summary>
        private void HandleNameButton(string pButtonName)
        {
            if (pButtonName != gameObject.name || !isActiveAndEnabled) { return; }
            var pEventData = new PointerEventData();
            foreach (IPointerClickHandler pHandler in GetComponents<IPointerClickHandler>())
            {
                pHandler.OnPointerClick(pEventData);
            }
        }

        public void SetSpriteStatus(bool pIsOn)
        {
            GetComponent<Image>().sprite = pIsOn ? onSprite : offSprite;
        }
    }
}
