/*
 * The financing credit application step: the applicant's residence, licence, employment and
 * contact preferences, each a field of the bound FinancingApplicationViewModel.
 */
namespace QUABETO.Recruitment.Core.Pages.Application
{
    public partial class FinancingApplicationView : ZalveTo.Recruitment.Forms.TNContentView
    {
        public FinancingApplicationView()
        {
            InitializeComponent();
        }
    }
}
