/*
 * Where a video comes from: a file path or an address. A string converts to one (an http(s)
 * address gives a UriVideoSource, anything else a FileVideoSource), so a view model's URL string
 * can be bound to a player's Source.
 */
using System;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.Common.Video
{
    [TypeConverter(typeof(FileVideoSourceConverter))]
    public abstract class VideoSource : Element
    {
        public static VideoSource FromFile(string file) => new FileVideoSource { File = file };

        public static VideoSource FromUri(Uri uri) => new UriVideoSource { Uri = uri };

        public static implicit operator VideoSource(string source)
        {
            if (string.IsNullOrEmpty(source))
                return null;
            return Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http")
                ? FromUri(uri)
                : FromFile(source);
        }
    }

    public class FileVideoSource : VideoSource
    {
        public string File { get; set; }

        public override string ToString() => File;
    }

    public class UriVideoSource : VideoSource
    {
        public Uri Uri { get; set; }

        public override string ToString() => Uri?.ToString();
    }
}
