/*
 * Delegate form of a validation check: it takes a Field and returns a ValidationResult.
 */
namespace ZalveTo.Recruitment.ViewModels
{
    public delegate ValidationResult ValidationDelegate(Field field);
}
