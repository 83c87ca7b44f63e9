using System;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// Represents TravelItemViewModel class
    /// </summary>
    /// <seealso cref="Skeleton.Mobile.Fenrilor.ViewModels.Interfaces.IScheduleItemViewModel" />
    public class TravelItemViewModel : BackgroundViewModel, IScheduleItemViewModel
    {
        #region [Fields]
        /// <summary>
        /// The model
        /// </summary>
        private TravelInfo model;

        /// <summary>
        /// The hasNote
        /// </summary>
        private bool hasNote;

        /// <summary>
        /// The could overlap
        /// </summary>
        private bool couldOverlap;
        #endregion

        #region [Constructors]

        /// <summary>
        /// Initializes a new instance of the <see cref="TravelItemViewModel" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="travelId">The travel identifier.</param>
        /// <param name="isUpcoming">if set to <c>true</c> [is upcoming].</param>
        /// <param name="isInMixedSchedule">if set to <c>true</c> [is in mixed schedule].</param>
        public TravelItemViewModel(TravelInfo model, int travelId, bool isUpcoming, bool isInMixedSchedule = false)
        {
            this.model = model;
            this.IsUpcoming = isUpcoming;
            // The id comes from travelId, not from the model, and is used both to look up the note
            // and to open the detail page.
            this.Id = travelId;
            this.IsInMixedSchedule = isInMixedSchedule;
            // Note loading is started without being awaited, and HasNote is raised when it
            // completes.
            this.StartLoadNote();
        }
        #endregion

        #region [Methods]

        /// <summary>
        /// Starts the load note.
        /// </summary>
        public async void StartLoadNote()
        {
            var noteManager = new NoteManager();
            using (new ManagerAssistant(this, noteManager, string.Empty, true, false, true, true))
            {
                var note = await noteManager.GetNote(this.Id, NoteType.Travel);
                // A note that is only whitespace counts as no note.
                this.HasNote = !string.IsNullOrWhiteSpace(note);
            }
        }
        #endregion

        #region [IScheduleItemViewModel]

        /// <summary>
        /// Gets a value indicating whether this instance is upcoming.
        /// </summary>
        /// <value><c>true</c> if this instance is upcoming; otherwise, <c>false</c>.</value>
        public bool IsUpcoming { get; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public ScheduleItemType Type => ScheduleItemType.Travel;

        /// <summary>
        /// Gets the notification title.
        /// </summary>
        /// <value>The notification title.</value>
        public string NotificationTitle => string.IsNullOrEmpty(model.MeansOfTransport) ?
            StringExtensions.LocalizeResx("Notification_TravelTitle") :
            model.MeansOfTransport;

        /// <summary>
        /// Gets the notification message.
        /// </summary>
        /// <value>The notification message.</value>
        public string NotificationMessage => string.Format("{0}, {1}, {2}",
                model.DepartureTime?.ToString(StringExtensions.LocalizeResx("Common_TimeFormat")),
                this.model.DepartureCity,
                this.model.ArrivalCity);

        #endregion

        #region [TravelItemViewModel]

        /// <summary>
        /// Gets the means of transport.
        /// </summary>
        /// <value>
        /// The means of transport.
        /// </value>
        public string MeansOfTransport => this.model.MeansOfTransport;

        /// <summary>
        /// Gets the departure time.
        /// </summary>
        /// <value>
        /// The departure time.
        /// </value>
        public DateTime? DepartureTime => this.model.DepartureTime;

        /// <summary>
        /// Gets the arrival time.
        /// </summary>
        /// <value>
        /// The arrival time.
        /// </value>
        public DateTime? ArrivalTime => this.model.ArrivalTime;

        /// <summary>
        /// Gets the departure formatted.
        /// </summary>
        /// <value>
        /// The departure formatted.
        /// </value>
        public string DepartureFormatted => $"{this.model.DepartureCity}, {this.model.DepartureStation}";

        /// <summary>
        /// Gets the departure time formatted.
        /// </summary>
        /// <value>
        /// The departure time formatted.
        /// </value>
        public string DepartureTimeFormatted => this.model.DepartureTime?.ToString(
            StringExtensions.LocalizeResx("Common_DateTimeFormat"));

        /// <summary>
        /// Gets the arrival formatted.
        /// </summary>
        /// <value>
        /// The arrival formatted.
        /// </value>
        public string ArrivalFormatted => $"{this.model.ArrivalCity}, {this.model.ArrivalStation}";

        /// <summary>
        /// Gets the arrival time formatted.
        /// </summary>
        /// <value>
        /// The arrival time formatted.
        /// </value>
        public string ArrivalTimeFormatted => this.model.ArrivalTime?.ToString(
            StringExtensions.LocalizeResx("Common_DateTimeFormat"));
        #endregion

        #region [TravelItemViewModel]

        /// <summary>
        /// Gets or sets a value indicating whether this instance has note.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has note; otherwise, <c>false</c>.
        /// </value>
        public bool HasNote
        {
            get => this.hasNote;
            set
            {
                this.hasNote = value;
                this.OnPropertyChanged(nameof(HasNote));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [could overlap].
        /// </summary>
        /// <value><c>true</c> if [could overlap]; otherwise, <c>false</c>.</value>
        public bool CouldOverlap
        {
            get => this.couldOverlap;
            set
            {
                this.couldOverlap = value;
                this.OnPropertyChanged(nameof(CouldOverlap));
                this.OnPropertyChanged(nameof(IsInMySchedule));
                this.OnPropertyChanged(nameof(IsOverlapping));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is overlapping.
        /// </summary>
        /// <value><c>true</c> if this instance is overlapping; otherwise, <c>false</c>.</value>
        public bool IsOverlapping
        {
            get
            {
                return this.IsInMySchedule && this.CouldOverlap;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is in my schedule].
        /// </summary>
        /// <value><c>true</c> if [is in my schedule]; otherwise, <c>false</c>.</value>
        public bool IsInMySchedule
        {
            get
            {
                // Travel legs are always in the schedule, so overlap depends on CouldOverlap
                // alone.
                return true;
            }
        }

        /// <summary>
        /// Gets the order date.
        /// </summary>
        /// <value>The order date.</value>
        public DateTime OrderDate => this.DepartureTime ?? DateTime.MinValue;

        /// <summary>
        /// Gets a value indicating whether this instance is in mixed schedule.
        /// </summary>
        /// <value><c>true</c> if this instance is in mixed schedule; otherwise, <c>false</c>.</value>
        public bool IsInMixedSchedule { get; }

        /// <summary>
        /// Gets the duration minutes.
        /// </summary>
        /// <value>The duration minutes.</value>
        public int? DurationMinutes => (this.model?.ArrivalTime == null || this.model?.DepartureTime == null) ?
            null :
            (int?)(this.model.ArrivalTime.Value - this.model.DepartureTime.Value).TotalMinutes;

        /// <summary>
        /// opens the detail.
        /// </summary>
        public void OpenDetail()
        {
            FenrilorPage.SafeGoToPage(new TravelDetailPage(this.Id));
        }
        #endregion
    }
}
