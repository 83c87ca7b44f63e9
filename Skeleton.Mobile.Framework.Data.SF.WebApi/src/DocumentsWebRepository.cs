/*
 * Builds a document-download URL from the service base address, a path and query parameters, then
 * downloads the bytes and wraps them in a Document. The two GetDocument overloads differ only in
 * which path they use and whether they send ID_Login. Both read the hash from the device
 * authentication's "DocumentDetail" key, use a new FileWebRepository for each call, and pass it
 * the same 15000 value. A null download yields a null Document.
 */
namespace Skeleton.Mobile.Framework.Data.SF.WebApi.WebRepositories
{
    using System.Threading.Tasks;
    using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
    using Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories;
    using System.Threading;
    using Skeleton.Mobile.Framework.Device;
    using Http.Files;

    public class DocumentsWebRepository : IDocumentWebRepository
    {
        /// <summary>
        /// Both paths are protected so subclasses can read or change them when they override
        /// GetDocument.
        /// </summary>
        protected string withLoginUrl;
        protected string withoutLoginUrl;

        /// <summary>
        /// The base URL and path are joined with nothing between them, so webServiceURL must end
        /// with its own separator, e.g. ".../" + "DocumentDetail".
        /// </summary>
        public DocumentsWebRepository(string webServiceURL, string withLoginUrl = "Framework/Document/Detail", string withoutLoginUrl = "DocumentDetail")
        {
            this.WebServiceURL = webServiceURL;
            this.withLoginUrl = withLoginUrl;
            this.withoutLoginUrl = withoutLoginUrl;
        }

        //Webservice path
        public string WebServiceURL { get; private set; }
                
        //Call webservice to get a Document
        public virtual async Task<Document> GetDocument(int documentId, int? width, int? height, string effect, System.Guid idLogin, CancellationToken token)
        {
            FileWebRepository downloadFileWebRepository = new FileWebRepository(string.Empty);

            // The key name is "DocumentDetail" even in the login overload, so both overloads send
            // the same hash.
            string hashKey = Device.Instance.Authentication.GetKey("DocumentDetail");
            // Null width, height or effect format as empty values, e.g. width null gives
            // "Width=&", and effect is inserted as given.
            string webUrl = string.Format("{0}{1}?ID_Login={2}&ID={3}&Hash={4}&Width={5}&Height={6}&Effect={7}",
                WebServiceURL,
                withLoginUrl,
                idLogin,
                documentId,
                hashKey,
                width,
                height,
                effect);

            byte[] result = await downloadFileWebRepository.GetFileFromUrl(webUrl, token, 15000);

            Document document = null;
            // Callers must handle a null Document when the download returns nothing.
            if (result != null)
            {
                document = LoadDocument(result);
            }
            else
            {
                document = null;
            }

            return document;
        }

        //Call webservice to get a Document without Login
        public virtual async Task<Document> GetDocument(int documentId, int? width, int? height, string effect, CancellationToken token)
        {
            FileWebRepository downloadFileWebRepository = new FileWebRepository(string.Empty);

            string hashKey = Device.Instance.Authentication.GetKey("DocumentDetail");
            // Same query as the login overload, minus ID_Login, so the parameters shift down by
            // one index.
            string webUrl = string.Format("{0}{1}?ID={2}&Hash={3}&Width={4}&Height={5}&Effect={6}",
                WebServiceURL,
                withoutLoginUrl,
                documentId,
                hashKey,
                width,
                height,
                effect);

            byte[] result = await downloadFileWebRepository.GetFileFromUrl(webUrl, token, 15000);

            Document document = null;
            if (result != null)
            {
                document = LoadDocument(result);
            }
            else
            {
                document = null;
            }

            return document;
        }

        // Convert result to Document
        private Document LoadDocument(byte[] result)
        {
            // This guard lets LoadDocument stand alone, though both callers already check for
            // null.
            if(result==null)
            {
                return null;
            }

            return new Document() { Content = result };
        }
    }
}
