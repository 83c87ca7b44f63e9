/*
 * Map pin for a venue. Location and name come from the wrapped venue, while colour and z-index
 * switch between two settings depending on HasMyProgram.
 */
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Models
{
    class VenueMapPin : ViewModel, IMapPinItem
    {
        public VenueMapPin(Backend.Models.Venue venue)
        {
            DataModel = venue;
        }

        public object DataModel { get; private set; }

        public Gps Location
        {
            get
            {
                // Null when the wrapped venue is null.
                return (DataModel as Backend.Models.Venue)?.Location;
            }
        }

        public string DisplayName
        {
            get
            {
                return (DataModel as Backend.Models.Venue)?.DisplayName;
            }
        }

        private bool hasMyProgram = false;
        public bool HasMyProgram
        {
            get
            {
                return hasMyProgram;
            }
            set
            {
                hasMyProgram = value;
                // PinColor and ZIndex derive from this flag, so change notices are raised for them
                // too and bound pins update.
                OnPropertyChanged(nameof(HasMyProgram));
                OnPropertyChanged(nameof(PinColor));
                OnPropertyChanged(nameof(ZIndex));
            }
        }

        public Color PinColor
        {
            get
            {
                // Both colours are looked up in the application resources by key.
                if (!HasMyProgram)
                    return (Color)Application.Current.Resources["MapPinEmptyColor"];
                return (Color)Application.Current.Resources["MapPinMainColor"];
            }
        }

        public float ZIndex
        {
            get
            {
                // Pins with programme items get the higher z-index, 0.9 against 0.3.
                if(!HasMyProgram)
                    return 0.3f;
                return 0.9f;
            }
        }
    }
}
