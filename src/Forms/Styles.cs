/*
 * Colors shared by the pages.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    /// <summary>
    /// Each color is created once, the first time the class is used, and every page that reads
    /// these fields gets that same instance.
    /// </summary>
    public static class Styles
    {
        public static readonly Color ToolbarColor = Color.FromHex("#1B3A5C");
        public static readonly Color BackgroundColor = Color.White;
        public static readonly Color Cell2BackgroundColor = Color.FromHex("#F2F2F2");
    }
}
