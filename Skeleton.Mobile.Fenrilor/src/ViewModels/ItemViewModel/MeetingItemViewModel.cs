/*
 * Wraps a Meeting model for one entry in a schedule list, showing localized notification text and
 * from/to text built from Start, End and Location. The constructor copies Id, stores the two flags
 * and starts a note lookup whose result later sets HasNote and raises change notification.
 * CouldOverlap has no writer in this class. Its setter also notifies IsInMySchedule and
 * IsOverlapping so that bound views re-read the derived flags. OpenDetail opens a detail page for
 * the same model.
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
    /// <summary>
    /// Schedule entry for a meeting; End is optional and drives the "to" text, its visibility and
    /// the duration.
    /// </summary>
    public class MeetingItemViewModel : BackgroundViewModel, IScheduleItemViewModel
    {
        #region Props
        private bool hasNote;
        private bool couldOverlap;

        public bool IsUpcoming { get; }
        
        public int Id { get; }
        public ScheduleItemType Type => ScheduleItemType.Meeting;

        public string NotificationTitle => "MeetingItem_ItemTitle".LocalizeResx();

        /// <summary>
        /// Uses the short time format, unlike FromFormatted, which uses the date-time format; a
        /// null Location leaves the message ending in ", ".
        /// </summary>
        public string NotificationMessage => $"{model.Start.ToString("Common_TimeFormat".LocalizeResx())}, {Location}";

        public string Location => model.Location;

        public string FromFormatted => $"{"MeetingItem_From".LocalizeResx()} {model.Start.ToString("Common_DateTimeFormat".LocalizeResx())}";

        /// <summary>
        /// Empty when there is no end, matching ToVisible being false.
        /// </summary>
        public string ToFormatted => model.End == null ? string.Empty : $"{"MeetingItem_To".LocalizeResx()} {model.End.Value.ToString("Common_DateTimeFormat".LocalizeResx())}";

        /// <summary>
        /// Kept in step with ToFormatted, which is empty exactly when this is false.
        /// </summary>
        public bool ToVisible => model.End != null;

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
                OnPropertyChanged(nameof(IsInMySchedule));
                OnPropertyChanged(nameof(IsOverlapping));
            }
        }

        /// <summary>
        /// Since IsInMySchedule is constant true, this always equals CouldOverlap.
        /// </summary>
        public bool IsOverlapping => IsInMySchedule && CouldOverlap;

        public bool IsInMySchedule => true;

        /// <summary>
        /// Only Start feeds this value, so a meeting's End plays no part in it.
        /// </summary>
        public DateTime OrderDate => model.Start;

        public bool IsInMixedSchedule { get; }

        /// <summary>
        /// Null when there is no end time; otherwise whole minutes, for example, 9:00 to 10:30
        /// gives 90.
        /// </summary>
        public int? DurationMinutes => model == null || model.End == null ? null : (int?)((model.End.Value - model.Start).TotalMinutes);


        #endregion





        #region Fields
        private Meeting model;
        #endregion
        public MeetingItemViewModel(Meeting model, bool isUpcoming, bool isInMixedSchedule = false)
        {
            this.model = model;
            IsUpcoming = isUpcoming;
            // Id is copied once here and is the key StartLoadNote passes to the note lookup; a
            // null model throws on this line.
            Id = model.Id;
            IsInMixedSchedule = isInMixedSchedule;
            StartLoadNote();
        }

        /// <summary>
        /// async void started from the constructor; HasNote is false until the note lookup
        /// completes.
        /// </summary>
        public async void StartLoadNote()
        {
            NoteManager noteManager = new NoteManager();
            // The assistant is disposed only after the awaited lookup returns and HasNote has been
            // assigned.
            using (new ManagerAssistant(this, noteManager, string.Empty, true, false, true, true))
                HasNote = !string.IsNullOrWhiteSpace(await noteManager.GetNote(Id, NoteType.Meeting));
        }

        public void OpenDetail()
        {
            // Hands the page the Meeting model itself, not this view model.
            FenrilorPage.SafeGoToPage(new MeetingDetailPage(model));
        }
    }
}
