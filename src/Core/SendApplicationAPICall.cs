/*
 * Posts the application's data, built with GetApplicationData(true), to /Apps/ and returns the
 * typed response, whose Output reduces the server's message or model-state errors to a single
 * Message string.
 */
using System;
using ZalveTo.Recruitment.Core.Rest;
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Domain;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class SendApplicationAPICall : TNBaseAPICall
    {
        public SendApplicationAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<Output>> Execute(Application app)
        {
            var content = app.GetApplicationData(true);

            return await PostAsync<Output>("/Apps/", content);
        }

        /// <summary>
        /// Consulted only when MockResponse is set, and the constructor leaves it off.
        /// </summary>
        protected override string GetMockResponse(string api, object input = null)
        {
            return ReadMockFile("core.sendApplication.success.json");
        }

        public class Output
        {
            [JsonProperty("message")]
            public string InternalMessage { get; set; }

            /// <summary>
            /// A non-null modelState always wins with a generic error text; otherwise the server's
            /// message is used, and a null or empty one gives an empty string.
            /// </summary>
            public string Message
            {
                get
                {
                    if (ModelState != null)
                    {
                        return "An internal error has occurred";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(InternalMessage))
                        {
                            return InternalMessage;
                        }
                    }

                    return "";
                }
            }

            [JsonProperty("modelState")]
            public object ModelState { get; set; }
        }
    }
}
