/*
 * The picker the form cells use.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class TNPicker : Picker
    {
    }
}
