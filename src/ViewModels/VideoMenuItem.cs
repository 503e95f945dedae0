/*
 * One row of a recruitment page: a menu entry with its title, thumbnail and, for a video, the
 * resolved video address and the command that plays it.
 */
using System.Windows.Input;
using ZalveTo.Recruitment.Core.Domain;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class VideoMenuItem
    {
        public string Title { get; set; }
        public Color BackgroundColor { get; set; }
        public bool IsVideo { get; set; }
        public bool IsRoot { get; set; }
        public string VideoDescription { get; set; }
        public string VideoSource { get; set; }
        public string VideoThumbNail { get; set; }
        public MenuElement MenuItem { get; set; }
        public ICommand GoToVideoCommand { get; set; }
    }
}
