/*
 * A parameterless signal that GameStorePopupView listens to so it can start its closing animation.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.signal.impl;

public class StorePopupCloseSignal : Signal
{

}
