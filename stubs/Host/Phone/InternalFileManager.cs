// Stands in for the Android internal storage file manager (the app's files folder): System.IO under the
// host's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Files;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Maps the file manager's operations onto System.IO at AbsolutePath, which is root and the
    /// given path joined. WriteBytes replaces the whole file (FileMode.Create), while
    /// WriteLineToFile appends a line ending in \n; the CreateAndWriteBytes forms first make the
    /// containing folder. WriteBytes(data, 2) on 10 bytes writes the last 8. Length gives 0 for a
    /// missing file, and Move overwrites an existing target.
    /// </summary>
    public class InternalFileManager : AbsInternalFileManager
    {
        /// <summary>
        /// A relative path is taken under root; an absolute one (as DirectoryList gives) is kept.
        /// </summary>
        public InternalFileManager(string root, string filePath) : base(filePath)
        {
            AbsolutePath = Path.Combine(root, filePath);
        }

        /// <summary>
        /// false creates the folder the file goes in, true the path itself.
        /// </summary>
        public override void CreateDirectory(bool managerIsDirectory = false)
        {
            Directory.CreateDirectory(managerIsDirectory ? AbsolutePath : Path.GetDirectoryName(AbsolutePath));
        }

        public override void CreateFile()
        {
            CreateDirectory();
            File.Create(AbsolutePath).Dispose();
        }

        public override Task WriteLineToFile(string line) => File.AppendAllTextAsync(AbsolutePath, line + "\n");

        public override Task<string> ReadAllText() => File.ReadAllTextAsync(AbsolutePath);

        public override bool Exists() => File.Exists(AbsolutePath);

        public override bool ExistsDirectory() => Directory.Exists(AbsolutePath);

        public override Task<byte[]> GetBytes() => File.ReadAllBytesAsync(AbsolutePath);

        public override Task WriteBytes(byte[] data) => WriteBytes(data, 0, data.Length);

        public override Task WriteBytes(byte[] data, int offset) => WriteBytes(data, offset, data.Length - offset);

        public override async Task WriteBytes(byte[] data, int offset, int count)
        {
            using (FileStream stream = new FileStream(AbsolutePath, FileMode.Create, FileAccess.Write))
            {
                await stream.WriteAsync(data, offset, count);
            }
        }

        public override Task CreateAndWriteBytes(byte[] data) => CreateAndWriteBytes(data, 0, data.Length);

        public override Task CreateAndWriteBytes(byte[] data, int offset) => CreateAndWriteBytes(data, offset, data.Length - offset);

        public override Task CreateAndWriteBytes(byte[] data, int offset, int count)
        {
            CreateDirectory();
            return WriteBytes(data, offset, count);
        }

        /// <summary>
        /// This machine has no external storage (nothing in the shared code copies there).
        /// </summary>
        public override Task CopyToExternalStorage() => throw new System.NotSupportedException("No external storage on the host.");

        public override Task ResizeFile(int newSize)
        {
            using (FileStream stream = new FileStream(AbsolutePath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                stream.SetLength(newSize);
            }
            return Task.CompletedTask;
        }

        public override long Length => Exists() ? new FileInfo(AbsolutePath).Length : 0;

        public override Task Move(string newFilePath)
        {
            File.Move(AbsolutePath, newFilePath, true);
            return Task.CompletedTask;
        }

        public override Task MoveDirectory(string newDirectoryPath)
        {
            Directory.Move(AbsolutePath, newDirectoryPath);
            return Task.CompletedTask;
        }

        public override Task CopyDirectory(string newDirectoryPath)
        {
            CopyDirectoryInternal(AbsolutePath, newDirectoryPath, true);
            return Task.CompletedTask;
        }

        public override Task Delete()
        {
            File.Delete(AbsolutePath);
            return Task.CompletedTask;
        }

        public override Task DeleteDirectory(bool recursive = false)
        {
            Directory.Delete(AbsolutePath, recursive);
            return Task.CompletedTask;
        }

        public override Task<IEnumerable<string>> FileList() => Task.FromResult<IEnumerable<string>>(Directory.GetFiles(AbsolutePath));

        /// <summary>
        /// Files and folders, as full paths.
        /// </summary>
        public override Task<IEnumerable<string>> DirectoryList() => Task.FromResult(Directory.GetFileSystemEntries(AbsolutePath).AsEnumerable());
    }
}
