using System;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Layer mask of the buttons that ForbidButtonUITouchSignal disables; None enables all again.
    /// </summary>
    [Flags]
    public enum ButtonLayerType
    {
        None = 0
    }
}
