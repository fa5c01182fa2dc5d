/*
 * Defines a signal type that sends one SceneStatus value to its listeners.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class SceneStatusChangedSingal : Signal<SceneStatus>
    {
        public SceneStatusChangedSingal() : base() { }
    }
}
