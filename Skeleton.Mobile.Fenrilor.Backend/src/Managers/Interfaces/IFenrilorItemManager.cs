/*
 * Declares an IManager that asynchronously fetches a FenrilorItem either by its own id or by a
 * screening id.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers.Interfaces
{
    public interface IFenrilorItemManager : IManager
    {
        Task<FenrilorItem> GetFenrilorItemDetail(int id);
        Task<FenrilorItem> GetFenrilorItemByScreeening(int screeningId);
    }
}
