/*
 * Contract for registering for remote notifications by tag and unregistering again. Each outcome
 * is reported through a success event, or a failure event that carries a string.
 */
using System;

namespace ZalveTo.Recruitment.Forms
{
    public interface INotificable
	{
		void RegisterForRemoteNotifications(string tag);

		/// <summary>
		/// The tag may be omitted, in which case its default value is passed.
		/// </summary>
		void Unregister(string tag = "");

		event Action<string> RegisterRemoteNotificationsFailed;

		event Action RegisterRemoteNotificationsSucceeded;

		event Action<string> UnRegisterRemoteNotificationsFailed;

		event Action UnRegisterRemoteNotificationsSucceeded;
	}
}
