/*
 * A BoxView subclass whose look comes from its build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SeparatorView : BoxView
	{
		public SeparatorView()
		{
			// Applies the properties set in the XAML markup.
			InitializeComponent();
		}
	}
}
