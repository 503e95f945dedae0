/*
 * Contract for the object-to-JSON step, implemented by JsonNetSerializer. It has a root element
 * name and a date format as settable options.
 */
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core.Rest.Serialization
{
    public interface ISerialiazer
    {
        /// <summary>
        /// The root element of the request.
        /// Example, usually you are sent the payload as follows:
        /// 
        /// {
        ///   "id":"1",
        ///   "name":"test"
        /// }
        /// 
        /// If you need the payload to be prefixed by a root element:
        /// 
        /// {
        ///   "memberModel": {
        ///      "id":"1",
        ///      "name":"test"
        ///    }
        /// }
        /// 
        /// You can specify the root element as "memberModel" in the example
        /// </summary>
        string RootElement { get; set; }

        /// <summary>
        /// The Date Format for the values as a string.
        /// Example
        /// yyyy-MM-dd hh:mm
        /// 
        /// For more information on the possible values for the format please see: https://msdn.microsoft.com/en-us/library/8kb3ddd4(v=vs.110).aspx
        /// </summary>
        string DateFormat { get; set; }
        /// <summary>
        /// Returns the JSON text for obj asynchronously. T must be a reference type, so value types
        /// such as int cannot be passed directly. In JsonNetSerializer, a non-null DateFormat is
        /// applied as Json.NET's DateFormatString.
        /// </summary>
        Task<string> SerializeAsync<T>(T obj) where T : class;
    }
}
