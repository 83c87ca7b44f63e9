using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.DataTemplateSelectors
{
    /// <summary>
    /// Festival programme rows: public events get their own template, screenings the program one.
    /// </summary>
    public class ProgramItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ProgramTemplate { get; set; }

        public DataTemplate PublicEventTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is PublicEventItemViewModel ? PublicEventTemplate : ProgramTemplate;
        }
    }
}
