using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Chooses the UI category whose button has that name, as a tap on it would.
    /// </summary>
    public class UICategoryButtonSelectByNameSignal : Signal<string> { }
}
