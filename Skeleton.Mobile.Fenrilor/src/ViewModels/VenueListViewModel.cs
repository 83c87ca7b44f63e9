/*
 * Lists festival venues and, when location permission is granted, shows each venue's distance from
 * the user. LoadDataInternal builds one item per venue along with the user's own screenings and
 * public events there. It then either starts a location search or hides the distances. The search
 * starts network, GPS and fused-position requests that share one cancellation source; the first
 * non-null result is pushed to every venue and cancels the rest. Venues is set before the search
 * begins, and UpdateLocation walks that list.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Location;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    public class VenueListViewModel : CancellationViewModel
    {
        #region Members
        /// <summary>
        /// Shared by all three location requests; null means no search is running or the search was
        /// already stopped.
        /// </summary>
        private CancellationTokenSource locationCancelSource;
        private Gps currentLocation;
        /// <summary>
        /// Equal to 10 × 1000 and passed as the timeout of each location request.
        /// </summary>
        private const int LocationTimeout = 10 * 1000;
        #endregion

        #region Constructor
        public VenueListViewModel() { }
        #endregion

        #region Methods
        protected override async Task<bool> LoadDataInternal()
        {
            SetBackgroundWorking(true, StringExtensions.LocalizeResx("VenueList_Loading"));
            await base.LoadDataInternal();

            VenueManager venuesManager = new VenueManager();
            // Runs without a page busy state or error dialog; Venues is assigned only inside this
            // block.
            using (new ManagerAssistant(this, venuesManager, startPageBackgroundWorking: false, showDialogAfterError: false))
            {
                List<Venue> venues = await venuesManager.GetVenues(false);
                Venues = await GetVenues(venues);
            }
            await Task.Yield();

            // When permission is refused, UpdateLocation(null) turns off distance display for
            // every venue.
            if (await Device.Instance.PermissionsManager.RequestLocationInUsePermission(true))
            {
                // Returns as soon as the requests are started, so the busy indicator below clears
                // before any location arrives.
                await StartSearchingLocation();
            }
            else
            {
                UpdateLocation(null);
            }

            SetBackgroundWorking(false, "");
            return true;
        }

        private async Task<List<VenueItemViewModel>> GetVenues(List<Venue> venues)
        {
            // Returns an empty list when venues is null; otherwise two awaited requests per venue
            // run one venue at a time.
            List<VenueItemViewModel> output = new List<VenueItemViewModel>();
            if (venues != null)
            {
                ScreeningManager screeningsManager = new ScreeningManager();
                EventManager eventsManager = new EventManager();
                foreach (Venue venue in venues)
                {
                    List<Screening> myScreenings = await screeningsManager.GetMyProgramScreenings(venue.Id, true);
                    List<PublicEvent> myPublicEvents = await eventsManager.GetMySchedulePublicEvents(true, venue.Id);
                    output.Add(new VenueItemViewModel(venue, myScreenings, myPublicEvents, null, true));
                }
            }
            return output;
        }
        #endregion
        #region Properties
        public List<VenueItemViewModel> Venues
        {
            get
            {
                return venues;
            }
            set
            {
                venues = value;
                OnPropertyChanged("Venues");
            }
        }

        public VenueItemViewModel SelectedItem
        {
            // Always null; setting a venue only opens its detail.
            get { return null; }
            set
            {
                if (value != null)
                {
                    value.OpenDetail();
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        private List<VenueItemViewModel> venues;
        #endregion

        private async Task StartSearchingLocation()
        {
            currentLocation = null;
            locationCancelSource = new CancellationTokenSource();

            #region LOGS
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, $"GPS enabled - {Device.Instance.LocationManager.GpsLocationEnabled}, Network enabled - {Device.Instance.LocationManager.NetworkLocationEnabled}", methodName: nameof(VenueListViewModel) + " - searching location");
            #endregion
            // Results are handled in ContinueWith callbacks when each request completes, not in
            // this method.
            Device.Instance.LocationManager.GetCurrentNetworkLocation(locationCancelSource.Token, LocationTimeout).ContinueWith(OnNetworkLocationFound);
            // A result already handled would have nulled the source through StopSearchingLocation,
            // and in that case the later requests are not started.
            if (locationCancelSource != null)
            {
                Device.Instance.LocationManager.GetCurrentGpsLocation(locationCancelSource.Token, LocationTimeout).ContinueWith(OnGpsLocationFound);
            }
            if (locationCancelSource != null)
            {
                Device.Instance.LocationManager.GetGoogleApiFusedPosition(locationCancelSource.Token, LocationTimeout).ContinueWith(OnGoogleApiFusedPositionFound);
            }
        }

        private void StopSearchingLocation()
        {
            if (locationCancelSource != null)
            {
                // Cancels the token held by the pending requests; nulling it makes any later call
                // do nothing.
                locationCancelSource.Cancel();
                locationCancelSource = null;
            }
        }

        private void UpdateLocation(Gps location)
        {
            if (location != null)
            {
                // The stored location is copied to every venue, and distances are shown.
                currentLocation = location;
                StopSearchingLocation();

                foreach (VenueItemViewModel venue in Venues)
                {
                    venue.CurrentUserLocation = currentLocation;
                    venue.ShowDistance = true;
                }
            }
            else
            {
                foreach (VenueItemViewModel venue in Venues)
                {
                    venue.ShowDistance = false;
                }
            }
        }

        private void OnNetworkLocationFound(Task<Gps> task)
        {
            // Skipped when the stored location already came from the network provider.
            if (currentLocation == null || currentLocation.Provider != LocationProvider.Network)
            {
                // Only a non-null result with no recorded exception updates the venues.
                if (task.Result != null && task.Exception == null)
                {
                    UpdateLocation(task.Result);
                }
            }
        }

        private void OnGpsLocationFound(Task<Gps> task)
        {
            if (currentLocation == null || currentLocation.Provider != LocationProvider.Network || currentLocation.Provider != LocationProvider.Gps)
            {
                if (task.Result != null && task.Exception == null)
                {
                    UpdateLocation(task.Result);
                }
            }
        }

        private void OnGoogleApiFusedPositionFound(Task<Gps> task)
        {
            // Has no provider check, so a fused position that completes after another result
            // replaces it; StopSearchingLocation then finds a null source and does nothing.
            if (task.Result != null && task.Exception == null)
            {
                UpdateLocation(task.Result);
            }
        }
    }
}
