/*
 * Contract for one wizard step: validating and showing errors, saving, and exposing its Form along
 * with validity and visibility flags.
 */
using Xamarin.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public interface IWizardStep
    {
        bool ValidateAndShowErrors();

        void Save();

        Form Form { get; }

        bool IsValidForm { get; set; }

        bool IsStepVisible { get; set; }
    }
}
