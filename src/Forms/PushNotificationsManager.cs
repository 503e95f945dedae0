/*
 * Registers the logged-in user's tag with the device's push notification service, and removes it.
 */
using System;

namespace ZalveTo.Recruitment.Forms
{
    public class PushNotificationsManager
    {
        public static PushNotificationsManager Shared { get; } = new PushNotificationsManager();

        public event Action RegistrationSucceeded;

        INotificable _notifications;

        // The device's push service, asked for once, when first used.
        INotificable Notifications
        {
            get
            {
                if (_notifications == null)
                {
                    _notifications = IOC.Get<INotificable>();
                    _notifications.RegisterRemoteNotificationsSucceeded += () => RegistrationSucceeded?.Invoke();
                }
                return _notifications;
            }
        }

        public void RegisterTag(string tag)
        {
            Notifications.RegisterForRemoteNotifications(tag);
        }

        public void Unregister(string tag)
        {
            Notifications.Unregister(tag);
        }
    }
}
