/*
 * Declares a per-path file or directory manager whose platform subclasses implement creation,
 * reading, writing, moving, copying, deletion and listing. Two concrete helpers sit on top of
 * these. ReadFromEnd reads the whole file through the abstract ReadAllText and returns its last
 * records. CopyDirectoryInternal copies a directory tree with System.IO.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Device.Files
{
    public abstract class AbsInternalFileManager
    {
        protected string FileAppPath { get; private set; }

        public string AbsolutePath { get; protected set; }

        public AbsInternalFileManager(string filePath)
        {
        }
        #region CreateException

        public abstract void CreateDirectory(bool managerIsDirectory = false);

        public abstract void CreateFile();

        #endregion

        public abstract Task WriteLineToFile(string line);

        #region update-add-read

        public abstract Task<string> ReadAllText();

        public abstract bool Exists();

        public abstract bool ExistsDirectory();

        public abstract Task<byte[]> GetBytes();

        public abstract Task WriteBytes(byte[] data);

        public abstract Task WriteBytes(byte[] data, int offset);

        public abstract Task WriteBytes(byte[] data, int offset, int count);

        public abstract Task CreateAndWriteBytes(byte[] data);

        public abstract Task CreateAndWriteBytes(byte[] data, int offset);

        public abstract Task CreateAndWriteBytes(byte[] data, int offset, int count);

        public abstract Task CopyToExternalStorage();

        public abstract Task ResizeFile(int newSize);

        public abstract long Length { get; }

        #endregion

        public abstract Task Move(string newFilePath);

        public abstract Task MoveDirectory(string newDirectoryPath);

        public abstract Task CopyDirectory(string newDirectoryPath);

        public abstract Task Delete();

        public abstract Task DeleteDirectory(bool recursive = false);


        public abstract Task<IEnumerable<string>> FileList();

        public abstract Task<IEnumerable<string>> DirectoryList();

        /// <summary>
        /// Works backwards from the end of the text: a record ends at each pair of consecutive '\n'
        /// characters, and a '_' is inserted after each pair. For text "A\n\nB\n\nC" with records
        /// 1, the collected characters are C, \n, \n, _, which reversed give "_\n\nC"; records 2
        /// gives "_\n\nB_\n\nC". Zero records gives an empty string, and with fewer separators than
        /// requested the whole text is returned.
        /// </summary>
        public async Task<string> ReadFromEnd(int records)
        {
            IEnumerable<char> reversedText = (await this.ReadAllText()).ToCharArray().Reverse();
            List<char> readedChars = new List<char>();
            int readedRecords = 0;
            // Any non-newline seed works here; it keeps the very first character from completing a
            // pair.
            char previousChar = 'a';

            foreach (char c in reversedText)
            {
                if (readedRecords >= records)
                {
                    break;
                }

                readedChars.Add(c);

                // after each user action
                if (c == '\n' && previousChar == '\n')
                {
                    // Three newlines in a row count as two separators, because the second and
                    // third newline each close a pair; "\r\n\r\n" never counts, since '\r' sits
                    // between the newlines.
                    readedRecords++;
                    readedChars.Add('_');
                }

                previousChar = c;
            }

            readedChars.Reverse();

            return new string(readedChars.ToArray());
        }

        #region Help methods

        protected void CopyDirectoryInternal(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // Subdirectories are listed before the destination is created, so a destination nested
            // inside the source does not get copied into itself.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            Directory.CreateDirectory(destDirName);

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string filepath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so a file of the same name already in the destination makes
                // CopyTo throw IOException and stops the copy partway.
                file.CopyTo(filepath, false);
            }

            // If recursive is true, copy include directory
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // Recurses with the same flag, so every level below is copied when the flag is
                    // true.
                    this.CopyDirectoryInternal(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        #endregion
    }
}
