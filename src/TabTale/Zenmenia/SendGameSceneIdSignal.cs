/*
 * Signal carrying a GameSceneID, dispatched by GameLoadLevelMapButtonView on a click or back-key
 * press.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class SendGameSceneIdSignal : Signal<GameSceneID>{}
}
