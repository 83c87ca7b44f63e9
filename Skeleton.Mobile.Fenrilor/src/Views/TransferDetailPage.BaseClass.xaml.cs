using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
	public partial class TransferDetailPage : Abstract.NotedPage
    {
    }
}
