using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A button known by its name: a tap dispatches GameCommonNameButtonSignal with the object's
    /// name, for the scene's manager to handle. A toggle button flips isOn first and shows the
    /// matching sprite.
    /// </summary>
    public class TallenorNameButtonView : GameView, IPointerClickHandler
    {
        public bool isToggle;
        public bool isOn;
        public Sprite onSprite;
        public Sprite offSprite;

        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isToggle)
            {
                isOn = !isOn;
                SetSpriteStatus(isOn);
            }
            nameButtonSignal.Dispatch(gameObject.name);
        }

        public void SetSpriteStatus(bool pIsOn)
        {
            GetComponent<Image>().sprite = pIsOn ? onSprite : offSprite;
        }
    }
}
