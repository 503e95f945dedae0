/*
 * Ways a video can be fitted to its view, numbered from 0 in the order declared.
 */
namespace ZalveTo.Recruitment.Forms.Common.Video
{
    public enum FillMode
    {
        Resize,

        ResizeAspect,

        ResizeAspectFill
    }
}
