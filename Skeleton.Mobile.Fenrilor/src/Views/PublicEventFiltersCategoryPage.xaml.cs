/*
 * Code-behind for a page whose XAML is compiled at build time; its constructor only loads that
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PublicEventFiltersCategoryPage : Abstract.FenrilorPage
	{
		public PublicEventFiltersCategoryPage ()
		{
			// Builds the controls declared in the XAML, so it must run before any of them are
			// used.
			InitializeComponent ();
		}
	}
}
