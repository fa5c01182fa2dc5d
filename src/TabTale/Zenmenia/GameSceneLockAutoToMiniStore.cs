/*
 * StrangeIoC signal carrying one Int32; the lock mask view opens the mini store when it is
 * positive.
 */
using System;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameSceneLockAutoToMiniStore : Signal<Int32>
    {
        public GameSceneLockAutoToMiniStore()
        {
        }
    }
}
