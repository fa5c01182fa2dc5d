/*
 * Strange signal type whose dispatch carries a single bool value.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class SetButtonStateSignal : Signal<bool>
{

}
