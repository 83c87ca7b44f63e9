/*
 * Downloads list rows through an IListWebRepository and turns them into ID-item lists for callers.
 * Each public method passes its arguments unchanged to DownloadListAll, awaits the array, and
 * hands it to the matching private loader. The loaders differ only in the item they build:
 * localized items keep ResourceKey, plain IDItem drops it, and the int variants parse the string
 * ID with int.Parse. A null or empty download always yields a new empty list, never null.
 */
using Skeleton.Mobile.Framework.Data.Models;
using Skeleton.Mobile.Framework.Data.SF.Contracts.WebRepositories;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Data.SF.Contracts.Tools
{
    /// <summary>
    /// Holds no state apart from the injected repository.
    /// </summary>
    public class ListWebRepositoryService
    {
        /// <summary>
        /// Source of the raw rows; assigned once in the constructor and used by every public
        /// method.
        /// </summary>
        readonly IListWebRepository webRepository;

        /// <summary>
        /// Stores the repository as given; no other setup is done.
        /// </summary>
        public ListWebRepositoryService(IListWebRepository webRepository)
        {
            this.webRepository = webRepository;
        }

        /// <summary>
        /// Returns localized items with the string ID kept as is; hash, limit and displayName go to
        /// DownloadListAll with the same defaults.
        /// </summary>
        public async Task<List<LocalizedIDItem<string>>> ListAll(string idTable, Guid idLogin, CancellationToken token, string hash = null, int limit = 0, string displayName = null)
        {
            // An exception or cancellation from the download reaches the caller directly; mapping
            // starts only once the array arrives.
            var output = await this.webRepository.DownloadListAll(idTable, idLogin, token, hash, limit, displayName);
            return this.LoadListAll(output);
        }

        /// <summary>
        /// Like ListAll but with int IDs, so one non-numeric ID such as "A1" makes the whole call
        /// throw and no partial list is returned.
        /// </summary>
        public async Task<List<LocalizedIDItem<int>>> ListAllWithIntID(string idTable, Guid idLogin, CancellationToken token, string hash = null, int limit = 0, string displayName = null)
        {
            var output = await this.webRepository.DownloadListAll(idTable, idLogin, token, hash, limit, displayName);
            return this.LoadListAllWithIntID(output);
        }

        /// <summary>
        /// Returns int-keyed IDItems; ResourceKey is not carried over.
        /// </summary>
        public async Task<List<IDItem<int>>> ListAllAsIDItemWithIntID(string idTable, Guid idLogin, CancellationToken token, string hash = null, int limit = 0, string displayName = null)
        {
            var output = await this.webRepository.DownloadListAll(idTable, idLogin, token, hash, limit, displayName);
            return this.LoadListAllAsIDItemWithIntID(output);
        }

        /// <summary>
        /// Returns string-keyed IDItems; ResourceKey is not carried over.
        /// </summary>
        public async Task<List<IDItem<string>>> ListAllAsIDItemWithStringID(string idTable, Guid idLogin, CancellationToken token, string hash = null, int limit = 0, string displayName = null)
        {
            var output = await this.webRepository.DownloadListAll(idTable, idLogin, token, hash, limit, displayName);
            return this.LoadListAllAsIDItemWithStringID(output);
        }

        /// <summary>
        /// Copies ID, DisplayName and ResourceKey from each row in array order; capacity is preset
        /// to the row count so the list never regrows.
        /// </summary>
        List<LocalizedIDItem<string>> LoadListAll(Models.IListAll[] listAllOutputs)
        {
            // Null and zero-length arrays both take the else branch, giving callers an empty list
            // instead of null.
            if (listAllOutputs != null && listAllOutputs.Length > 0)
            {
                var returnItems = new List<LocalizedIDItem<string>>(listAllOutputs.Length);
                for (int i = 0; i < listAllOutputs.Length; i++)
                {
                    returnItems.Add(new LocalizedIDItem<string>()
                    {
                        ID = listAllOutputs[i].ID,
                        DisplayName = listAllOutputs[i].DisplayName,
                        ResourceKey = listAllOutputs[i].ResourceKey
                    });
                }
                return returnItems;
            }
            else
            {
                return new List<LocalizedIDItem<string>>();
            }
        }

        List<LocalizedIDItem<int>> LoadListAllWithIntID(Models.IListAll[] listAllOutputs)
        {
            if (listAllOutputs != null && listAllOutputs.Length > 0)
            {
                var returnItems = new List<LocalizedIDItem<int>>(listAllOutputs.Length);
                for (int i = 0; i < listAllOutputs.Length; i++)
                {
                    // int.Parse turns "42" into 42, but throws on a null ID, on non-digits and on
                    // values outside the int range.
                    returnItems.Add(new LocalizedIDItem<int>()
                    {
                        ID = int.Parse(listAllOutputs[i].ID),
                        DisplayName = listAllOutputs[i].DisplayName,
                        ResourceKey = listAllOutputs[i].ResourceKey
                    });
                }
                return returnItems;
            }
            else
            {
                return new List<LocalizedIDItem<int>>();
            }
        }

        /// <summary>
        /// Same as LoadListAllWithIntID but builds IDItem&lt;int&gt;, so ResourceKey is dropped.
        /// </summary>
        List<IDItem<int>> LoadListAllAsIDItemWithIntID(Models.IListAll[] listAllOutputs)
        {
            if (listAllOutputs != null && listAllOutputs.Length > 0)
            {
                var returnItems = new List<IDItem<int>>(listAllOutputs.Length);
                for (int i = 0; i < listAllOutputs.Length; i++)
                {
                    returnItems.Add(new IDItem<int>()
                    {
                        ID = int.Parse(listAllOutputs[i].ID),
                        DisplayName = listAllOutputs[i].DisplayName
                    });
                }
                return returnItems;
            }
            else
            {
                return new List<IDItem<int>>();
            }
        }

        /// <summary>
        /// Only copy with no conversion and no ResourceKey, so it cannot throw on odd ID text.
        /// </summary>
        List<IDItem<string>> LoadListAllAsIDItemWithStringID(Models.IListAll[] listAllOutputs)
        {
            if (listAllOutputs != null && listAllOutputs.Length > 0)
            {
                var returnItems = new List<IDItem<string>>(listAllOutputs.Length);
                for (int i = 0; i < listAllOutputs.Length; i++)
                {
                    returnItems.Add(new IDItem<string>()
                    {
                        ID = listAllOutputs[i].ID,
                        DisplayName = listAllOutputs[i].DisplayName
                    });
                }
                return returnItems;
            }
            else
            {
                return new List<IDItem<string>>();
            }
        }
    }
}
