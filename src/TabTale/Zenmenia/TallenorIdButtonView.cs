using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A button known by its id: a tap dispatches GameCommonIdButtonSignal with buttonId, for the
    /// scene or popup that handles it.
    /// </summary>
    public class TallenorIdButtonView : GameView, IPointerClickHandler
    {
        public GameButtonID buttonId = GameButtonID.None;

        [Inject]
        public GameCommonIdButtonSignal idButtonSignal { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            idButtonSignal.Dispatch(buttonId);
        }
    }
}
