/*
 * Strange signal that passes a MyStatusType to its listeners.
 */
using UnityEngine;
using strange.extensions.signal.impl;
namespace TabTale.Zenmenia
{
	public class GameLoadMyStatusSignal : Signal<MyStatusType>
	{
	}
}
