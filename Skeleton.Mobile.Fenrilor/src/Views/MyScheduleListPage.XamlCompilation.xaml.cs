using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Services;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using Skeleton.Mobile.Framework.Data;
using Skeleton.Mobile.Framework.Data.Abstract;
using Skeleton.Mobile.Framework.Error;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyScheduleListPage
    {
        
    }
}
