using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Asks the open rank list or videos popup to close.
    /// </summary>
    public class CloseRankAndVideoSignal : Signal { }
}
