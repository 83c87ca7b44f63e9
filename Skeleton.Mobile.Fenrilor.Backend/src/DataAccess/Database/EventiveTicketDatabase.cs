/*
 * Keeps Eventive tickets in the EventiveTicket table, converting between Ticket and the stored row
 * by copying TicketId, EventId and EventName. Each operation waits on one static semaphore and
 * runs the synchronous repository call inside Task.Run, so ticket work from all instances runs one
 * call at a time, off the caller's thread. Exceptions are logged, not thrown.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database
{
    internal class EventiveTicketDatabase : FenrilorDatabase<EventiveTicket>
    {
        /// <summary>
        /// Static with a count of 1, so it is shared by every instance; it is not reentrant, so
        /// none of these methods may call another while holding it.
        /// </summary>
        private static SemaphoreSlim semaphore = new SemaphoreSlim(1);
        public async Task InsertOrUpdateTickets(List<Ticket> tickets)
        {
            await semaphore.WaitAsync();
            try
            {
                await Task.Run(() =>
                {
                    InsertOrUpdateItems(tickets.Select(x => new EventiveTicket { TicketId = x.TicketId, EventId = x.EventId, EventName = x.EventName }));
                });
            }
            catch (Exception e)
            {
                await ErrorLog.Instance.AddExceptionRecord(true, e);
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// A failed read returns null, not an empty list, so callers must check for null.
        /// </summary>
        internal async Task<List<Ticket>> GetAllTickets()
        {
            await semaphore.WaitAsync();
            try
            {
                return await Task.Run(() => GetItems().Select(y => new Ticket { TicketId = y.TicketId, EventId = y.EventId, EventName = y.EventName }).ToList());
            }
            catch (Exception e)
            {
                await ErrorLog.Instance.AddExceptionRecord(true, e);
                return null;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Rows are rebuilt from the Ticket values, so only the three copied fields, with TicketId
        /// as primary key, reach DeleteItems.
        /// </summary>
        public async Task DeleteTickets(List<Ticket> tickets)
        {
            await semaphore.WaitAsync();
            try
            {
                await Task.Run(() =>
                {
                    DeleteItems(tickets.Select(x => new EventiveTicket { TicketId = x.TicketId, EventId = x.EventId, EventName = x.EventName }));
                });
            }
            catch (Exception e)
            {
                await ErrorLog.Instance.AddExceptionRecord(true, e);
            }
            finally
            {
                semaphore.Release();
            }
        }

        internal async Task DeleteAllTickets()
        {
            await semaphore.WaitAsync();
            try
            {
                // The table name in the SQL must match the one sqlite-net derives from the class
                // name, since EventiveTicket has no Table attribute.
                await Task.Run(() => Connection.Execute("DELETE FROM EventiveTicket;"));
            }
            catch (Exception e)
            {
                await ErrorLog.Instance.AddExceptionRecord(true, e);
            }
            finally
            {
                semaphore.Release();
            }
        }
    }
}
