/*
 * Code-behind for a XAML-compiled page derived from FenrilorPage; its constructor only loads the
 * page's markup.
 */
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.ModelViews;
using Skeleton.Mobile.Fenrilor.ModelViews.Abstract;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewSwitcher;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyScheduleListPage : FenrilorPage {
        public MyScheduleListPage() {
            // Builds the controls declared in XAML; named elements stay null until this runs, so
            // it must come first.
            InitializeComponent();
        }
    }
}
