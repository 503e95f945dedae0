/*
 * Contract for writing a byte buffer to storage under a given file name.
 */
namespace ZalveTo.Recruitment.Core.Services
{
    public interface IFileSaver
    {
        void SaveFile(string fileName,byte[] buffer);

    }
}
