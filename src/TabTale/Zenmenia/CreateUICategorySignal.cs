using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Carries the scene whose UI categories are to be made.
    /// </summary>
    public class CreateUICategorySignal : Signal<GameSceneID> { }
}
