/*
 * A ProgressBar subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class CustomProgressBar : ProgressBar
    {
        public CustomProgressBar()
        {
        }
    }
}
