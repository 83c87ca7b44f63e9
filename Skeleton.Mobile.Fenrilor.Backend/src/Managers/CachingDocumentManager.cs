/*
 * Specializes the framework caching document manager to fetch news images at one square size from
 * the document detail endpoint of the selected web service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.SF.Cache.Managers;
using Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories;
using Skeleton.Mobile.Framework.Data.SF.WebApi.WebRepositories;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class CachingDocumentManager : Framework.Data.SF.Cache.Managers.CachingDocumentManager
    {
        private int size;

        public CachingDocumentManager(int size)
        {
            this.size = size;
        }

        /// <summary>
        /// Width and height both come from the constructor's size with the "resize" option, so
        /// every image from one instance is requested at the same square size.
        /// </summary>
        public async Task<byte[]> GetNewsDocument(int documentId, string documentHash, CancellationToken token)
        {
            return
                (await GetImageDocumentWithCache(documentId, documentHash, size, size, "resize", token)).Content;
        }

        protected override IDocumentWebRepository GetWebRepository()
        {
            // The repository is rebuilt from a new configuration factory on each call rather than
            // stored, so its URL is read from the selected web service every time.
            var webServicesConfiguration = new FenrilorConfigurationFactory();
            return new DocumentsWebRepository(webServicesConfiguration.AppWebServiceConfiguration.SelectedWebService.URL,
                            "Framework/Document/Detail",
                            "DocumentDetail");
        }

    }
}
