/*
 * A transfer booked for the user: means of transport, start time, length in minutes, pick-up and
 * drop-off places, companions and a note.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Transfer
    {
        public int Id { get; set; }
        public string MeansOfTransport { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>
        /// Minutes.
        /// </summary>
        public int Duration { get; set; }
        public string PickUp { get; set; }
        public string DropOff { get; set; }
        public string Companions { get; set; }
        public string Note { get; set; }
    }
}
