/*
 * Provides the result types that validation produces. ErrorResult and SuccessResult carry a plain
 * message with an optional code stored as text. FieldErrorResult builds its message from a field
 * title and a reason, so "Exp. Year" with "is required" reads "Exp. Year is required".
 */
using Wapps.Core;

namespace ZalveTo.Recruitment.ViewModels
{
    public abstract class ValidationResult : ViewModelResult
    {
        protected ValidationResult() : base()
        {
        }
    }

    public class ErrorResult : ValidationResult
    {
        public ErrorResult(string message, int code = -1)
        {
            Code = code.ToString();
            Message = message;
        }
    }

    public class FieldErrorResult : ValidationResult
    {
        public string Field { get; set; }
        public string Reason { get; set; }

        public override string Message
        {
            get
            {
                return string.Format("{0} {1}", this.Field, this.Reason);
            }
            // Assignments are ignored, so Message always reflects Field and Reason.
            protected set
            {
            }
        }
        public FieldErrorResult(string field, string reason, int code = -1) : base()
        {
            Code = code.ToString();
            this.Field = field;
            this.Reason = reason;
        }
    }


    public class SuccessResult : ValidationResult
    {
        public SuccessResult(string message, int code = -1)
        {
            Code = code.ToString();
            Message = message;
        }
    }
}
