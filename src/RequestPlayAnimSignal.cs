/*
 * A strange signal whose listeners get both values in type-argument order.
 */
using TabTale.Zenmenia;
using UnityEngine;

/*
* - params string(name), int(layer)
*/

public class RequestPlayAnimSignal : strange.extensions.signal.impl.Signal<string, int>
{
    public RequestPlayAnimSignal ()
    {
    }
}
