/*
 * Contract for forcing landscape or portrait orientation and restoring the earlier orientation
 * afterwards.
 */
namespace ZalveTo.Recruitment.Core.Services
{
    public interface IOrientationHandler
    {
        void ForceLandscape();
        void ForcePortrait();
        void RestoreOrientation();
    }
}
