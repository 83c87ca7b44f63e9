/*
 * A page derived from FenrilorPage whose layout is defined entirely in XAML. The XamlCompilation
 * attribute has that XAML compiled at build time instead of parsed at run time.
 */
using Fenrilor.Backend.Models.Request.Schedule;
using Skeleton.Mobile.Fenrilor.Common.Helper;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views.CurrentUserSetting;
using Skeleton.Mobile.Fenrilor.Views.Modal;
using Skeleton.Mobile.Fenrilor.Views.NotificationViews;
using Skeleton.Mobile.Framework.Controls.Forms.Pickers;
using Skeleton.Mobile.Framework.Error.Forms.Extension;
using Skeleton.Mobile.Framework.Logging;
using Skeleton.Mobile.Framework.Logic.ResultType;
using Skeleton.Mobile.Framework.Logic.Session;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MyScheduleListPage : FenrilorPage
    {
        public MyScheduleListPage()
        {
            // Loads the compiled XAML, which is the page's only setup in code-behind.
            InitializeComponent();
        }
    }
}
