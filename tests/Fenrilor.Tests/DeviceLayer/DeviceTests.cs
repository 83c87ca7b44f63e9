/*
 * Checks the host's device layer. Each of Device's manager fields starts null and is filled once,
 * on first access to its property. SimplifyStackTrace keeps the first six Skeleton frames and
 * drops error-log frames. The SQLite manager copies a database out of the assembly only on the
 * first call.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Xunit;
using Device = Skeleton.Mobile.Framework.Device.Device;

namespace Fenrilor.Tests.DeviceLayer
{
    public class DeviceTests
    {
        [Fact]
        public void EachManagerIsMadeOnFirstUseAndKept()
        {
            // A fresh device on its own subfolder, so none of its managers exist yet.
            var device = new HostDevice(Path.Combine(TestHost.Device.DataFolder, "lazy"), typeof(DeviceTests).Assembly);
            // Fields whose names start with '<' are excluded, and each remaining field is matched
            // by name, ignoring case, to a public property.
            var caches = typeof(Device).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => !f.Name.StartsWith("<")).ToList();

            // Pins the number of manager fields, so adding or removing one changes this test.
            Assert.Equal(18, caches.Count);
            foreach (var cache in caches)
            {
                var manager = typeof(Device).GetProperty(cache.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                Assert.Null(cache.GetValue(device));
                object first = manager.GetValue(device);
                Assert.NotNull(first);
                Assert.Same(first, manager.GetValue(device));
                Assert.Same(first, cache.GetValue(device));
            }
        }

        [Fact]
        public void SimplifyStackTraceKeepsSixSkeletonLinesWithoutErrorLog()
        {
            string trace = string.Join("\n",
                "at System.Threading.Tasks.Task.Run()",
                "at Skeleton.Mobile.Framework.Error.Log.ErrorLog.AddRecord()",
                "at Skeleton.A()", "at Skeleton.B()", "at System.Linq.Enumerable.ToList()",
                "at Skeleton.C()", "at Skeleton.D()", "at Skeleton.E()", "at Skeleton.F()", "at Skeleton.G()");

            // System frames and the ErrorLog frame are dropped, G is cut off after six kept lines,
            // and each kept line ends with \n.
            Assert.Equal("at Skeleton.A()\nat Skeleton.B()\nat Skeleton.C()\nat Skeleton.D()\nat Skeleton.E()\nat Skeleton.F()\n", Device.SimplifyStackTrace(trace));
        }

        [Fact]
        public void SimplifyStackTraceOfNoTraceIsNull()
        {
            // An empty trace gives null, not an empty string.
            Assert.Null(Device.SimplifyStackTrace(string.Empty));
        }

        [Fact]
        public async Task DatabaseIsCopiedFromTheAssemblyOnceUnderTheDatabaseFolder()
        {
            var sqlite = TestHost.Device.SQLiteManager;

            Assert.True(await sqlite.CreateDatabaseIfNotExist("sample.db3", typeof(DeviceTests).Assembly));
            // The second call returns false because the file is already there.
            Assert.False(await sqlite.CreateDatabaseIfNotExist("sample.db3", typeof(DeviceTests).Assembly));

            string path = sqlite.GetDatabaseAbsolutePath("sample.db3", out bool exists);
            Assert.True(exists);
            Assert.Equal(Path.Combine(TestHost.Device.DataFolder, "Database", "sample.db3"), path);
            // The content matches the embedded resource, which shows the file was copied rather
            // than created empty.
            Assert.Equal("sample database\n", File.ReadAllText(path));
        }
    }
}
