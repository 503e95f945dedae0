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

        INotificable Notifications
        {
            get
            {
                var notifications = IOC.Get<INotificable>();
                notifications.RegisterRemoteNotificationsSucceeded -= OnRegistered;
                notifications.RegisterRemoteNotificationsSucceeded += OnRegistered;
                return notifications;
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

        void OnRegistered()
        {
            RegistrationSucceeded?.Invoke();
        }
    }
}
