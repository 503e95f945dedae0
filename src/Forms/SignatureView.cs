/*
 * Returns a signature image from a function passed in through InternalSetup, which must run before
 * GetImage or GetBinaryImage.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class SignatureView : StackLayout
    {
        Func<Stream> _getImageFunc;
        public SignatureView()
        {
        }

        public Stream GetImage()
        {
            return _getImageFunc();
        }

        public byte[] GetBinaryImage()
        {
            // The cast requires the supplied function to return a MemoryStream.
            return ((MemoryStream)GetImage()).ToArray();
        }

        public void InternalSetup(Func<Stream> getImageFunc)
        {
            _getImageFunc = getImageFunc;
        }
    }
}
