/*
 * Builds a URL query string from a dictionary of parameter names and values.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalveTo.Recruitment.Core.Rest.Extensions
{
    public static class DictionaryExtensions
    {
        public static string ToQueryString(this IDictionary<string, string> sourceDictionary)
        {
            // Keys and values are joined as they are, without escaping. For example, {a:"1",
            // b:"2"} gives "?a=1&b=2".
            var pairs = sourceDictionary.Select(item => item.Key + "=" + item.Value).ToList();
            // An empty dictionary still returns a lone "?".
            return "?" + string.Join("&", pairs);
        }
    }
}
