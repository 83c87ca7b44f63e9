/*
 * Contract for downloading the rows of the table named by idTable; ListWebRepositoryService
 * converts the returned IListAll array into item lists.
 */
using Skeleton.Mobile.Framework.Data.SF.Contracts.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories
{
    public interface IListWebRepository
    {
        Task<IListAll[]> DownloadListAll(string idTable, Guid idLogin, CancellationToken token, string hash = null, int limit = 0, string displayName = null);
    }
}
