/*
 * Creates or updates an AppSetting at /AppSettings/, using POST to add and PUT to update, and
 * turns an unsuccessful reply into a generic exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class SendSettingsAPICall : TNBaseAPICall
    {
        public SendSettingsAPICall()
        {
            MockResponse = false;
        }

        public async Task AddSetting(AppSetting setting)
        {
            var resp = await Execute(setting, HttpMethod.Post);
            // Add accepts only 201 Created, so a 200 reply still throws.
            if (resp.HttpStatusCode != HttpStatusCode.Created)
            {
                throw new Exception("An error has occurred, try again later");
            }
        }

        public async Task UpdateSetting(AppSetting setting)
        {
            var resp = await Execute(setting, HttpMethod.Put);
            // Update accepts any 2xx; a missing HttpResponseMessage makes the comparison fail and
            // throws.
            if (resp.HttpResponseMessage?.IsSuccessStatusCode != true)
            {
                throw new Exception("An error has occurred, try again later");
            }
        }

        private async Task<Rest.IRestResponse> Execute(AppSetting setting, HttpMethod method)
        {
            return await PostAsync("/AppSettings/", setting, method);
        }

    }
}
