/*
 * Read-only settings for a REST client: whether raw response text is kept, and the date format
 * string to use.
 */
namespace ZalveTo.Recruitment.Core.Rest
{
    public interface IRestClientOptions
    {
        /// <summary>
        /// If the raw content in a Rest Response should be returned or not.
        /// </summary>
        bool AllowRawContent { get; }

        string DateFormat { get; }
    }
}
