/*
 * Delegate that decides whether a wizard may close the step at a given index.
 */
namespace ZalveTo.Recruitment.Forms
{
    public delegate bool ShouldCloseStepDelegate(WizardView wizard, int step);
}
