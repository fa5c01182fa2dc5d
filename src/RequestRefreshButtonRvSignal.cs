using UnityEngine;

/** 
*The signal dispatched to request a refresh of the buttons.
**/

public class RequestRefreshButtonRvSignal : global::strange.extensions.signal.impl.Signal
{
    /// <summary>
    /// Carries no data, so listeners must look up whatever state they refresh themselves.
    /// </summary>
    public RequestRefreshButtonRvSignal ()
    {
    }
}
