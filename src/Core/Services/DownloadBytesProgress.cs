/*
 * Progress of a file download: the file, the bytes received so far and the total.
 */
namespace ZalveTo.Recruitment.Core.Services
{
    public class DownloadBytesProgress
    {
        public DownloadBytesProgress(string fileName, long bytesReceived, long totalBytes)
        {
            FileName = fileName;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public string FileName { get; }
        public long BytesReceived { get; }
        public long TotalBytes { get; }
    }
}
