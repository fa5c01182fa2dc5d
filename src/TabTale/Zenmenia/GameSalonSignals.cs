using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Selects the salon step's button.
    /// </summary>
    public class ChangeButtonSelectSignal : Signal<GameSalonItemId> { }

    /// <summary>
    /// The dye is done: the salon colours its tools in the chosen colour.
    /// </summary>
    public class ChangeMaterialColorSignal : Signal { }
}
