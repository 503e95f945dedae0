/*
 * Contract for drawing a text badge with the given background and text colors on a toolbar item of
 * a Xamarin.Forms page.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
    }
}
