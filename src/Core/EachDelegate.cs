/*
 * Delegate that maps one untyped element to an untyped result.
 */
namespace ZalveTo.Recruitment.Core
{
    public delegate object EachDelegate(object elem);
}
