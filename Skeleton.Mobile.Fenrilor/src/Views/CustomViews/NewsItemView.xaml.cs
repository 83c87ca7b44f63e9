/*
 * Code-behind for a reusable view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews {
  [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewsItemView : ContentView {
		public NewsItemView() {
			// Builds the XAML-declared children, which stay unset until this runs.
			InitializeComponent();
		}
	}
}
