using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A clinic tool was used on the patient: the scene plays its treatment.
    /// </summary>
    public class ClinicPlayAniSignal : Signal<GameClinicItemId> { }

    /// <summary>
    /// Moves the clinic's tool tray up or down, to the other group of tools.
    /// </summary>
    public class ClinicItemUpDownStateSignal : Signal<MoveType> { }

    /// <summary>
    /// A tool is held over the patient: she stands still and looks at it.
    /// </summary>
    public class PlayStandLoopSignal : Signal { }

    /// <summary>
    /// The held tool was let go: the patient's idle moves start again.
    /// </summary>
    public class StopPlayStandLoopSignal : Signal { }

    /// <summary>
    /// The spray is used on the patient: she plays her spray reaction.
    /// </summary>
    public class PlaySparyAnimSingal : Signal { }
}
