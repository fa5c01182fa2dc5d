/*
 * Carries the percent that ProgressBarControl reaches after each animated update.
 */
using strange.extensions.signal.impl;

public class ProgressBarSignal : Signal<int>
{

}
