/*
 * Picks the schedule row template from the runtime type of each item's view model.
 */
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.DataTemplateSelectors
{
    /// <summary>
    /// My schedule rows: each kind of item gets the template of its kind.
    /// </summary>
    public class ScheduleItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MyEventTemplate { get; set; }

        public DataTemplate HotelStayTemplate { get; set; }

        /// <summary>
        /// Fallback for any item that matches none of the other cases.
        /// </summary>
        public DataTemplate MyProgramTemplate { get; set; }

        public DataTemplate TransferTemplate { get; set; }

        public DataTemplate TravelTemplate { get; set; }

        public DataTemplate MeetingTemplate { get; set; }

        public DataTemplate PublicEventTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The first matching case wins. A type derived from another listed type must come
            // before its base type. Null, or any unlisted type, gets MyProgramTemplate, and a
            // template that was never set returns null.
            switch (item)
            {
                case MyEventItemViewModel _:
                    return MyEventTemplate;
                case HotelStayItemViewModel _:
                    return HotelStayTemplate;
                case TransferItemViewModel _:
                    return TransferTemplate;
                case TravelItemViewModel _:
                    return TravelTemplate;
                case MeetingItemViewModel _:
                    return MeetingTemplate;
                case PublicEventItemViewModel _:
                    return PublicEventTemplate;
                default:
                    return MyProgramTemplate;
            }
        }
    }
}
