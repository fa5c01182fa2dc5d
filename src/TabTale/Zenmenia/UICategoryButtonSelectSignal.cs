using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A UI category was chosen: its button shows itself selected (the others not) and the scene
    /// fills the item grid with the category's items.
    /// </summary>
    public class UICategoryButtonSelectSignal : Signal<TallenorUICategoryData> { }
}
