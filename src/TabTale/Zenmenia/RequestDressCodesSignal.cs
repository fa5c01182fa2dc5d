/*
 * Declares the signal that requests new dress codes and the signal that announces they have
 * changed.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class RequestDressCodesSignal : Signal
    {

    }

    public class DressCodesChangeSignal : Signal
    { }
}
