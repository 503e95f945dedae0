/*
 * A list cell whose constructor builds its layout from the accompanying markup.
 */
using ZalveTo.Recruitment.ViewModels.Application;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.Application
{
    public partial class SummaryTitleCell : ViewCell
    {
        public SummaryTitleCell()
        {
            InitializeComponent();
        }
    }
}
