namespace Skeleton.Mobile.Framework.Data.Http.Tools
{
  using System.Net.Http;
  using System.Threading;
  using System.Threading.Tasks;
  using Skeleton.Mobile.Framework.Error.Log;

  public static class HttpClientStorage
  {
    private static SemaphoreSlim instanceSemaphore = new SemaphoreSlim(1);

    private static HttpMessageHandler messageHandler;

    /// <summary>
    /// Handler that sends the requests of the shared client; null for the platform's default one.
    /// </summary>
    public static HttpMessageHandler MessageHandler
    {
      get
      {
        return messageHandler;
      }
      set
      {
        messageHandler = value;

        // A client sends through the handler it was made with, so an existing one is replaced.
        if (ClientStorage.Instance.HttpClient != null)
        {
          ClientStorage.Instance.CreateNewClient((int)ClientStorage.Instance.HttpClient.Timeout.TotalSeconds);
        }
      }
    }

    public static async Task<SafetyHttpClient> GetSafetyHttpClient(int timeoutInSeconds = 0)
    {
      // double protection against race
      try
      {
        // The outer semaphore guards creating or replacing the shared client, so two callers never
        // build clients at the same time.
        await instanceSemaphore.WaitAsync();

        if (ClientStorage.Instance.HttpClient == null)
        {
          if (timeoutInSeconds != 0)
          {
            ClientStorage.Instance.CreateNewClient(timeoutInSeconds);
          }
          else
          {
            ClientStorage.Instance.CreateNewClient(20);
          }
        }
        else
        {
          // A timeout of 0 keeps whatever client exists, and any other value replaces it when its
          // timeout differs, e.g. 15 against 20 seconds.
          if (timeoutInSeconds != 0)
          {
            // if timeout is not the same, then create new
            if (ClientStorage.Instance.HttpClient.Timeout.TotalSeconds != timeoutInSeconds)
            {
              ClientStorage.Instance.CreateNewClient(timeoutInSeconds);
            }
          }
        }

        ErrorLog.Instance.StartAddRecord(ErrorTypes.Debug, "Http lock - wait - begin");
        // This second wait is the one that serialises callers, and it is only released when the
        // returned SafetyHttpClient is disposed; an async wait keeps the calling thread free.
        await ClientStorage.Instance.Semaphore.WaitAsync(); // DO NOT USE WaitOne()
        ErrorLog.Instance.StartAddRecord(ErrorTypes.Debug, "Http lock - wait - end");

        return new SafetyHttpClient(ClientStorage.Instance);
      }
      finally
      {
        // The outer lock is released straight away, while the inner one stays held for the caller.
        instanceSemaphore.Release();
      }
    }
  }
}
