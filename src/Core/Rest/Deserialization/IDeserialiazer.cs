/*
 * Contract for the JSON-to-object step, implemented by JsonNetDeserializer.
 */
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core.Rest.Deserialization
{
    public interface IDeserialiazer
    {
        /// <summary>
        /// The root element of the returning document that should be ignored
        /// Example, you request the following structure:
        /// 
        /// {
        ///   "data": {
        ///      "id":"1",
        ///      "name":"john"
        ///   }
        /// }
        /// 
        /// If you just want to return an object containing the ID and Name, you can specify the root element to be "data".
        /// </summary>
        string RootElement { get; set; }
        /// <summary>
        /// A format string handed to Json.NET for dates. JsonNetDeserializer falls back to default
        /// parsing when this is null.
        /// </summary>
        string DateFormat { get; set; }
        /// <summary>
        /// T is limited to reference types, so a bare int or bool cannot be the target type.
        /// </summary>
        Task<T> DeserializeAsync<T>(string value) where T : class;
    }
}
