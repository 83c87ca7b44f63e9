/*
 * Page code-behind that loads its compiled XAML layout when constructed and only defers to the
 * base page on appearing.
 */
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventListPage : FenrilorPage
	{
		public EventListPage()
		{
			// Named XAML elements exist only after this call.
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
	}
}
