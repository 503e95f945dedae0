/*
 * A financing option for a membership: its term, rate and the amounts due, as the server lists
 * them for a membership type and state. Selected marks the option the applicant picked.
 */
namespace QUABETO.Recruitment.Core.Domain
{
    public class FinancingTerms
    {
        public int FinancingTermID { get; set; }
        public int Months { get; set; }
        public double Rate { get; set; }
        public double DownPayment { get; set; }
        public double SetUpFee { get; set; }
        public double MonthlyPayment { get; set; }
        public string Description { get; set; }
        public bool Selected { get; set; }
    }
}
