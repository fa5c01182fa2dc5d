/*
 * Declares three strange signals: one carrying a scene ID, one with no payload, and one carrying a
 * bool, which the load command uses as its delay flag.
 */
using UnityEngine;
using TabTale;
using strange.extensions.signal.impl;
namespace TabTale.Zenmenia
{
	public class GameLoadLevelSignal : Signal<GameSceneID>
	{
		
	}


	public class GameLoadLevelFinishedSignal : Signal
	{
		
	}


	public class GameDelayLoadLevelSignal : Signal<bool>
	{
	
	}
}
