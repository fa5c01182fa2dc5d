using TabTale.Zenmenia;
using UnityEngine;

/** 
*The signal lets subscribers know when to enable or disable their 'ToolTip'.
**/
public class ShowOrHideToolTipSignal : global::strange.extensions.signal.impl.Signal<AssetCategoryType, bool>
{
    /// <summary>
    /// The bool picks show when true, hide when false, for tooltips of that category.
    /// </summary>
    public ShowOrHideToolTipSignal ()
    {
    }
}
