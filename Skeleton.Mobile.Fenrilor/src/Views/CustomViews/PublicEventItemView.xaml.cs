using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    ///<summary> Public Event Layout that is used on the home screen
    ///</summary>
    public partial class PublicEventItemView : ContentView
	{       
        /// <summary>
        /// Initializes a new instance of the <see cref="PublicEventItemView" /> class.
        /// </summary>
        public PublicEventItemView()
        {
            // The parameterless constructor shows the date, matching the XAML defaults.
            InitializeComponent();
            InitLabels(true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PublicEventItemView" /> class.
        /// </summary>
        public PublicEventItemView(bool showDate)
        {
            // InitializeComponent must run first, since DateIcon and DateLabel are only assigned
            // by it.
            InitializeComponent();
            InitLabels(showDate);
        }

        private void InitLabels(bool showDate)
        {
            // Only the date icon and label are hidden; the clock icon and time stay visible, so
            // the row still shows the time.
            DateIcon.IsVisible = showDate;
            DateLabel.IsVisible = showDate;
        }

    }
}
