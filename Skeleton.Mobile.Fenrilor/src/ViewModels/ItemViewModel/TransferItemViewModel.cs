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
    /// Represents TransferItemViewModel class
    /// </summary>
    /// <seealso cref="Skeleton.Mobile.Fenrilor.ViewModels.Interfaces.IScheduleItemViewModel" />
    public class TransferItemViewModel : BackgroundViewModel, IScheduleItemViewModel
    {
        #region [Fields]
        /// <summary>
        /// The model
        /// </summary>
        private Transfer model;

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
        /// Initializes a new instance of the <see cref="TransferItemViewModel" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="isUpcoming">if set to <c>true</c> [is upcoming].</param>
        /// <param name="isInMixedSchedule">if set to <c>true</c> [is in mixed schedule].</param>
        public TransferItemViewModel(Transfer model, bool isUpcoming, bool isInMixedSchedule = false)
        {
            // The model must not be null, because the id is read from it straight away.
            this.model = model;
            this.IsUpcoming = isUpcoming;
            this.Id = model.Id;
            this.IsInMixedSchedule = isInMixedSchedule;
            // Note loading is started without being awaited; HasNote stays false until it finishes
            // and then raises a change.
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
                var note = await noteManager.GetNote(this.Id, NoteType.Transfer);
                // A note that is only whitespace counts as no note.
                this.HasNote = !string.IsNullOrWhiteSpace(note);
            }
        }
        #endregion

        #region [IScheduleItemViewModel]

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public ScheduleItemType Type => ScheduleItemType.Transfer;

        /// <summary>
        /// Gets the notification title.
        /// </summary>
        /// <value>The notification title.</value>
        public string NotificationTitle => string.IsNullOrEmpty(model.MeansOfTransport) ?
            StringExtensions.LocalizeResx("Notification_TransferTitle") :
            model.MeansOfTransport;

        /// <summary>
        /// Gets the notification message.
        /// </summary>
        /// <value>The notification message.</value>
        public string NotificationMessage => string.Format("{0} ({1} min), {2}",
                this.model.DateTime.ToString(StringExtensions.LocalizeResx("Common_TimeFormat")),
                this.model.Duration,
                this.model.PickUp);

        #endregion

        #region [TransferItemViewModel]

        /// <summary>
        /// Gets the means of transport.
        /// </summary>
        /// <value>
        /// The means of transport.
        /// </value>
        public string MeansOfTransport => this.model.MeansOfTransport;

        /// <summary>
        /// Gets the duration.
        /// </summary>
        /// <value>
        /// The duration.
        /// </value>
        public int Duration => this.model.Duration;

        /// <summary>
        /// Gets the date time.
        /// </summary>
        /// <value>
        /// The date time.
        /// </value>
        public DateTime DateTime => this.model.DateTime;

        /// <summary>
        /// Gets the pick up.
        /// </summary>
        /// <value>
        /// The pick up.
        /// </value>
        public string PickUp => this.model.PickUp;

        /// <summary>
        /// Gets the drop off.
        /// </summary>
        /// <value>
        /// The drop off.
        /// </value>
        public string DropOff => this.model.DropOff;

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public Transfer Model => this.model;

        /// <summary>
        /// Gets the date time formatted.
        /// </summary>
        /// <value>
        /// The date time formatted.
        /// </value>
        public string DateTimeFormatted => this.model.DateTime.ToString(StringExtensions.LocalizeResx("Common_DateTimeFormat"));

        /// <summary>
        /// Gets the pick up formatted.
        /// </summary>
        /// <value>
        /// The pick up formatted.
        /// </value>
        public string PickUpFormatted =>
            $"{StringExtensions.LocalizeResx("TransferItem_PickUp")} {this.model.PickUp}";

        /// <summary>
        /// Gets the drop off formatted.
        /// </summary>
        /// <value>
        /// The drop off formatted.
        /// </value>
        public string DropOffFormatted =>
            $"{StringExtensions.LocalizeResx("TransferItem_DropOff")} {this.model.DropOff}";
        #endregion

        #region [TransferItemViewModel]

        /// <summary>
        /// Gets a value indicating whether this instance is upcoming.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is upcoming; otherwise, <c>false</c>.
        /// </value>
        public bool IsUpcoming { get; }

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
                // Transfers are always part of the personal schedule, so IsOverlapping reduces to
                // CouldOverlap.
                return true;
            }
        }
        /// <summary>
        /// Gets the order date.
        /// </summary>
        /// <value>The order date.</value>
        public DateTime OrderDate => this.DateTime;

        /// <summary>
        /// Gets a value indicating whether this instance is in mixed schedule.
        /// </summary>
        /// <value><c>true</c> if this instance is in mixed schedule; otherwise, <c>false</c>.</value>
        public bool IsInMixedSchedule { get; }

        /// <summary>
        /// Gets the duration minutes.
        /// </summary>
        /// <value>The duration minutes.</value>
        public int? DurationMinutes => this.model?.Duration;
        /// <summary>
        /// opens the detail.
        /// </summary>
        public void OpenDetail()
        {
            FenrilorPage.SafeGoToPage(new TransferDetailPage(this.model));
        }
        #endregion
    }
}
