/*
 * Messaging networks a contact handle can belong to, numbered from 0. Other sits in the middle at
 * 5, so the later entries depend on this order.
 */
namespace ZalveTo.Recruitment.Core.Contacts
{
    public enum InstantMessagingService
    {
        Aim,
        Msn,
        Yahoo,
        Icq,
        Jabber,
        Other,
        Skype,
        Facebook,
        Google,
        GaduGadu,
        QQ,
    }
}
