/*
 * Strange signal with no payload; dispatching it passes no data.
 */
using UnityEngine;
using strange.extensions.signal.impl;
namespace TabTale.Zenmenia
{
	public class GameShowRateUsSignal : Signal
	{

	}
}
