using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// State of the app as the service last reported it.
    /// </summary>
    public class AppState
    {
        public bool ShowPage { get; set; }
        public bool IsUpdate { get; set; }
        public bool IsContinue { get; set; }
        public string Message { get; set; }
        public DateTime DateSaved { get; set; }

        /// <summary>
        /// A state saved more than a day ago is old.
        /// </summary>
        public bool IsOld()
        {
            return this.DateSaved.AddDays(1) < DateTime.Now;
        }
    }
}
