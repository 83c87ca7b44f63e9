// Stands in for Xamarin.Forms.Maps.Map (package Xamarin.Forms.Maps, not served here). With no
// native map behind it, a region moved to is at once the visible region.
namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        MapSpan visibleRegion;

        public MapType MapType
        {
            get { return (MapType)GetValue(MapTypeProperty); }
            set { SetValue(MapTypeProperty, value); }
        }

        public bool IsShowingUser
        {
            get { return (bool)GetValue(IsShowingUserProperty); }
            set { SetValue(IsShowingUserProperty, value); }
        }

        /// <summary>
        /// Null until a region has been moved to.
        /// </summary>
        public MapSpan VisibleRegion
        {
            get { return visibleRegion; }
            private set
            {
                if (visibleRegion != value)
                {
                    visibleRegion = value;
                    OnPropertyChanged(nameof(VisibleRegion));
                }
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
