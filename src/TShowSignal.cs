/*
 * Declares two strange signals, one carrying an int and one with no payload.
 */
using UnityEngine;
using strange.extensions.signal.impl;

//显示进度
public class TShowSendScoreSignal : Signal<int>
{
}

public class TShowCameraEffectSignal : Signal
{
}
