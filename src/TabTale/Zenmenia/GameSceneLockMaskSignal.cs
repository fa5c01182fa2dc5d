/*
 * Declares a StrangeIoC signal with a single Boolean payload and no logic of its own.
 */
using System;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameSceneLockMaskSignal : Signal<Boolean>
    {
        public GameSceneLockMaskSignal()
        {
        }
    }
}
