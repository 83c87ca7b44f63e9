using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// Pins of the festival venues, marked when the venue holds something of the user's schedule,
    /// and of the signed-in guest's hotels.
    /// </summary>
    internal class MapViewModel : CancellationViewModel
    {
        private List<IMapPinItem> mapPins;

        /// <summary>
        /// Raised when the venue marks have been recomputed, so the page can recolour its pins.
        /// </summary>
        public event EventHandler VenuesReloaded;

        public List<IMapPinItem> MapPins
        {
            get { return mapPins; }
            private set
            {
                mapPins = value;
                OnPropertyChanged(nameof(MapPins));
            }
        }

        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();
            var pins = new List<IMapPinItem>();

            var venueManager = new VenueManager();
            using (new ManagerAssistant(this, venueManager, string.Empty, true, false, true, true))
            {
                var venues = await venueManager.GetVenues(true);
                if (venues != null)
                    pins.AddRange(venues.Select(venue => new VenueMapPin(venue)));
            }

            if (UserManager.Instance.IsLoggedIn)
            {
                var hotelStayManager = new HotelStayManager();
                using (new ManagerAssistant(this, hotelStayManager, string.Empty, true, false, true, true))
                {
                    var hotelStays = await hotelStayManager.GetHotelStays(null);
                    if (hotelStays != null)
                        pins.AddRange(hotelStays.Select(hotelStay => new HotelMapPin(hotelStay)));
                }
            }

            await SetVenuesHasMyProgram(pins);
            MapPins = pins;

            return result;
        }

        /// <summary>
        /// Recomputes the venue marks after the schedule may have changed elsewhere.
        /// </summary>
        public async Task RefreshVenuesHasScreenings()
        {
            if (MapPins == null)
                return;

            await SetVenuesHasMyProgram(MapPins);
            VenuesReloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A venue is marked when an upcoming screening or public event of the schedule takes place
        /// there.
        /// </summary>
        private async Task SetVenuesHasMyProgram(List<IMapPinItem> pins)
        {
            var screeningManager = new ScreeningManager();
            var eventManager = new EventManager();

            foreach (var venuePin in pins.OfType<VenueMapPin>())
            {
                var venueId = ((Venue)venuePin.DataModel).Id;
                venuePin.HasMyProgram = await screeningManager.HasVenueMyScreenings(venueId)
                                        || await eventManager.HasVenueMyPublicEvents(venueId);
            }
        }
    }
}
