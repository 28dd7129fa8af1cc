using System.Threading.Tasks;

namespace AquaMaster.Core.Services
{
    /// <summary>
    /// Files of the app: data files in the app's data folder, device description files (DDF) in
    /// their own folder, always with an ".xml" name.
    /// </summary>
    public interface IPersistentStore
    {
        void WriteToFile(string fileId, byte[] dataBytes);

        /// <summary>
        /// Null when the file does not exist.
        /// </summary>
        byte[] ReadFromFile(string fileId);

        void DeleteFile(string fileId);

        void WriteDdfToFile(string fileId, string ddf);

        /// <summary>
        /// Null when the file does not exist.
        /// </summary>
        string ReadDdfFromFile(string fileId);

        bool CheckDDFExists(string fileId);

        Task<string> ReadFile(string path);

        /// <summary>
        /// Full paths of the data files matching the filter; null when the data folder does not
        /// exist.
        /// </summary>
        string[] ListAllFiles(string filter = "*");

        string GetDdfFilePath(string fileName);

        void DeleteDdfFile(string fileName);
    }
}
