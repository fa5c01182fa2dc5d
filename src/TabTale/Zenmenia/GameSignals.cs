using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Carries the pressed button, for its press animation.
    /// </summary>
    public class GameUITouchDownAnimationSignal : Signal<Transform> { }

    /// <summary>
    /// Carries the released button, for its release animation.
    /// </summary>
    public class GameUITouchUpAnimationSignal : Signal<Transform> { }

    /// <summary>
    /// Dispatched once for each full week the player stayed away (three at most).
    /// </summary>
    public class RankAttenuationSignal : Signal { }
}
