/*
 * Bool signal that DanceMusicManagerView uses to hold or release auto-hide of its music list.
 */
using strange.extensions.signal.impl;

public class GameMusicListHoldSignal : Signal<bool>
{

}
