using strange.extensions.command.impl;
using UnityEngine;


namespace TabTale.Zenmenia
{
    /// <summary>
    /// Command to request a generic local notification
    /// </summary>
    public class RequestGeneralLocalNotificationCommand : Command
    {
        public RequestGeneralLocalNotificationCommand()
        {
        }

        /// <summary>
        /// Retain keeps this command alive after Execute returns. The steps run in the order clean,
        /// register, then init with cancelling on, and all three have empty bodies.
        /// </summary>
        public override void Execute()
        {
            Retain();
            CleanLocalNotifications();

            RegisterNotification();
            InitLocalNotifications(true);
        }

        public void RegisterNotification()
        {
        }

        /// <param name="pCancelAllOldOnes"> Pass true to cancel accumulated notifications</param>
        public void InitLocalNotifications(bool pCancelAllOldOnes)
        {
        }

        public void CleanLocalNotifications()
        {
        }
    }
}
