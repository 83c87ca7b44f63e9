/*
 * Xamarin.Forms content view that builds its XAML layout, then shows or hides its date icon and
 * date label together; the parameterless constructor hides both.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProgramItemView : ContentView
    {
        public MyProgramItemView()
        {
            InitializeComponent();
            InitLabels(false);
        }

        public MyProgramItemView(bool showDate)
        {
            InitializeComponent();
            InitLabels(showDate);
        }

        /// <summary>
        /// Called only after InitializeComponent, which sets up the named DateIcon and DateLabel
        /// fields.
        /// </summary>
        void InitLabels(bool showDate)
        {
            DateIcon.IsVisible = showDate;
            DateLabel.IsVisible = showDate;
        }
    }
}
