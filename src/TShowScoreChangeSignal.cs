using UnityEngine;
using strange.extensions.signal.impl;

/// <summary>
/// Carries the new running score total as an int.
/// </summary>
public class TShowScoreChangeSignal : Signal<int>
{

}
