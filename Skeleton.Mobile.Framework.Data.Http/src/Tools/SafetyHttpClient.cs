/*
 * Exposes the shared client while holding the storage semaphore, which HttpClientStorage acquires
 * before constructing it and Dispose releases, so each instance is disposed once.
 */
namespace Skeleton.Mobile.Framework.Data.Http.Tools
{
  using System;
  using System.Net.Http;
  using Skeleton.Mobile.Framework.Error.Log;

  public class SafetyHttpClient : IDisposable
  {
    private ClientStorage clientStorage;

    internal SafetyHttpClient(ClientStorage storage)
    {
      this.clientStorage = storage;
    }

    public HttpClient Client
    {
      get
      {
        return this.clientStorage.HttpClient;
      }
    }

    public void Dispose()
    {
      ErrorLog.Instance.StartAddRecord(ErrorTypes.Debug, "Http lock - release");
      // A second Dispose would release without a matching acquire.
      this.clientStorage.Semaphore.Release();
    }
  }
}
