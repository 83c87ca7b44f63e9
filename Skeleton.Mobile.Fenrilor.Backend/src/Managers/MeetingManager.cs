/*
 * Returns the meetings of the account from DataManager.GetAccount sorted by start time, either all
 * of them or only upcoming or only past ones measured against the local clock. Any failure is
 * passed to HandleException and the caller gets null.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class MeetingManager : AbsManager
    {

        public async Task<List<Meeting>> GetMeetings(bool? upcoming=null)
        {
            try
            {
                var account = await DataManager.GetAccount();

                if (upcoming == null)
                    return account.Meetings.OrderBy(x => x.Start).ToList();

                // Upcoming includes a meeting starting exactly now and lists the earliest first,
                // while the false branch below takes earlier starts and lists the newest first.
                if (upcoming == true)//upcoming
                    return account.Meetings.Where(x => x.Start >= DateTime.Now).OrderBy(x=>x.Start).ToList();

                //missed
                return account.Meetings.Where(x => x.Start < DateTime.Now).OrderByDescending(x=>x.Start).ToList();
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return null;
            }
        }

    }
}
