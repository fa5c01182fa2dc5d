/*
 * Declares a StrangeIoC signal with no payload and no logic of its own.
 */
using strange.extensions.signal.impl;

public class StoreUpdatePriceSignal : Signal
{
    public StoreUpdatePriceSignal()
    {
    }
}
