using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Carries the index of the crew group that the crew selection now shows.
    /// </summary>
    public class SelectCrewSignal : Signal<int> { }

    /// <summary>
    /// A crew member's skin colour was chosen.
    /// </summary>
    public class SelectCrewColorSignal : Signal { }
}
