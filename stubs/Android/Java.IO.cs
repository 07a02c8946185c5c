// Stand-in for the Android platform: java.io (File, FileOutputStream, readers, IOException) over System.IO.
using System;
using System.IO;
using System.Linq;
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
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    public class UnsupportedEncodingException : IOException
    {
        public UnsupportedEncodingException(string message) : base(message)
        {
        }
    }

    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            // Only trailing slashes are trimmed in this stub. Java's File also collapses repeated
            // separators, so "a//b" keeps both slashes here.
            Path = pathname.Length > 1 ? pathname.TrimEnd('/') : pathname;
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);

        public bool IsDirectory => Directory.Exists(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public long LastModified() => Exists() ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Path)).ToUnixTimeMilliseconds() : 0;

        public File[] ListFiles() => IsDirectory ? Directory.EnumerateFileSystemEntries(Path).Select(p => new File(p)).ToArray() : null;

        // Like Java: false instead of an exception; a folder goes only when empty.
        public bool Delete()
        {
            try
            {
                if (System.IO.File.Exists(Path))
                {
                    System.IO.File.Delete(Path);
                    return true;
                }
                if (Directory.Exists(Path) && !Directory.EnumerateFileSystemEntries(Path).Any())
                {
                    Directory.Delete(Path);
                    return true;
                }
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
            }
            return false;
        }

        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            try
            {
                Directory.CreateDirectory(Path);
                return true;
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// There is no check on the prefix here, unlike Java, which throws IllegalArgumentException
        /// when the prefix is shorter than three characters.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            string folder = directory?.Path ?? System.IO.Path.GetTempPath();
            string path = System.IO.Path.Combine(folder, prefix + Random.Shared.NextInt64(long.MaxValue) + (suffix ?? ".tmp"));
            try
            {
                using (new FileStream(path, FileMode.CreateNew))
                {
                }
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                throw new IOException(e.Message);
            }
            return new File(path);
        }

        public override string ToString() => Path;
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly FileStream stream;

        public FileOutputStream(File file, bool append = false)
        {
            try
            {
                stream = new FileStream(file.Path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                throw new FileNotFoundException(file.Path + ": " + e.Message);
            }
        }

        public void Write(byte[] buffer) => Io(() => stream.Write(buffer, 0, buffer.Length));

        public void Flush() => Io(stream.Flush);

        public void Close() => stream.Dispose();

        /// <summary>
        /// Only System.IO.IOException becomes a Java IOException here, so writing to a closed
        /// stream throws .NET's ObjectDisposedException, where Java throws an IOException.
        /// </summary>
        internal static void Io(Action action)
        {
            try
            {
                action();
            }
            catch (System.IO.IOException e)
            {
                throw new IOException(e.Message);
            }
        }
    }

    public abstract class Reader : Java.Lang.Object
    {
        internal abstract TextReader Text { get; }

        public void Close() => Text.Dispose();
    }

    public class InputStreamReader : Reader
    {
        readonly StreamReader reader;

        public InputStreamReader(Stream input)
        {
            reader = new StreamReader(input, Encoding.UTF8);
        }

        internal override TextReader Text => reader;
    }

    public class BufferedReader : Reader
    {
        readonly Reader input;

        public BufferedReader(Reader input)
        {
            this.input = input;
        }

        internal override TextReader Text => input.Text;

        public string ReadLine()
        {
            string line = null;
            FileOutputStream.Io(() => line = Text.ReadLine());
            return line;
        }
    }
}
