/*
 * Identifies tab view models by fixed numbers from 0 to 4.
 */
namespace ZalveTo.Recruitment.ViewModels
{
    public enum TabbedViewModelType
    {
        RecruitmentVm = 0,

        ApplicationVm = 1,

        ProductsVm = 2,

        ContactsVm = 3,

        PointCountVm = 4,
    }
}
