/*
 * Parameterless signal that makes GameLoadMyStatusView set canClick back to true.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class CanClickButtonSignal : Signal {}
}
