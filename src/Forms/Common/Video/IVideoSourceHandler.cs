/*
 * Contract for turning a VideoSource into a string asynchronously. A token lets the caller cancel
 * the load.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Forms.Common.Video
{
    public interface IVideoSourceHandler
    {
        Task<string> LoadVideoAsync(VideoSource source, CancellationToken cancellationToken);
    }
}
