/*
 * Contract for starting an SMS, an email or a phone call, each returning a bool. The display name
 * for a call is optional.
 */
namespace ZalveTo.Recruitment.Core.Services
{
    public interface IMessagingHelper
    {
        bool SendSms(string to, string body);
        bool SendEmail(string recipient, string subject, string body);
        bool MakePhoneCall(string number, string name = null);
    }
}
