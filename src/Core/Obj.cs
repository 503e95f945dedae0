/*
 * A JSON object built by key, for request bodies whose shape the server fixes.
 */
using System.Collections.Generic;

namespace ZalveTo.Recruitment.Core
{
    public class Obj : Dictionary<string, object>
    {
    }
}
