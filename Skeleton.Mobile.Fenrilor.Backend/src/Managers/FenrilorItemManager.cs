/*
 * Looks up a FenrilorItem by trying several item managers in turn, FilmManager first and
 * FilmPackageManager second, and returns the first non-null result. Each delegate is connected
 * only for the duration of its own call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers.Interfaces;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class FenrilorItemManager : AbsManager, IFenrilorItemManager
    {
        private List<IFenrilorItemManager> managers;

        public FenrilorItemManager()
        {
            // The order of these additions decides which manager answers when both could return an
            // item.
            managers = new List<IFenrilorItemManager>();
            managers.Add(new FilmManager());
            managers.Add(new FilmPackageManager());
        }

        public async Task<FenrilorItem> GetFenrilorItemByScreeening(int screeningId)
        {
            FenrilorItem result = null;
            foreach (var manager in managers)
            {
                ConnectToManager(manager);
                result = await manager.GetFenrilorItemByScreeening(screeningId);
                DisconnectFromManager(manager);
                // A null result moves on to the next manager, and if none of them match, null is
                // returned.
                if(result != null)
                {
                    break;
                }
            }

            return result;

        }

        public async Task<FenrilorItem> GetFenrilorItemDetail(int id)
        {
            FenrilorItem result = null;
            foreach (var manager in managers)
            {
                ConnectToManager(manager);
                result = await manager.GetFenrilorItemDetail(id);
                DisconnectFromManager(manager);
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }
    }
}
