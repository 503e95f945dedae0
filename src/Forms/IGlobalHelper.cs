/*
 * Contract for hiding the on-screen keyboard and sending an email whose body is HTML.
 */
namespace ZalveTo.Recruitment.Forms
{
    public interface IGlobalHelper
    { 
        void HideKeyboard();

        void SendEmail(string to, string subject, string htmlBody);
    }
}
