/*
 * Contract for downloading a file by URL. One overload returns the file's bytes; the other reports
 * progress and returns an int.
 */
namespace ZalveTo.Recruitment.Core.Services
{
    using System;
    using System.Threading.Tasks;

    public interface IFileDownloader
    {
        Task<byte[]> DownloadFile(string fileUrl);


		Task<int> DownloadFile(string fileUrl, IProgress<DownloadBytesProgress> progessReporter);


	}
}
