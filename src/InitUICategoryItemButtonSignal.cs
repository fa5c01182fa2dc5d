using TabTale.Zenmenia;
using UnityEngine;

/** 
*The signal is used for init a button as a category item.
**/
public class InitUICategoryItemButtonSignal : strange.extensions.signal.impl.Signal<TallenorAssetData>
{
    /// <summary>
    /// Carries one asset record per dispatch, so each item button needs its own dispatch.
    /// </summary>
    public InitUICategoryItemButtonSignal ()
    {
    }
}
