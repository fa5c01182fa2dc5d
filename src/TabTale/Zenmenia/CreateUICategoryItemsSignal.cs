using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The items of the UI category were made in its grid.
    /// </summary>
    public class CreateUICategoryItemsSignal : Signal<TallenorUICategoryData> { }
}
