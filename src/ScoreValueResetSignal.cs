/*
 * Signal without arguments; when it is dispatched, TShowScoreBarView empties the bar.
 */
using UnityEngine;
using strange.extensions.signal.impl;


public class ScoreValueResetSignal : Signal
{

}
