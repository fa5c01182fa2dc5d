using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Signal to request the even and schedule another generic (day-specific) local notification
    /// </summary>
    public class RequestGeneralLocalNotificationSignal : Signal
    {
    }
}
