/*
 * One leg of a trip: transport, departure and arrival city, station and time, ticket number,
 * companions and passenger count. Both times and the passenger count are nullable, so a leg may
 * lack any of them.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// One leg of a travel.
    /// </summary>
    public class TravelInfo
    {
        public string MeansOfTransport { get; set; }
        public string DepartureCity { get; set; }
        public string DepartureStation { get; set; }
        public DateTime? DepartureTime { get; set; }
        public string ArrivalCity { get; set; }
        public string ArrivalStation { get; set; }
        public DateTime? ArrivalTime { get; set; }
        public string TicketNumber { get; set; }
        public string Companions { get; set; }
        public int? NumberOfPassengers { get; set; }
    }
}
