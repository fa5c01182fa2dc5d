/*
 * Parameterless signal the training scene listens to so it can spawn a score effect.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class ScoreAddAnimationSignal : Signal { }
}
