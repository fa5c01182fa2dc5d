using TabTale.Zenmenia;
using UnityEngine;

/** 
*The signal should pass 'GameButtonID' for handling the button click in the game.
**/

public class GameCommonIdButtonSignal : global::strange.extensions.signal.impl.Signal<GameButtonID>
{
    /// <summary>
    /// Listeners receive the clicked button's identifier; subscribers must match this single
    /// parameter type.
    /// </summary>
    public GameCommonIdButtonSignal ()
    {
    }
}
