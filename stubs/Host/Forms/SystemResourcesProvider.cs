// Stands in for Xamarin.Forms' Android system resources provider, which Application reads when it is made;
// the app's styles are all its own, so the system resources are empty.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Skeleton.Mobile.Fenrilor.Host.Forms
{
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
