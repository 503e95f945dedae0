/*
 * Cell whose whole layout is defined in XAML; the constructor only loads it.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    public partial class QuoteCell : ViewCell
    {
        public QuoteCell()
        {

            InitializeComponent();
        }
    }
}
