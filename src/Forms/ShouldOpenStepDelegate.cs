/*
 * Delegate that decides whether a wizard may open the step at a given index.
 */
namespace ZalveTo.Recruitment.Forms
{
    public delegate bool ShouldOpenStepDelegate(WizardView wizard, int step);
}
