/*
 * Video player states numbered from 0 in order, from Idle (0) to Error (6).
 */
namespace ZalveTo.Recruitment.Forms.Common.Video
{
    public enum PlayerState
    {
        Idle,

        Initialized,

        Prepared,

        Playing,

        Paused,

        Completed,

        Error
    }
}
