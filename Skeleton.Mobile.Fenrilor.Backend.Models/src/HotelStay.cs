/*
 * A hotel booking of the signed-in user: check-in and check-out times, room details, number of
 * people, the name on the reservation, a note and a GPS location for the hotel.
 */
using System;
using Skeleton.Mobile.Framework.Device.Location;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class HotelStay
    {
        public int Id { get; set; }
        public string HotelName { get; set; }
        public DateTime CheckIn { get; set; }
        public DateTime CheckOut { get; set; }
        public string BedType { get; set; }
        public int NumberOfPeople { get; set; }
        public string ReservationName { get; set; }
        public string Note { get; set; }
        public Gps Location { get; set; }
    }
}
