/*
 * A strange signal that passes a GameObject and a Vector3 to listeners.
 */
using TabTale.Zenmenia;
using UnityEngine;
using strange.extensions.signal.impl;


public class MoveModelByPosSignal : Signal<GameObject, Vector3>
{
    public MoveModelByPosSignal ()
    {
    }
}
