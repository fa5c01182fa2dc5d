using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Carries the background that the photo studio is to show and whether its images are to be
    /// laid out again from the background list (after the list changed).
    /// </summary>
    public class PhotoInitBgImageByTypeSignal : Signal<PhotoBgType, bool> { }

    /// <summary>
    /// Carries how far the image background is dragged (screen pixels) and whether the drag is
    /// over (then the move is the whole drag's).
    /// </summary>
    public class PhotoStudioBgImageMoveSignal : Signal<Vector3, bool> { }
}
