/*
 * Each finger event and gesture from FingerGestures' two static events is sorted by its runtime
 * type and sent on the injected signal of that type. AddListeners subscribes to both events and
 * RemoveListeners unsubscribes, so signals flow only while this view's listeners are on.
 */
namespace TabTale.Zenmenia
{
    /// <summary>
    /// Hands the touches and gestures that FingerGestures recognises on to the game's signals,
    /// for the scenes that listen to them. It sits on the root object, so it serves every scene.
    /// </summary>
    public class GameGestureView : GameView
    {
        [Inject]
        public DownEventSignal downEventSignal { get; set; }

        [Inject]
        public UpEventSignal upEventSignal { get; set; }

        [Inject]
        public TapGestureSignal tapGestureSignal { get; set; }

        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }

        [Inject]
        public PinchGestureSignal pinchGestureSignal { get; set; }

        [Inject]
        public SwipeGestureSignal swipeGestureSignal { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            // The static events keep a reference to this view, so each subscription here is paired
            // with a removal in RemoveListeners.
            FingerGestures.OnFingerEvent += ProcessFingerEvent;
            FingerGestures.OnGestureEvent += ProcessGestureEvent;
        }

        protected override void RemoveListeners()
        {
            FingerGestures.OnFingerEvent -= ProcessFingerEvent;
            FingerGestures.OnGestureEvent -= ProcessGestureEvent;
            base.RemoveListeners();
        }

        void ProcessFingerEvent(FingerEvent pEvent)
        {
            // Only down and up events go on; any other finger event is dropped.
            if (pEvent is FingerDownEvent)
            {
                downEventSignal.Dispatch((FingerDownEvent)pEvent);
            }
            else if (pEvent is FingerUpEvent)
            {
                upEventSignal.Dispatch((FingerUpEvent)pEvent);
            }
        }

        void ProcessGestureEvent(Gesture pGesture)
        {
            // The checks run in order and the first match wins; a gesture of any other type is
            // dropped.
            if (pGesture is TapGesture)
            {
                tapGestureSignal.Dispatch((TapGesture)pGesture);
            }
            else if (pGesture is DragGesture)
            {
                dragGestureSignal.Dispatch((DragGesture)pGesture);
            }
            else if (pGesture is PinchGesture)
            {
                pinchGestureSignal.Dispatch((PinchGesture)pGesture);
            }
            else if (pGesture is SwipeGesture)
            {
                swipeGestureSignal.Dispatch((SwipeGesture)pGesture);
            }
        }
    }
}
