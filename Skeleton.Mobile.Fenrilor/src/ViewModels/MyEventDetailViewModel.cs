/*
 * Presents one of the user's own events on the schedule detail screen through
 * IScheduleItemViewModel, reading from the MyEvent held by the MyEventItemViewModel given to the
 * constructor. Most values come straight from that model, the upcoming state comes from the item
 * view model, and schedule membership is written back to the model. Photo, calendar and ticketing
 * are fixed off for this item type. Overlap is derived from schedule membership and the
 * CouldOverlap flag, so the CouldOverlap setter also notifies IsInMySchedule and IsOverlapping.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    public class MyEventDetailViewModel : CancellationViewModel, IScheduleItemViewModel
    {
        private readonly MyEventItemViewModel itemViewModel;
        private readonly MyEvent model;

        /// <summary>
        /// Saját eseményt linkként lehet olvasni, ezért jelezni kell, hogy ha az ütközik, mert ekkor a hozzáadás által nem ütköző elemnél tilos a hozzáadás
        /// </summary>
        private bool couldOverlap;

        /// <inheritdoc />
        public MyEventDetailViewModel(MyEventItemViewModel itemViewModel)
        {
            this.itemViewModel = itemViewModel;
            this.model = itemViewModel.MyEvent;
        }

        public string Title => model.Name;

        public string Venue => model.Venue;

        public string Times
        {
            get
            {
                string splitSymbol = " - ";
                List<string> times = new List<string>();
                times.Add(model.Start.ToString(timeFormat));
                // The end shows only its time when it falls on the same day of the year as the
                // start, and otherwise shows its date too. For example, a 22:00 start ending at
                // 01:00 the next day shows the end with its date.
                times.Add(model.End.DayOfYear == model.Start.DayOfYear
                    ? model.End.ToString(timeFormat)
                    : model.End.ToString(dateTimeFormat));

                return String.Join(splitSymbol, times);
            }
        }
        public byte[] Photo => null;
        public string VenueNote => model.VenueNote;
        
        /// <summary>
        /// These field initializers run before the constructor body, so the formats are ready for
        /// every property even though they are declared below them.
        /// </summary>
        private readonly string dateTimeFormat = "Common_DateTimeFormat".LocalizeResx();
        private readonly string dateFormat = "Common_DateFormat".LocalizeResx();
        private readonly string timeFormat = "Common_TimeFormat".LocalizeResx();

        public string Date => model.Start.ToString(dateFormat);
        
        public string Description => model.Description;
        public bool HasCalendar => false;
        public bool IsTicketingVisible => false;

        /// <inheritdoc />
        public int Id => model.Id;

        /// <inheritdoc />
        public ScheduleItemType Type => ScheduleItemType.MyEvent;

        /// <inheritdoc />
        public string NotificationTitle => string.IsNullOrEmpty(model.Name) ? "Notification_EventTitle".LocalizeResx() : model.Name;

        /// <inheritdoc />
        public string NotificationMessage => $"{model.Start.ToString("Common_TimeFormat".LocalizeResx())},"
                                             + $" {model.Venue}";

        /// <inheritdoc />
        public bool IsUpcoming => itemViewModel.IsUpcoming;

        /// <inheritdoc />
        public DateTime OrderDate => model.Start;


        /// <inheritdoc />
        public bool IsInMixedSchedule { get; }

        /// <inheritdoc />
        public bool IsInMySchedule
        {
            get => model.IsInMySchedule;

            set
            {
                // The flag is stored on the model itself, so the change is visible to anything
                // else holding the same MyEvent.
                model.IsInMySchedule = value;
                base.OnPropertyChanged(nameof(IsInMySchedule));
            }
        }

        /// <inheritdoc />
        public int? DurationMinutes => model is null ? (int?)default: (int)(model.End - model.Start).TotalMinutes;

        /// <inheritdoc />
        public bool CouldOverlap
        {
            get => couldOverlap;
            set
            {
                couldOverlap = value;
                // IsInMySchedule and IsOverlapping are re-announced because IsOverlapping is true
                // only when both this flag and schedule membership are set.
                base.OnPropertyChanged(nameof(CouldOverlap));
                base.OnPropertyChanged(nameof(IsInMySchedule));
                base.OnPropertyChanged(nameof(IsOverlapping));
            }
        }

        /// <inheritdoc />
        public bool IsOverlapping => this.IsInMySchedule && this.CouldOverlap;

        /// <inheritdoc />
        public void OpenDetail()
        {
        }
    }
}
