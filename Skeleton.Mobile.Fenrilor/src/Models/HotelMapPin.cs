/*
 * Wraps a HotelStay as a map pin item. Location and display name are read from the wrapped stay,
 * the pin colour comes from the app resource MapPinHotelColor, and the stacking order is fixed.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Models
{
    public class HotelMapPin : ViewModel, IMapPinItem
    {
        public HotelMapPin(HotelStay hotelStay)
        {
            DataModel = hotelStay;
        }

        public object DataModel { get; private set; }
       
        public Gps Location => (DataModel as HotelStay)?.Location;
        public string DisplayName => (DataModel as HotelStay)?.HotelName;


        public Color PinColor => (Color)App.Current.Resources["MapPinHotelColor"];
        
        public float ZIndex => 0.6f;

    }
}
