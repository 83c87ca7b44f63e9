namespace Skeleton.Mobile.Framework.Data.Http.Tools
{
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// Every request sent through this client asks that the response is neither served from a cache
  /// nor stored in one.
  /// </summary>
  internal class HttpClientNoCacheNoStore : HttpClient
  {
    public HttpClientNoCacheNoStore()
    {
    }

    /// <summary>
    /// The handler is shared by the clients that replace each other, so a client leaves it undisposed.
    /// </summary>
    public HttpClientNoCacheNoStore(HttpMessageHandler handler)
      : base(handler, false)
    {
    }

    public override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
      if (this.DefaultRequestHeaders.CacheControl == null)
      {
        this.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue();
      }

      // Both flags are set again on every send, so they are restored even if a caller cleared them
      // on the default headers.
      this.DefaultRequestHeaders.CacheControl.NoCache = true;
      this.DefaultRequestHeaders.CacheControl.NoStore = true;

      return base.SendAsync(request, cancellationToken);
    }
  }
}
