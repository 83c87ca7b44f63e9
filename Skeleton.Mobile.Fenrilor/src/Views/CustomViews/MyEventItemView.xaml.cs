/*
 * Code-behind for a Xamarin.Forms content view whose layout is compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyEventItemView : ContentView
	{
		public MyEventItemView()
		{
			// Builds the XAML-declared elements; they don't exist before this call.
			InitializeComponent();
		}
	}
}
