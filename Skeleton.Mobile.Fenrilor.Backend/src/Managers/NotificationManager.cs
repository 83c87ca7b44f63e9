/*
 * Wraps the local notification table so callers can save a row, find one by event, list all rows
 * or only those not yet due, and delete one row or the whole table. Each method opens a new
 * NotificationDatabase and runs its call off the calling thread through Task.Run. Any exception is
 * reported to HandleException, after which saves and lookups return null and deletions return
 * false. No state is kept between calls.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DbNotification = Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models.Notification;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class NotificationManager : AbsManager
    {
        /// <summary>
        /// Returns the same instance that was passed in, not a reloaded row, and null signals
        /// failure.
        /// </summary>
        public async Task<DbNotification> SaveNotification(DbNotification notification)
        {
            var database = new NotificationDatabase();

            try
            {
                await Task.Run(() =>
                {
                    database.InsertItem(notification, true);
                });

                return notification;

            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return null;
            }
        }

        public async Task<DbNotification> GetNotification(int eventId, ScheduleItemType eventType)
        {
            var database = new NotificationDatabase();

            try
            {
                DbNotification output = null;

                await Task.Run(() =>
                {
                    // EventType is stored as an int, so the enum is cast before comparing. If
                    // several rows match, the first one the table yields is used, and no match
                    // gives null.
                    output = database.GetItems().FirstOrDefault(x => x.EntityId == eventId && x.EventType == (int)eventType);
                });

                return output;
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return null;
            }
        }

        public async Task<List<DbNotification>> GetAllNotifications()
        {
            var database = new NotificationDatabase();

            try
            {
                List<DbNotification> output = null;

                await Task.Run(() =>
                {
                    output = database.GetItems().ToList();
                });

                return output;
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return null;
            }
        }

        public async Task<List<DbNotification>> GetAllUpcomingNotifications()
        {
            var database = new NotificationDatabase();

            try
            {
                List<DbNotification> output = null;

                await Task.Run(() =>
                {
                    // Compared with the local DateTime.Now, so a notification whose fire time
                    // equals the current instant still counts as upcoming.
                    output = database.GetItems().Where(x => x.FireDateTime >= DateTime.Now).ToList();
                });

                return output;
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return null;
            }
        }

        /// <summary>
        /// Deletes by the notification's own id, not by event id. A result of true only means
        /// DeleteItem did not throw.
        /// </summary>
        public async Task<bool> DeleteNotification(int notificationId)
        {
            var database = new NotificationDatabase();

            try
            {
                await Task.Run(() =>
                {
                    database.DeleteItem(notificationId);
                });

                return true;
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return false;
            }

        }

        /// <summary>
        /// A result of true only reports that ClearTable did not throw.
        /// </summary>
        public async Task<bool> DeleteAllNotifications()
        {
            var database = new NotificationDatabase();

            try
            {
                await Task.Run(() =>
                {
                    database.ClearTable();
                });

                return true;
            }
            catch (Exception ex)
            {
                await this.HandleException(ex, true);
                return false;
            }

        }
    }
}
