/*
 * Contract for a single validation rule that checks a Field and returns a FieldErrorResult.
 */
namespace ZalveTo.Recruitment.ViewModels
{
    public interface IRule
    {
        FieldErrorResult Validate(Field target);
    }
}
