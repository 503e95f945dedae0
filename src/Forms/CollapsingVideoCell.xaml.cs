/*
 * A recruitment row: the entry's title and, for a video, a button that plays it.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public partial class CollapsingVideoCell : ViewCell
    {
        public CollapsingVideoCell()
        {
            InitializeComponent();
        }
    }
}
