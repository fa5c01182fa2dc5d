using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The gold of an activity's gift has flown to its place.
    /// </summary>
    public class GiftGoldMoveFinishSignal : Signal { }
}
