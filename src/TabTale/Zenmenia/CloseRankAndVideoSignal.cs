using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Dispatched when the rank list or the rank-up popup has closed.
    /// </summary>
    public class CloseRankAndVideoSignal : Signal { }
}
