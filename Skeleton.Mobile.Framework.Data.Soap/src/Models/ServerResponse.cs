/*
 * Holds the raw response body and HTTP status, which SendRequest<T> uses to choose its error type.
 */
using System.Net;

namespace Skeleton.Mobile.Framework.Data.Soap.Models
{
    class ServerResponse
    {
        public string Response { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public bool IsSuccessStatusCode { get; set; }
    }
}
