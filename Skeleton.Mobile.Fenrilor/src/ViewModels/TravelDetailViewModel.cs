/*
 * Loads one travel by id and exposes its outbound and inbound legs to a detail page. The
 * constructor only stores the id and sets up the note identity through AbsNotedViewModel.
 * LoadDataInternal then fetches the travel through TravelAndTransferManager inside a
 * ManagerAssistant. Until the fetch succeeds the model is null, so every property reads as null
 * through the null-conditional operator. Once the model arrives, a single property change for all
 * properties makes the page re-read everything.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using System;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    public class TravelDetailViewModel : AbsNotedViewModel
    {
        private int travelId;
        private Travel model;
        private readonly string dateFormat = StringExtensions.LocalizeResx("Common_DateTimeFormat");

        public TravelDetailViewModel(int travelId)
        {
            this.travelId = travelId;

            // The note identity comes from the id passed in rather than from the model, so notes
            // can be tied to the travel before it has loaded.
            entityId = travelId;
            noteType = NoteType.Travel;
        }

        protected override async Task<bool> LoadDataInternal()
        {
            // The base loading runs first and its result is ignored; only whether the travel was
            // found decides the return value.
            await base.LoadDataInternal();

            var manager = new TravelAndTransferManager();
            using (new ManagerAssistant(this, manager))
            {
                this.model = await manager.GetTravel(travelId);

                // A null property name tells bindings that every property has changed, so all of
                // the fields below refresh at once.
                OnPropertyChanged(null);
            }

            // Returns false when the manager yields no travel; the properties then stay null.
            return this.model != null;
        }

        public int? Id
        {
            get { return model?.Id; }
        }

        /// <summary>
        /// With no model yet, the title is the localized label followed by " - " and nothing more,
        /// because concatenating null adds no text.
        /// </summary>
        public string InboundTitle
        {
            get
            {
                return StringExtensions.LocalizeResx("TravelDetail_Inbound") + " - " + model?.Inbound.MeansOfTransport;
            }
        }

        public string OutboundTitle
        {
            get
            {
                return StringExtensions.LocalizeResx("TravelDetail_Outbound") + " - " + model?.Outbound.MeansOfTransport;
            }
        }

        #region Inbound

        public string InboundMeansOfTransport
        {
            get { return model?.Inbound.MeansOfTransport; }
        }
        public string InboundDepartureCity
        {
            get { return model?.Inbound.DepartureCity; }
        }
        public string InboundDepartureStation
        {
            get { return model?.Inbound.DepartureStation; }
        }
        public DateTime? InboundDepartureTime
        {
            get { return model?.Inbound.DepartureTime; }
        }
        public string InboundArrivalCity
        {
            get { return model?.Inbound.ArrivalCity; }
        }
        public string InboundArrivalStation
        {
            get { return model?.Inbound.ArrivalStation; }
        }
        public DateTime? InboundArrivalTime
        {
            get { return model?.Inbound.ArrivalTime; }
        }
        public string InboundTicketNumber
        {
            get { return model?.Inbound.TicketNumber; }
        }
        public string InboundCompanions
        {
            get { return model?.Inbound.Companions; }
        }

        /// <summary>
        /// Nullable because a missing model short-circuits the whole chain to null.
        /// </summary>
        public int? InboundNumberOfPassengers
        {
            get { return model?.Inbound.NumberOfPassengers; }
        }
        #endregion

        #region Outbound

        public string OutboundMeansOfTransport
        {
            get { return model?.Outbound.MeansOfTransport; }
        }
        public string OutboundDepartureCity
        {
            get { return model?.Outbound.DepartureCity; }
        }
        public string OutboundDepartureStation
        {
            get { return model?.Outbound.DepartureStation; }
        }
        public DateTime? OutboundDepartureTime
        {
            get { return model?.Outbound.DepartureTime; }
        }
        public string OutboundArrivalCity
        {
            get { return model?.Outbound.ArrivalCity; }
        }
        public string OutboundArrivalStation
        {
            get { return model?.Outbound.ArrivalStation; }
        }
        public DateTime? OutboundArrivalTime
        {
            get { return model?.Outbound.ArrivalTime; }
        }
        public string OutboundTicketNumber
        {
            get { return model?.Outbound.TicketNumber; }
        }
        public string OutboundCompanions
        {
            get { return model?.Outbound.Companions; }
        }

        public int? OutboundNumberOfPassengers
        {
            get { return model?.Outbound.NumberOfPassengers; }
        }
        #endregion

        /// <summary>
        /// Null when the model or the time is missing; otherwise the time is formatted with the
        /// localized date-time format, for example a departure at 08:15.
        /// </summary>
        public string InboundDepartureTimeFormatted
        {
            get
            {
                return model?.Inbound.DepartureTime?.ToString(StringExtensions.LocalizeResx("Common_DateTimeFormat"));
            }
        }

        public string InboundArrivalTimeFormatted
        {
            get
            {
                return model?.Inbound.ArrivalTime?.ToString(StringExtensions.LocalizeResx("Common_DateTimeFormat"));
            }
        }

        public string OutboundDepartureTimeFormatted
        {
            get
            {
                return model?.Outbound.DepartureTime?.ToString(StringExtensions.LocalizeResx("Common_DateTimeFormat"));
            }
        }

        /// <summary>
        /// The four formatted times look up the format string again on each read.
        /// </summary>
        public string OutboundArrivalTimeFormatted
        {
            get
            {
                return model?.Outbound.ArrivalTime?.ToString(StringExtensions.LocalizeResx("Common_DateTimeFormat"));
            }
        }
    }
}
