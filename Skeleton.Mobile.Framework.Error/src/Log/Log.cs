using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Files;

namespace Skeleton.Mobile.Framework.Error.Log
{
    /// <summary>
    /// A log kept in a file of the internal storage, in the "logs" folder that clearing the app data
    /// leaves alone, so the records survive a restart and can be sent with an error report.
    /// </summary>
    public abstract class Log
    {
        protected const string LogFolder = "logs";

        /// <summary>
        /// One writer at a time, so records of parallel callers are not mixed.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);

        protected Log(string logName)
        {
            this.LogName = logName;
        }

        /// <summary>
        /// File name of the log, also the name of the file in the error report.
        /// </summary>
        public string LogName { get; private set; }

        /// <summary>
        /// Size of the log in bytes.
        /// </summary>
        public long Length
        {
            get
            {
                AbsInternalFileManager file = this.GetFile();
                return file.Exists() ? file.Length : 0;
            }
        }

        /// <summary>
        /// Shrinks the log to maxBytes, keeping the newest records at its end.
        /// </summary>
        public async Task ResizeLog(int maxBytes)
        {
            await this.semaphore.WaitAsync();
            try
            {
                AbsInternalFileManager file = this.GetFile();
                if (file.Exists() && file.Length > maxBytes)
                {
                    byte[] data = await file.GetBytes();
                    int count = Math.Max(maxBytes, 0);
                    await file.CreateAndWriteBytes(data, data.Length - count, count);
                }
            }
            finally
            {
                this.semaphore.Release();
            }
        }

        /// <summary>
        /// The whole log as bytes; an empty array when nothing was written yet.
        /// </summary>
        public async Task<byte[]> LogToBinary()
        {
            await this.semaphore.WaitAsync();
            try
            {
                AbsInternalFileManager file = this.GetFile();
                return file.Exists() ? await file.GetBytes() : new byte[0];
            }
            finally
            {
                this.semaphore.Release();
            }
        }

        /// <summary>
        /// Appends one record; the record ends with an empty line, which parts the records when
        /// the log is read from its end.
        /// </summary>
        protected async Task WriteRecord(string record)
        {
            await this.semaphore.WaitAsync();
            try
            {
                AbsInternalFileManager file = this.GetFile();
                file.CreateDirectory();
                await file.WriteLineToFile(record + "\n");
            }
            catch (Exception ex)
            {
                // A log that cannot be written must not break the code that logs.
                System.Diagnostics.Debug.WriteLine("Log " + this.LogName + " not written: " + ex.Message);
            }
            finally
            {
                this.semaphore.Release();
            }
        }

        protected AbsInternalFileManager GetFile()
        {
            return Device.Device.Instance.GetInternalFileManager(Path.Combine(LogFolder, this.LogName));
        }
    }
}
