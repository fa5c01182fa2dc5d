using TabTale.Zenmenia;
using UnityEngine;

/** 
*The signal is used for init a button as a category.
**/
public class InitUICategoryButtonSignal : strange.extensions.signal.impl.Signal<TallenorUICategoryData>
{
    /// <summary>
    /// The category data is passed as is; each listener reads it to set up its button.
    /// </summary>
    public InitUICategoryButtonSignal ()
    {
    }
}
