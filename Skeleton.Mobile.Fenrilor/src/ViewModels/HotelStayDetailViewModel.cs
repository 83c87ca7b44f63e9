using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// ViewModel a szállás formjához
    /// </summary>
    public class HotelStayDetailViewModel : AbsNotedViewModel
    {

        /// <summary>
        /// Model
        /// </summary>
        private readonly HotelStay model;

        /// <summary>
        /// Dátum formátum
        /// </summary>
        private readonly string dateFormat = "Common_DateTimeFormat".LocalizeResx();

        /// <inheritdoc />
        public HotelStayDetailViewModel(HotelStay model)
        {
            // The model must be stored before reading Id, because Id reads through the model; a
            // null model throws here.
            this.model = model;
            // The entity id and note type let the inherited note handling find this stay's guest
            // note.
            this.entityId = Id;
            this.noteType = NoteType.HotelStay;
        }

        /// <summary>
        /// Id
        /// </summary>
        public int Id => model.Id;

        /// <summary>
        /// A szálloda neve
        /// </summary>
        public string HotelName => model.HotelName;

        /// <summary>
        /// A foglalt időszak kezdete
        /// </summary>
        public DateTime CheckIn => model.CheckIn;

        /// <summary>
        /// A foglalt időszak vége
        /// </summary>
        public DateTime CheckOut => model.CheckOut;

        /// <summary>
        /// A foglalt ágy típusa
        /// </summary>
        public string BedType => model.BedType;

        /// <summary>
        /// A foglalt személyek száma
        /// </summary>
        public int NumberOfPeople => model.NumberOfPeople;

        /// <summary>
        /// A foglalás tartója
        /// </summary>
        public string ReservationName => model.ReservationName;

        /// <summary>
        /// Navigáció megjelenítése
        /// </summary>
        public bool ShowNavigation => model.Location != null;

        public string NoteForGuest => model.Note;

        /// <summary>
        /// Both dates use the localized Common_DateTimeFormat, read once when the view model is
        /// built.
        /// </summary>
        public string CheckInFormatted => CheckIn.ToString(dateFormat);
        public string CheckOutFormatted => CheckOut.ToString(dateFormat);

        /// <summary>
        /// Navigáció
        /// </summary>
        public async void NavigateClick()
        {
            // This repeats the ShowNavigation check, so a stay without a location opens no dialog
            // even when the button is reached.
            if (model.Location != null)
            {
                DialogResult result = await Device.Instance.Dialogs.ShowDialog(
                    "Venue_NavigateTitle".LocalizeResx(),
                    "Venue_NavigateToVenue".LocalizeResx(),
                    "Yes".LocalizeResx(),
                    "No".LocalizeResx());

                // Only the OK answer navigates; any other dialog result leaves the user on the
                // page.
                if (result == DialogResult.OK)
                {
                    await GpsNavigationHelper.NavigateToVenue(model.Location, model.HotelName);
                }
            }
        }
    }
}
