/*
 * A strange signal carrying one bool, which SceneEnterBtnControl passes to SetBtnEnable.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class EnterSceneBtnEnableSignal : Signal<bool>
{
}
