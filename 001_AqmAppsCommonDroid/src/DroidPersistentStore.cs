/*
 * Stores byte files in a fixed application folder under the app-data path, and XML DDF files in a
 * DDF folder under the documents path. The app-data folder path is computed once in the static
 * constructor and shared by all instances. Reads and deletes return null or do nothing when the
 * folder or file is missing, while writes create the folder first. Deleting a DDF file also
 * removes its supported-device setting and then calls the device service's CopyDDFIfNotExists.
 */
using AquaMaster.Core.Services;
using MvvmCross.Platform;
using System;
using System.IO;
using System.Threading.Tasks;
using AquaMaster.Core.Services.DDFDevicesService;
using File = System.IO.File;

namespace AqmAppsCommon.Droid
{
	public class DroidPersistentStore : IPersistentStore
	{
        private const string AppName = "AquaMaster4";
	    private const string DdfFolder = "DDF";
        private static readonly string FolderPath;

	    static DroidPersistentStore()
	    {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
	        FolderPath = Path.Combine(appDataPath, AppName);
	    }

	    public void WriteToFile(string fileId, byte[] dataBytes)
        {
            // Create does nothing when the folder already exists, so a write never fails because
            // the folder is missing.
            new DirectoryInfo(FolderPath).Create();

			using (var stream = CreateFileStream(Path.Combine(FolderPath, fileId)))
			{
				stream.Write(dataBytes, 0, dataBytes.Length);
			}
		}

        public byte[] ReadFromFile(string fileId)
        {
            if (!Directory.Exists(FolderPath))
		    {
                return null;
            }

            var filePath = Path.Combine(FolderPath, fileId);
            if (!File.Exists(filePath))
		    {
                return null;
            }

            using (var stream = File.OpenRead(filePath))
            {
                var length = stream.Length;
                var content = new byte[length];
                var totalBytesRead = 0;
                // Stream.Read may return fewer bytes than asked, so the loop keeps reading from
                // the offset already filled until the whole length is in the buffer.
                while (totalBytesRead < length)
                {
                    totalBytesRead += stream.Read(content, totalBytesRead, (int)(length - totalBytesRead));
                }

                return content;
            }
        }

        public void DeleteFile(string fileId)
        {
            if (!Directory.Exists(FolderPath))
            {
                return;
            }
            var filePath = Path.Combine(FolderPath, fileId);
            if (!File.Exists(filePath))
            {
                return;
            }

            File.Delete(filePath);
        }

        public void WriteDdfToFile(string fileId, string ddf)
        {
            new DirectoryInfo(GetDdfFolderPath()).Create();
            // A StreamWriter opened on a path replaces any content the file already had.
            using (var writer = new StreamWriter(GetDdfFilePath(fileId)))
            {
                writer.Write(ddf);
            }
        }

        public string ReadDdfFromFile(string fileId)
        {
            var filePath = GetDdfFilePath(fileId);
            // Unlike ReadFromFile, only the file is checked here, and a missing file gives null.
            if (!File.Exists(filePath))
            {
                return null;
            }

            using (var stream = new FileStream(filePath, FileMode.Open))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public bool CheckDDFExists(string fileId)
        {
            return File.Exists(GetDdfFilePath(fileId));
        }

        public Task<string> ReadFile(string path)
        {
            return Task.FromResult(File.ReadAllText(path));
        }

        private static FileStream CreateFileStream(string filePath)
        {
            // Truncate empties an existing file so that a shorter write leaves no old bytes
            // behind. CreateNew is used only when the file is absent.
            var fileMode = File.Exists(filePath) ? FileMode.Truncate : FileMode.CreateNew;
            return File.Open(filePath, fileMode, FileAccess.Write);
        }

        public string[] ListAllFiles(string filter = "*")
        {
            // Returns full paths that match the filter, or null rather than an empty array when
            // the folder was never created.
            return Directory.Exists(FolderPath) ? Directory.GetFiles(FolderPath, filter) : null;
        }

        private string GetDdfFolderPath()
        {
            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return Path.Combine(documentsPath, DdfFolder);
        }

        public string GetDdfFilePath(string fileName)
        {
            // A name that already contains .xml anywhere is used as is, and otherwise .xml is
            // appended, so pump becomes pump.xml.
            return Path.Combine(GetDdfFolderPath(), fileName.Contains(".xml") ? fileName : $"{fileName}.xml");
        }

        public void DeleteDdfFile(string fileName)
        {
            File.Delete(GetDdfFilePath(fileName));
            Settings.DeleteSupportedDevice(fileName);
            Mvx.Resolve<IDDFDevicesService>().CopyDDFIfNotExists();
        }
    }
}
