using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One of the hair salon's step arrows: a tap goes on to the next step (ChangeNextItemSignal)
    /// or back to the one before (ChangePreviousItemSignal), as the keys S and W do.
    /// </summary>
    public class GameSalonStepArrowView : GameView, IPointerClickHandler
    {
        public bool isPrevious;

        [Inject]
        public ChangeNextItemSignal mChangeNextItemSignal { get; set; }

        [Inject]
        public ChangePreviousItemSignal mChangePreviousItemSignal { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isPrevious)
            {
                mChangePreviousItemSignal.Dispatch();
            }
            else
            {
                mChangeNextItemSignal.Dispatch();
            }
        }
    }
}
