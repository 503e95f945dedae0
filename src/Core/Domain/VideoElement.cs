/*
 * A video to play: the menu address it came from, the resolved video file address, its thumbnail
 * and title.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public class VideoElement
    {
        public string BaseUrl { get; set; }
        public string VideoUrl { get; set; }
        public string VideoThumbNail { get; set; }
        public string VideoTitle { get; set; }
    }
}
