/*
 * A strange signal that hands one TallenorCharacterData value to its listeners.
 */
using TabTale.Zenmenia;
using UnityEngine;

public class InitCharacterSignal : strange.extensions.signal.impl.Signal<TallenorCharacterData>
{
    public InitCharacterSignal ()
    {
    }
}
