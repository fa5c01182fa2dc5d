using strange.extensions.signal.impl;

namespace TabTale
{
    /// <summary>
    /// Carries whether the song picked from the device's music library could be prepared to play.
    /// </summary>
    public class MusicSongIsPreparedToPlaySignal : Signal<bool> { }
}
