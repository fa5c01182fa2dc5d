/*
 * A signal that carries the character Transform, which GameSpaSetupCommand takes in as its makeup
 * target.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameSpaSetupSignal : Signal<Transform>
    {

    }
}
