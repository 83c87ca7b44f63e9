using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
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
            // A binding to "." makes the layout's items source its whole BindingContext, so the
            // bound object must itself be the programme collection.
            programItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("."));
            // The selector is the one InitializeComponent puts in the page's resources.
            BindableLayout.SetItemTemplateSelector(programItems, FindResource("newFestivalProgramItemDataTemplateSelector") as DataTemplateSelector);
            return programItems;
        });
    }
}
