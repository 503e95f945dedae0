/*
 * The membership application being filled in, and its submission to the server. A sent
 * application is replaced by a new, empty one.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public static class ApplicationService
    {
        public static Application CurrentApplication { get; private set; } = new Application();

        /// <summary>
        /// Sends the current application and returns the message to show for the answer.
        /// </summary>
        public static async Task<string> SaveApplicationAsync()
        {
            var response = await new SendApplicationAPICall().Execute(CurrentApplication);
            if (response.Exception != null)
                throw response.Exception;

            var output = response.Content ?? JsonConvert.DeserializeObject<SendApplicationAPICall.Output>(response.RawContent);
            if (output.ModelState == null)
                CurrentApplication = new Application();
            return output.Message;
        }
    }
}
