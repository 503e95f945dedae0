/*
 * An FFImageLoading CachedImage that adds no behaviour of its own.
 */
using FFImageLoading.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class FImage : CachedImage
    {
        public FImage() : base()
        {
        }
    }
}
