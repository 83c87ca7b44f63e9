/*
 * Shows a page bound to a BlockingViewModel built from the constructor arguments, and caps the
 * logo's width at 200 once layout makes it wider.
 */
using Skeleton.Mobile.Fenrilor.ViewModels;
using System;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlockingPage : Abstract.FenrilorPage {
        BlockingViewModel viewModel;
        public BlockingPage(Tools.NavigationBundle bundle, bool showContinue, bool showUpdate, string message) {
            InitializeComponent();

            this.viewModel = new BlockingViewModel(bundle, showContinue, showUpdate, message);
            BindingContext = this.viewModel;
            // LogoImage exists only after InitializeComponent, so the handler is attached here.
            LogoImage.SizeChanged += this.LogoImage_SizeChanged;
        }

        private void LogoImage_SizeChanged(object sender, EventArgs e) {
            // A laid-out width of 320 sets the request to 200, while 180 leaves it unchanged.
            if(LogoImage.Width > 200) {
                LogoImage.WidthRequest = 200;
            }
        }
    }
}
