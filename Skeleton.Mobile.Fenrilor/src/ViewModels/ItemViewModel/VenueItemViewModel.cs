using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views;
using Xamarin.Forms;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Device.Location;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Extensions;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// Represents VenueItemViewModel class
    /// </summary>
    public class VenueItemViewModel : VenueViewModel
    {
        /// <summary>
        /// The screenings
        /// </summary>
        private readonly List<Screening> screenings;

        /// <summary>
        /// The events
        /// </summary>
        private readonly List<PublicEvent> events;

        /// <summary>
        /// The show distance
        /// </summary>
        private bool showDistance;

        /// <summary>
        /// The current user location
        /// </summary>
        private Gps currentUserLocation;

        /// <summary>
        /// The has my program
        /// </summary>
        private bool hasMyProgram;

        /// <summary>
        /// Initializes a new instance of the <see cref="VenueItemViewModel" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="screenings">The screenings.</param>
        /// <param name="events">The events.</param>
        /// <param name="gps">The gps.</param>
        /// <param name="showDistance">if set to <c>true</c> [show distance].</param>
        public VenueItemViewModel(Venue model, List<Screening> screenings, List<PublicEvent> events, Gps gps = null, bool showDistance = true)
            : base(model)
        {
            this.screenings = screenings;
            this.events = events;
            this.currentUserLocation = gps;
            this.showDistance = showDistance;
            // Null lists count as empty; the venue is marked as having program content when it has
            // at least one screening or one event.
            this.HasMyProgram = (screenings?.Count > 0 || events?.Count > 0);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show distance].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show distance]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowDistance
        {
            get => this.showDistance;
            set
            {
                this.showDistance = value;
                this.OnPropertyChanged(nameof(ShowDistance));
            }
        }

        /// <summary>
        /// Gets the current user location.
        /// </summary>
        /// <value>
        /// The current user location.
        /// </value>
        public Gps CurrentUserLocation
        {
            get => this.currentUserLocation;
            set
            {
                this.currentUserLocation = value;
                this.OnPropertyChanged(nameof(CurrentUserLocation));
                // Changing the location also notifies the derived distance properties, so the
                // label refreshes.
                this.OnPropertyChanged(nameof(Distance));
                this.OnPropertyChanged(nameof(FormattedDistance));
            }
        }

        /// <summary>
        /// Gets the distance.
        /// </summary>
        /// <value>
        /// The distance.
        /// </value>
        /// <returns>Returns work data</returns>
        private float? Distance
        {
            get
            {
                // The distance is null unless both the user and venue locations are known.
                if (this.CurrentUserLocation != null && this.VenueLocation != null)
                {
                    return Skeleton.Mobile.Framework.Device.Device.Instance.LocationManager.DistanceBetweenPoints(this.VenueLocation, this.CurrentUserLocation);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the formatted distance.
        /// </summary>
        /// <value>
        /// The formatted distance.
        /// </value>
        /// <returns>Returns work data</returns>
        public string FormattedDistance => this.Distance == null ?
            (this.CurrentUserLocation != null ? null : StringExtensions.LocalizeResx("VenueItem_Location")) :
            (this.Distance > 1000 ?
            ((double)(this.Distance / 1000).Value).ToString("0.0") + " km" :
            this.Distance.Value.ToString("0") + " m");

        /// <summary>
        /// Gets or sets a value indicating whether [has my program].
        /// </summary>
        /// <value>
        /// <c>true</c> if [has my program]; otherwise, <c>false</c>.
        /// </value>
        public bool HasMyProgram
        {
            get => this.hasMyProgram;
            set
            {
                this.hasMyProgram = value;
                this.OnPropertyChanged(nameof(HasMyProgram));
                // The pin colour is derived from HasMyProgram, so a change here also notifies
                // PinColor.
                this.OnPropertyChanged(nameof(PinColor));
            }
        }

        /// <summary>
        /// Gets the color of the pin.
        /// </summary>
        /// <value>The color of the pin.</value>
        public Color PinColor
        {
            get
            {
                if (!this.HasMyProgram)
                {
                    return (Color)Application.Current.Resources["MapPinEmptyColor"];
                }
                else
                {
                    return (Color)Application.Current.Resources["MapPinMainColor"];
                }
            }
        }

        /// <summary>
        /// Gets the formatted program.
        /// </summary>
        /// <value>
        /// The formatted program.
        /// </value>
        public string FormattedProgram
        {
            get
            {
                string program = "";
                if (this.screenings?.Count > 0)
                {
                    program += $"{StringExtensions.LocalizeResx("VenueItem_ProgramScreenings")}{screenings.Count}";
                }

                if (this.events?.Count > 0)
                {
                    // The line break is added only when both parts are present; with neither, the
                    // result is an empty string.
                    if (this.screenings?.Count > 0)
                    {
                        program += "\r\n";
                    }

                    program += $"{StringExtensions.LocalizeResx("VenueItem_ProgramEvents")}{this.events.Count}";
                }

                return program;
            }
        }

        /// <summary>
        /// opens the detail.
        /// </summary>
        public void OpenDetail()
        {
            FenrilorPage.SafeGoToPage(new VenueDetailPage(this.model));
        }
    }
}
