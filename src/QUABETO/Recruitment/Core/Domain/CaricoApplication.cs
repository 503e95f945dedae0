/*
 * The credit application a financed membership carries: residence, employment, income and how to
 * reach the applicant. The option fields hold the ids of the chosen options.
 */
namespace QUABETO.Recruitment.Core.Domain
{
    public class CaricoApplication
    {
        public int LivingYears { get; set; }
        public int LivingMonths { get; set; }
        public string LivingStatus { get; set; }
        public string DriversLicense { get; set; }
        public string StateOfIssue { get; set; }
        public string EmployerName { get; set; }
        public string EmployerAddress { get; set; }
        public string EmployerCity { get; set; }
        public string EmployerState { get; set; }
        public string EmployerZip { get; set; }
        public int EmploymentYears { get; set; }
        public int EmploymentMonths { get; set; }
        public string EmployerPhone { get; set; }
        public string Occupation { get; set; }
        public decimal Salary { get; set; }
        public string SalaryPer { get; set; }
        public string BestTimeReached { get; set; }
        public bool ContactAtHome { get; set; }
    }
}
