using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// An item was put on: the buttons of its category show whether they are the one.
    /// </summary>
    public class UICategoryItemButtonSelectSignal : Signal<TallenorAssetData> { }
}
