// Stands in for Plugin.Media's camera access: CrossMedia.Current (the phone sets it when it offers a camera), capture options and the captured file.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        /// <summary>
        /// Without a camera set by the phone, this reports no camera and gives null photos, where
        /// the library's Current throws on a platform without an implementation.
        /// </summary>
        public static IMedia Current { get; set; } = new NoCamera();

        private sealed class NoCamera : IMedia
        {
            public bool IsCameraAvailable => false;
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult<MediaFile>(null);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public enum CameraDevice { Rear, Front }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile : IDisposable
    {
        private Func<Stream> _open;

        public MediaFile(string path, Func<Stream> open) { Path = path; _open = open; }

        public string Path { get; }

        public Stream GetStream()
        {
            if (_open == null)
                throw new ObjectDisposedException(nameof(MediaFile));
            return _open();
        }

        public void Dispose() => _open = null;
    }
}
