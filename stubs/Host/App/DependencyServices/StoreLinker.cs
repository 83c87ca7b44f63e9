// Stands in for the Android head's StoreLinker (an intent opening the app's page in the Play Store app): the
// address is launched, which the host prints.
using System;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Xamarin.Essentials;

namespace Skeleton.Mobile.Fenrilor.Host.App.DependencyServices
{
    public class StoreLinker : IStoreLinker
    {
        public void OpenStoreOnThis()
        {
            Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=" + typeof(IStoreLinker).Assembly.GetName().Name));
        }
    }
}
