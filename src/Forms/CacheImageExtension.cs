/*
 * Markup extension {CacheImage Image=name.png}: hands out one shared image source per file name.
 * It lives in ZalveTo.Recruitment, which is mapped into the Forms XAML namespace, so the XAML can
 * name it without a prefix.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "ZalveTo.Recruitment")]

namespace ZalveTo.Recruitment
{
    [ContentProperty(nameof(Image))]
    public class CacheImageExtension : IMarkupExtension<ImageSource>
    {
        static readonly Dictionary<string, ImageSource> _cache = new Dictionary<string, ImageSource>();

        public string Image { get; set; }

        public static ImageSource GetImage(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (_cache)
            {
                if (!_cache.TryGetValue(name, out var source))
                    _cache[name] = source = ImageSource.FromFile(name);
                return source;
            }
        }

        public ImageSource ProvideValue(IServiceProvider serviceProvider) => GetImage(Image);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
