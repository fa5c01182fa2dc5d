using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A finger touched the screen anywhere.
    /// </summary>
    public class DownEventSignal : Signal<FingerDownEvent> { }
}
