using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Asks for the gift of the scene that was finished.
    /// </summary>
    public class GameRequestGiftSignal : Signal<GameSceneID> { }
}
