using System;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// One screening in a programme list: the film (or film package) data comes from the
    /// FenrilorItem, the time, venue and schedule state from the screening.
    /// </summary>
    abstract class AbsProgramItemViewModel : BackgroundViewModel, IScheduleItemViewModel, IPhotoItemViewModel
    {
        protected Screening model;
        protected FenrilorItem fenrilorItem;

        private byte[] photo;
        private bool couldOverlap;

        protected AbsProgramItemViewModel(Screening item, FenrilorItem fenrilorItem, ITicketing ticketing, bool isUpcoming, bool isInMixedSchedule)
        {
            this.model = item;
            this.fenrilorItem = fenrilorItem;
            Ticketing = ticketing;
            IsUpcoming = isUpcoming;
            IsInMixedSchedule = isInMixedSchedule;
        }

        public Screening Screening => model;

        public ITicketing Ticketing { get; }

        public bool IsBought => model.IsBought;

        public bool IsNotBought => !model.IsBought;

        /// <summary>
        /// Date and time of the screening; lists sort and group by it.
        /// </summary>
        public DateTime Date => model.Start;

        /// <summary>
        /// Falls back to the screening's own event title when the film detail was not found.
        /// </summary>
        public string DisplayName => fenrilorItem?.MainTitle ?? model.Event?.MainTitle;

        /// <summary>
        /// Null unless the item is a film with directors.
        /// </summary>
        public string Directors => (fenrilorItem as Film)?.Directors?.Count > 0 ? string.Join(", ", (fenrilorItem as Film).Directors) : null;

        public string Actors => (fenrilorItem as Film)?.Actors?.Count > 0 ? string.Join(", ", (fenrilorItem as Film).Actors) : null;

        public string Countries => (fenrilorItem as Film)?.Countries?.Count > 0 ? string.Join(", ", (fenrilorItem as Film).Countries) : null;

        public string DateString => model.Start.ToString("Common_DateFormat".LocalizeResx());

        public string TimeString => model.Start.ToString("Common_TimeFormat".LocalizeResx());

        public string Venue => model.VenueModel?.DisplayName ?? "Venue_NotSpecified".LocalizeResx();

        public byte[] Photo
        {
            get { return photo; }
            set
            {
                photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }

        /// <summary>
        /// The white overlay keeps the ticket icon and the overlap warning readable over the photo.
        /// </summary>
        public bool IsWhitePhotoOverlayVisible => IsBought || IsOverlapping;

        #region IScheduleItemViewModel

        public int Id => model.Id;

        public ScheduleItemType Type => ScheduleItemType.Screening;

        public string NotificationTitle => string.IsNullOrEmpty(DisplayName) ? "Notification_ScreeningTitle".LocalizeResx() : DisplayName;

        public string NotificationMessage => (model.VenueModel?.DisplayName != null ? model.VenueModel.DisplayName + " - " : "") + model.Start.ToString();

        public bool IsUpcoming { get; }

        public DateTime OrderDate => model.Start;

        public int? DurationMinutes => model?.DurationMinutes;

        public bool IsInMixedSchedule { get; }

        public bool IsInMySchedule => model.IsInMyProgram;

        public bool CouldOverlap
        {
            get => couldOverlap;
            set
            {
                couldOverlap = value;
                OnPropertyChanged(nameof(CouldOverlap));
                OnPropertyChanged(nameof(IsOverlapping));
                OnPropertyChanged(nameof(IsWhitePhotoOverlayVisible));
            }
        }

        /// <summary>
        /// Only an item that is in the schedule can clash with it.
        /// </summary>
        public bool IsOverlapping => IsInMySchedule && CouldOverlap;

        public void OpenDetail()
        {
            FenrilorPage.SafeGoToPage(new FilmDetailPage(model.Event.SystemId, model.Event.MainTitle, model.EventType));
        }

        #endregion

        /// <summary>
        /// Raises every property that follows the schedule and ticket state of the model.
        /// </summary>
        public virtual void RefreshIcon()
        {
            OnPropertyChanged(nameof(IsBought));
            OnPropertyChanged(nameof(IsNotBought));
            OnPropertyChanged(nameof(IsInMySchedule));
            OnPropertyChanged(nameof(IsOverlapping));
            OnPropertyChanged(nameof(IsWhitePhotoOverlayVisible));
        }

        /// <summary>
        /// The local state is cleared and announced before the database call, as on the film
        /// detail.
        /// </summary>
        public async void RemoveIsBought()
        {
            model.IsBought = false;
            OnPropertyChanged(nameof(IsBought));
            OnPropertyChanged(nameof(IsNotBought));
            OnPropertyChanged(nameof(IsWhitePhotoOverlayVisible));

            var screeningManager = new ScreeningManager();
            using (new ManagerAssistant(this, screeningManager, string.Empty, false, false, true, true))
            {
                await screeningManager.RemoveIsBoughtFromMyProgramScreening(model);
            }
        }

        /// <summary>
        /// Loads the first photo of the film in the small size; without photos Photo stays null.
        /// </summary>
        public async Task LoadPhoto()
        {
            var document = fenrilorItem?.Photos?.FirstOrDefault(x => x != null);
            if (document != null)
            {
                var documentManager = new DocumentManager();
                using (new ManagerAssistant(this, documentManager, string.Empty, false, false, true, true))
                {
                    Photo = await documentManager.GetDocument(document, DocumentSize.Small);
                }
            }
        }
    }
}
