/*
 * Exposes a single Transfer to a detail page as read-only properties, plus formatted date, arrival
 * and duration strings. It inherits note handling from AbsNotedViewModel, which gets the
 * transfer's id and the Transfer note type from the constructor.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using System;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    public class TransferDetailViewModel : AbsNotedViewModel
    {
        private Transfer model;
        private readonly string dateFormat = StringExtensions.LocalizeResx("Common_DateTimeFormat");

        public TransferDetailViewModel(Transfer model)
        {
            this.model = model;

           // Id reads from model, so the model has to be assigned before this line.
           entityId = Id;
            noteType = NoteType.Transfer;
        }

        public int Id
        {
            get { return model.Id; }
        }

        public string MeansOfTransport
        {
            get { return model.MeansOfTransport; }
        }
        public int Duration
        {
            get { return model.Duration; }
        }
        public DateTime DateTime
        {
            get { return model.DateTime; }
        }
        public string PickUp
        {
            get { return model.PickUp; }
        }
        public string DropOff
        {
            get { return model.DropOff; }
        }
        public string Companions
        {
            get { return model.Companions; }
        }
        public string TransferNote
        {
            get { return model.Note; }
        }

        /// <summary>
        /// The arrival time is the start time plus Duration minutes; for example, 14:10 with a
        /// Duration of 50 gives 15:00, shown in the localized date-time format.
        /// </summary>
        public string EstimatedArrivalTimeFormatted
        {
            get
            {
                return $"{model.DateTime.AddMinutes(model.Duration).ToString(StringExtensions.LocalizeResx("Common_DateTimeFormat"))}";
            }
        }

        public string DateTimeFormatted
        {
            get
            {
                return $"{model.DateTime.ToString(StringExtensions.LocalizeResx("Common_DateTimeFormat"))}";
            }
        }

        public string DurationFormatted
        {
            get
            {
                // Duration is taken as minutes, so 45 gives "45 minutes".
                return $"{model.Duration} minutes";
            }
        }
    }
}
