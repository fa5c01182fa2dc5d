/*
 * Parameterless signal the training scene dispatches to ask for its gift panel.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class TrainingOpenGiftPanel : Signal { }
}
