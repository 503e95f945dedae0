/*
 * The phone part of the typed application model (ApplicationModel).
 */
namespace QUABETO.Recruitment.Core.Domain
{
    public class Phone
    {
    }
}
