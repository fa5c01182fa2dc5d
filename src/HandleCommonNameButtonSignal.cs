using TabTale.Zenmenia;
using UnityEngine;

/** 
*The signal lets subscribers be aware of clicks on a button in the game, by the button name.
**/

public class HandleCommonNameButtonSignal : global::strange.extensions.signal.impl.Signal<string>
{
    /// <summary>
    /// Separate from GameCommonNameButtonSignal, so dispatching one does not reach listeners of the
    /// other.
    /// </summary>
    public HandleCommonNameButtonSignal ()
    {
    }
}
