/*
 * A toolbar item drawn from a view (an icon, a badge, the cart total) instead of a plain icon; tapping it runs
 * the given action.
 */
using System;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class ToolbarItemExtended : ToolbarItem
    {
        public View View { get; }

        public ToolbarItemExtended(View view, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Primary)
        {
            View = view;
            Order = order;
            Command = new Command(activated);
        }

        /// <summary>
        /// Tells the renderer to draw the view again after its content changed.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(nameof(View));
        }
    }
}
