using TabTale.Zenmenia;
using UnityEngine;

/** 
*The signal should pass the button name for handling the button click in the game.
**/

public class GameCommonNameButtonSignal : global::strange.extensions.signal.impl.Signal<string>
{
    /// <summary>
    /// Listeners receive the clicked button's name, so renaming a button changes what arrives.
    /// </summary>
    public GameCommonNameButtonSignal ()
    {
    }
}
