/*
 * Code-behind for a reusable content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventItemView : ContentView
	{		
		public EventItemView ()
		{
			// Builds the controls declared in the paired XAML markup.
			InitializeComponent ();
		}
		
	}
}
