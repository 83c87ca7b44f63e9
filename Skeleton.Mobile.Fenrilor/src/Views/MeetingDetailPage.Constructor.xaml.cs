/*
 * Creates the page; its layout comes from XAML markup and its remaining behavior from the
 * NotedPage base class.
 */
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    public partial class MeetingDetailPage : NotedPage
    {
        public MeetingDetailPage()
        {
            // Loads the XAML markup and creates its named elements, which stay null until this
            // call runs.
            InitializeComponent();
        }
    }
}
