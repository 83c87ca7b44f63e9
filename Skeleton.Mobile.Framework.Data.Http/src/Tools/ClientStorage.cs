/*
 * Holds one shared HttpClient and a single-slot SemaphoreSlim behind a lazily created static
 * instance. HttpClient stays null until CreateNewClient runs, which logs the timeout and replaces
 * any earlier client.
 */
namespace Skeleton.Mobile.Framework.Data.Http.Tools
{
    using System.Net.Http;
    using System.Threading;
    using Skeleton.Mobile.Framework.Error.Log;

    internal class ClientStorage
    {
        private const int DefaultTimeout = 20;
        private static ClientStorage instance;
        private HttpClient client;
        private SemaphoreSlim semaphore;

        public static ClientStorage Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ClientStorage();
                }

                return instance;
            }
        }

        public HttpClient HttpClient
        {
            get
            {
                return client;
            }
        }

        public SemaphoreSlim Semaphore
        {
            get
            {
                return semaphore;
            }
        }

        private ClientStorage()
        {
            // Initial count 1 lets only one caller hold the semaphore at a time.
            semaphore = new SemaphoreSlim(1);
        }

        public void CreateNewClient(int timeoutSec = DefaultTimeout)
        {
            ErrorLog.Instance.StartAddRecord(ErrorTypes.Log, $"Timeout - {timeoutSec}", "New HTTP client instance", false);

            // Passes the shared message handler when one is set, otherwise uses the parameterless
            // constructor.
            client = HttpClientStorage.MessageHandler == null ? new HttpClientNoCacheNoStore() : new HttpClientNoCacheNoStore(HttpClientStorage.MessageHandler);
            // TimeSpan(hours, minutes, seconds), so the default 20 gives a 20-second timeout.
            client.Timeout = new System.TimeSpan(0, 0, timeoutSec);
        }
    }
}
