/*
 * Delegate for fetching the children of any element asynchronously as an untyped sequence.
 */
using System.Collections;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Forms
{
    public delegate Task<IEnumerable> GetChildrenOfElementDelegateHandler(object element);
}
