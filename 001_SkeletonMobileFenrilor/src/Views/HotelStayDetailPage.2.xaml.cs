using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Views
{
    public partial class HotelStayDetailPage : Abstract.NotedPage
    {
    }
}
