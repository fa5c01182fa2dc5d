/*
 * Signal carrying a TrainingGameType, which the training scene stores and dispatches again when
 * its finish panel opens.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class SetTrainingTypeSignal : Signal<TrainingGameType> { }
}
