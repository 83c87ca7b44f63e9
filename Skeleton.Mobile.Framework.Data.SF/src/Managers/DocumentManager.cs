using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
using Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Managers
{
    /// <summary>
    /// Downloads documents through the repository that the subclass supplies. Errors reach the
    /// caller as exceptions, so a caching subclass handles them once.
    /// </summary>
    public abstract class DocumentManager : AbsManager
    {
        /// <summary>
        /// Repository used for each download.
        /// </summary>
        protected abstract IDocumentWebRepository GetWebRepository();

        /// <summary>
        /// Downloads a document, resized or changed by effect when given, with the session of idLogin.
        /// </summary>
        public virtual Task<Document> GetImageDocument(int documentId, int? width, int? height, string effect, Guid idLogin, CancellationToken token)
        {
            return GetWebRepository().GetDocument(documentId, width, height, effect, idLogin, token);
        }

        /// <summary>
        /// Downloads a document without a signed-in session.
        /// </summary>
        public virtual Task<Document> GetImageDocument(int documentId, int? width, int? height, string effect, CancellationToken token)
        {
            return GetWebRepository().GetDocument(documentId, width, height, effect, token);
        }
    }
}
