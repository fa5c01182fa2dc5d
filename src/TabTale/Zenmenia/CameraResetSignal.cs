using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Carries the index of the pose that the cover shoot's camera goes back to before it drifts
    /// again.
    /// </summary>
    public class CameraResetSignal : Signal<int> { }
}
