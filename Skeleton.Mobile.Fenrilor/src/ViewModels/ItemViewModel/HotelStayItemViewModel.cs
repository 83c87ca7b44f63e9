/*
 * Presents a hotel stay as a schedule entry. It supplies check-in and check-out text, notification
 * title and message, ordering by check-in time and a length in minutes. IsInMySchedule is always
 * true, so IsOverlapping follows CouldOverlap alone. The constructor starts an unawaited note
 * lookup that sets HasNote when a non-blank note exists for this stay. OpenDetail navigates to the
 * detail page for the wrapped model.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    public class HotelStayItemViewModel : BackgroundViewModel, IScheduleItemViewModel
    {
        #region Props
        private bool hasNote;
        private bool couldOverlap;

        public bool IsUpcoming { get; }

        public int Id { get; }
        public ScheduleItemType Type => ScheduleItemType.HotelStay;

        /// <summary>
        /// Falls back to a generic localized title when the hotel name is null or empty.
        /// </summary>
        public string NotificationTitle => string.IsNullOrEmpty(model.HotelName) ? "Notification_HotelStay".LocalizeResx() : model.HotelName;

        public string NotificationMessage => $"{"HotelStayItem_CheckIn".LocalizeResx()} {CheckIn.ToString("Common_TimeFormat".LocalizeResx())}";

        public string HotelName => model.HotelName;

        public DateTime CheckIn => model.CheckIn;

        public DateTime CheckOut => model.CheckOut;

        public HotelStay Model => model;

        public string CheckInFormatted => $"{"HotelStayItem_CheckIn".LocalizeResx()} {CheckIn.ToString(DateFormat)}";

        public string CheckOutFormatted => $"{"HotelStayItem_CheckOut".LocalizeResx()} {CheckOut.ToString(DateFormat)}";

        public bool HasNote
        {
            get { return hasNote; }
            set
            {
                hasNote = value;
                OnPropertyChanged(nameof(HasNote));
            }
        }

        public bool CouldOverlap
        {
            get { return couldOverlap; }
            set
            {
                couldOverlap = value;
                OnPropertyChanged(nameof(CouldOverlap));
                // IsInMySchedule and IsOverlapping are also raised because IsOverlapping is
                // derived from CouldOverlap.
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsOverlapping));
            }
        }

        public bool IsOverlapping => IsInMySchedule && CouldOverlap;

        public bool IsInMySchedule => true;

        public DateTime OrderDate => CheckIn;

        public bool IsInMixedSchedule { get; }

        /// <summary>
        /// The span is truncated to whole minutes. For example, check-in on day 1 at 14:00 and
        /// check-out on day 2 at 11:00 gives 21 hours, which is 1260 minutes.
        /// </summary>
        public int? DurationMinutes => model == null ? null : (int?)((model.CheckOut - model.CheckIn).TotalMinutes);

        /// <summary>
        /// A static initializer resolves the format once per type load, so later localization
        /// changes are not picked up here.
        /// </summary>
        private static string DateFormat = "Common_DateTimeFormat".LocalizeResx();
        #endregion





        #region Fields
        private HotelStay model;
        #endregion
        public HotelStayItemViewModel(HotelStay model, bool isUpcoming, bool isInMixedSchedule = false)
        {
            this.model = model;
            IsUpcoming = isUpcoming;
            Id = model.Id;
            IsInMixedSchedule = isInMixedSchedule;
            // Id must already be assigned, because the note lookup keys on it.
            StartLoadNote();
        }

        /// <summary>
        /// This is async void, so callers cannot await it. HasNote changes later, when the lookup
        /// completes, and its setter notifies bindings.
        /// </summary>
        public async void StartLoadNote()
        {
            NoteManager noteManager = new NoteManager();
            using (new ManagerAssistant(this, noteManager, string.Empty, true, false, true, true))
                HasNote = !string.IsNullOrWhiteSpace(await noteManager.GetNote(Id, NoteType.HotelStay));
        }

        public void OpenDetail()
        {
            FenrilorPage.SafeGoToPage(new HotelStayDetailPage(model));
        }
    }
}
