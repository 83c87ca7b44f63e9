using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VenueDetailPage : Views.Abstract.FenrilorPage
    {
        /// <summary>
        /// Each read of this property builds a new template; every view it creates is a vertical
        /// StackLayout with no spacing between the programme cards.
        /// </summary>
        private DataTemplate ProgramItemsTemplate => new DataTemplate(() =>
        {
            var programItems = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            // An empty Binding makes the layout's items source its whole BindingContext, so the
            // bound object must itself be the programme collection.
            programItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding());
            // If the selector resource isn't found, or isn't a DataTemplateSelector, null is
            // passed.
            BindableLayout.SetItemTemplateSelector(programItems, FindResource("newFestivalProgramItemDataTemplateSelector") as DataTemplateSelector);
            return programItems;
        });

        /// <summary>
        /// Looks in the page's resources first, then the application's; returns null when neither
        /// holds the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
