/*
 * Checks that ErrorLog and FatalErrorLog persist to the device's data folder. Records written
 * before a simulated restart are read back with their fields, ResizeLog drops the oldest records,
 * and a fatal exception with its inner exception is loaded once after restart. AfterRestart swaps
 * Device.Instance for a new HostDevice over the same folder and puts the shared device back in
 * finally. Each test marks its records with a fresh Guid because the log is shared between tests.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using Xunit;

namespace Fenrilor.Tests.Framework
{
    public class ErrorLogTests
    {
        /// <summary>
        /// Runs the check on a new device over the same data folder, as after a restart of the app.
        /// </summary>
        private static async Task AfterRestart(Func<Task> check)
        {
            HostDevice device = TestHost.Device;
            Device.Instance = new HostDevice(device.DataFolder, typeof(ErrorLogTests).Assembly);
            try
            {
                await check();
            }
            finally
            {
                Device.Instance = device;
            }
        }

        [Fact]
        public async Task RecordsAreKeptAndReadBackAfterRestart()
        {
            // Reading TestHost.Device first makes sure the shared device exists before ErrorLog is
            // used.
            Assert.NotNull(TestHost.Device);
            string mark = Guid.NewGuid().ToString("N");

            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "data " + mark, "FilmManager.Load", "loaded", false);
            await ErrorLog.Instance.AddExceptionRecord(true, new InvalidOperationException("boom " + mark));

            await AfterRestart(async () =>
            {
                string log = Encoding.UTF8.GetString(await ErrorLog.Instance.LogToBinary());
                // A record is a header ending in its type, then Data, Method and Message lines,
                // followed by a blank line.
                Assert.Contains(" Info\nData: data " + mark + "\nMethod: FilmManager.Load\nMessage: loaded\n\n", log);
                // An exception record stores the exception's full type name as Data.
                Assert.Contains(" Exception\nData: System.InvalidOperationException\nMessage: boom " + mark, log);
                // Length counts the stored log in bytes, which equals the UTF-8 size of the text
                // read back.
                Assert.Equal(Encoding.UTF8.GetByteCount(log), ErrorLog.Instance.Length);
            });
        }

        [Fact]
        public async Task ResizeKeepsTheNewestRecords()
        {
            Assert.NotNull(TestHost.Device);
            string first = Guid.NewGuid().ToString("N");
            string last = Guid.NewGuid().ToString("N");
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, first, false);
            for (int i = 0; i < 20; i++)
            {
                await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, "record " + i, false);
            }
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, last, false);

            // 300 bytes holds only a few of the 22 records just added, so the first one is gone
            // while the last one remains.
            await ErrorLog.Instance.ResizeLog(300);

            string log = Encoding.UTF8.GetString(await ErrorLog.Instance.LogToBinary());
            Assert.Contains(last, log);
            Assert.DoesNotContain(first, log);
        }

        [Fact]
        public async Task FatalErrorIsOfferedOnceAfterRestart()
        {
            Assert.NotNull(TestHost.Device);
            await FatalErrorLog.Instance.HandleException(new InvalidOperationException("outer", new ArgumentException("inner")), false);

            await AfterRestart(() =>
            {
                BaseException loaded = FatalErrorLog.Instance.LoadException();

                Assert.Equal("outer", loaded.Message);
                Assert.Equal(typeof(InvalidOperationException).FullName, loaded.Type);
                // The single inner exception comes back with its own message.
                Assert.Equal("inner", Assert.Single(FatalErrorLog.Instance.LoadInnerException(null, 1)).Message);
                // The first LoadException takes the fatal record, so a second call gives null.
                Assert.Null(FatalErrorLog.Instance.LoadException());
                return Task.CompletedTask;
            });
        }
    }
}
