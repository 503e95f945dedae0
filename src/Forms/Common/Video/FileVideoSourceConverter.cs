/*
 * Lets a layout give a video source as a plain path string, turning it into a file-based video
 * source.
 */
using System;

using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.Common.Video
{
    internal class FileVideoSourceConverter : TypeConverter {

        public override bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);

        public override object ConvertFromInvariantString(string value) {
            if (value != null) {
                return (FileVideoSource)VideoSource.FromFile(value);
            }

            // A null path cannot name a file, so conversion throws instead of returning null.
            throw new InvalidOperationException($"Cannot convert file into {typeof(FileVideoSource)}");
        }
    }
}
