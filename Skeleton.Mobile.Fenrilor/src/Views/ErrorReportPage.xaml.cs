/*
 * Code-behind for a XAML page based on FenrilorPage; it only loads its markup.
 */
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ErrorReportPage : Abstract.FenrilorPage
	{
		public ErrorReportPage()
		{
			// Builds the controls declared in XAML, so they exist before use.
			InitializeComponent();
		}
	}
}
