// Stands in for FFImageLoading's CachedImage and SvgImageSourceConverter: a plain Forms image, and an image source made from a file name.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image { }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
            => string.IsNullOrEmpty(value) ? null : ImageSource.FromFile(value);
    }
}
