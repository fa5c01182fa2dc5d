using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Carries a finger that touched the screen anywhere, for views that wait for a tap.
    /// </summary>
    public class DownEventSignal : Signal<FingerDownEvent> { }
}
