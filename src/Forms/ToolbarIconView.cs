/*
 * A toolbar icon as a view, for ToolbarItemExtended.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class ToolbarIconView : ContentView
    {
        public ToolbarIconView(FileImageSource icon)
        {
            Content = new Image { Source = icon, WidthRequest = 26, HeightRequest = 26 };
        }
    }
}
