using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The training time is up: the room shows its time-out and then the finish panel.
    /// </summary>
    public class TimeOutSignal : Signal { }

    /// <summary>
    /// Carries true to pause the training time (while the gift panel shows), false to go on.
    /// </summary>
    public class PauseTimeSignal : Signal<bool> { }

    /// <summary>
    /// Carries how many stars a training tap earned and where the tap was (world position): the
    /// stars fly from there to the room's score bar.
    /// </summary>
    public class GenerateTraningStarSignal : Signal<int, Vector3> { }

    /// <summary>
    /// Carries the key of a tips popup that has closed.
    /// </summary>
    public class OnPopupClosedSingnal : Signal<string> { }
}
