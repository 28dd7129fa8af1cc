// Stands in for Mono.Android's Java.IO binding (File, FileWriter, PrintStream, IOException): working on the local file
// system with Java's semantics for the members this app calls.
using System.IO;
using System.Text;

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException()
        {
        }

        public IOException(string message) : base(message)
        {
        }

        public IOException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>A path on the local file system; the file itself need not exist.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = Normalize(path);
        }

        /// <summary>The child is taken relative to the parent even when it starts with "/", as in Java.</summary>
        public File(File parent, string child)
        {
            Path = parent == null ? Normalize(child) : Normalize(parent.Path + "/" + child);
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists()
        {
            return System.IO.File.Exists(Path) || Directory.Exists(Path);
        }

        /// <summary>Creates the folder only if its parent exists; false if anything is already there.</summary>
        public bool Mkdir()
        {
            var parent = System.IO.Path.GetDirectoryName(AbsolutePath);
            if (Exists() || parent == null || !Directory.Exists(parent))
                return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        /// <summary>Creates the folder and any missing parents; false if anything is already there.</summary>
        public bool Mkdirs()
        {
            if (Exists())
                return false;
            try
            {
                Directory.CreateDirectory(Path);
                return true;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }

        /// <summary>Creates an empty file; false if it exists already; IOException if the folder is missing.</summary>
        public bool CreateNewFile()
        {
            if (Exists())
                return false;
            try
            {
                using (new FileStream(Path, FileMode.CreateNew))
                {
                }
                return true;
            }
            catch (System.IO.IOException e)
            {
                throw new IOException(e.Message, e);
            }
            catch (System.UnauthorizedAccessException e)
            {
                throw new IOException(e.Message, e);
            }
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            if (Directory.Exists(Path) && Directory.GetFileSystemEntries(Path).Length == 0)
            {
                Directory.Delete(Path);
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            return Path;
        }

        internal static Stream OpenWrite(string path, bool append)
        {
            try
            {
                return new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException)
            {
                throw new FileNotFoundException(path + ": " + e.Message);
            }
        }

        private static string Normalize(string path)
        {
            var sb = new StringBuilder(path.Length);
            foreach (var c in path)
            {
                if (c == '/' && sb.Length > 0 && sb[sb.Length - 1] == '/')
                    continue;
                sb.Append(c);
            }
            if (sb.Length > 1 && sb[sb.Length - 1] == '/')
                sb.Length--;
            return sb.ToString();
        }
    }

    /// <summary>Writes characters to a file in UTF-8 (Android's default charset), replacing its contents.</summary>
    public class FileWriter : Java.Lang.Object
    {
        private TextWriter _writer;

        public FileWriter(File file)
        {
            _writer = new StreamWriter(File.OpenWrite(file.Path, false), new UTF8Encoding(false));
        }

        public void Write(string str)
        {
            Writer.Write(str);
        }

        public void Flush()
        {
            Writer.Flush();
        }

        public void Close()
        {
            _writer?.Dispose();
            _writer = null;
        }

        private TextWriter Writer => _writer ?? throw new IOException("Stream closed");

        protected override void Dispose(bool disposing)
        {
            Close();
        }
    }

    /// <summary>Prints text to a file in the charset named, e.g. "UTF-16" (big-endian with a byte order mark, as Java writes it).</summary>
    public class PrintStream : Java.Lang.Object
    {
        private TextWriter _writer;

        public PrintStream(File file, string charsetName)
        {
            _writer = new StreamWriter(File.OpenWrite(file.Path, false), ToEncoding(charsetName));
        }

        public void Print(string s)
        {
            _writer?.Write(s ?? "null");
        }

        public void Flush()
        {
            _writer?.Flush();
        }

        public void Close()
        {
            _writer?.Dispose();
            _writer = null;
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }

        private static Encoding ToEncoding(string charsetName)
        {
            switch (charsetName.ToUpperInvariant())
            {
                case "UTF-16":
                    return new UnicodeEncoding(true, true);
                case "UTF-16BE":
                    return new UnicodeEncoding(true, false);
                case "UTF-16LE":
                    return new UnicodeEncoding(false, false);
                case "UTF-8":
                    return new UTF8Encoding(false);
                default:
                    return Encoding.GetEncoding(charsetName);
            }
        }
    }
}
