/*
 * Entry with a return key chosen through ReturnKeyType (Next by default in the cells).
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class TNEntry : Entry
    {
        /// <summary>
        /// Each member except Default maps to the ReturnType of the same name in the setter below.
        /// </summary>
        public enum ReturnKeyTypes
        {
            Default,
            Next,
            Done,
            Go,
            Search,
            Send
        }

        /// <summary>
        /// The getter returns this field and not ReturnType, so it reads back exactly the value
        /// last set.
        /// </summary>
        ReturnKeyTypes _returnKeyType;

        public ReturnKeyTypes ReturnKeyType
        {
            get => _returnKeyType;
            set
            {
                _returnKeyType = value;
                // Any value not listed, Default included, falls through to ReturnType.Default; for
                // example, setting Go sets ReturnType.Go.
                switch (value)
                {
                    case ReturnKeyTypes.Next: ReturnType = ReturnType.Next; break;
                    case ReturnKeyTypes.Done: ReturnType = ReturnType.Done; break;
                    case ReturnKeyTypes.Go: ReturnType = ReturnType.Go; break;
                    case ReturnKeyTypes.Search: ReturnType = ReturnType.Search; break;
                    case ReturnKeyTypes.Send: ReturnType = ReturnType.Send; break;
                    default: ReturnType = ReturnType.Default; break;
                }
            }
        }
    }
}
