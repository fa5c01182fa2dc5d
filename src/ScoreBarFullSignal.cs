/*
 * Signal without arguments; TShowScoreBarView dispatches it when the bar becomes full.
 */
using UnityEngine;
using strange.extensions.signal.impl;


public class ScoreBarFullSignal : Signal
{

}
