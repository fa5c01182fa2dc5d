using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A one-finger drag on the screen.
    /// </summary>
    public class DragGestureSignal : Signal<DragGesture> { }

    /// <summary>
    /// A two-finger drag on the screen.
    /// </summary>
    public class TwoFingerDragGestureSignal : Signal<DragGesture> { }

    public class PinchGestureSignal : Signal<PinchGesture> { }

    public class TapGestureSignal : Signal<TapGesture> { }

    public class SwipeGestureSignal : Signal<SwipeGesture> { }

    /// <summary>
    /// A finger left the screen.
    /// </summary>
    public class UpEventSignal : Signal<FingerUpEvent> { }
}
