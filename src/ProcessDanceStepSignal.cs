using UnityEngine;

/** 
*The signal dispatched to send a 'DanceStep' for whoever is responsible of processing it.
**/

public class ProcessDanceStepSignal : global::strange.extensions.signal.impl.Signal<DanceStep>
{
    /// <summary>
    /// Each dispatch hands over one dance step; listeners process steps in dispatch order.
    /// </summary>
    public ProcessDanceStepSignal ()
    {
    }
}
