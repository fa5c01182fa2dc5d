using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A coin reached the scene's score bar, with the points it carries.
    /// </summary>
    public class GoldMoveFinishSignal : Signal<int> { }

    /// <summary>
    /// The scene's score bar is full and its gift was asked for: the scene counts one more
    /// completion.
    /// </summary>
    public class GiftGoldMoveFinishSignal : Signal { }
}
