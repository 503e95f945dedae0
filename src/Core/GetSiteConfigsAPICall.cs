/*
 * Fetches the site configuration list as key/value pairs from /SiteConfigs/ and rethrows any
 * exception carried on the response; the status code is left unchecked, so the caller gets Content
 * as the response holds it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core
{
    public class GetSiteConfigsAPICall : TNBaseAPICall
    {
        public GetSiteConfigsAPICall()
        { }

        public async Task<List<SiteConfig>> Execute()
        {
            var resp = await GetAsync<List<SiteConfig>>("/SiteConfigs/");
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            return resp.Content;
        }

        public class SiteConfig
        {
            public string key { get; set; }
            public string value { get; set; }
        }
    }
}
