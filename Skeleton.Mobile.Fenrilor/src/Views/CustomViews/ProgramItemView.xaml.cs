/*
 * A Xamarin.Forms content view whose date icon and date label stay hidden unless it is built with
 * showDate set to true.
 */
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramItemView : ContentView
    {
        public ProgramItemView()
        {
            InitializeComponent();
            InitLabels(false);
        }

        public ProgramItemView(bool showDate)
        {
            InitializeComponent();
            InitLabels(showDate);
        }

        /// <summary>
        /// Both constructors call this after InitializeComponent, because that call sets up
        /// DateIcon and DateLabel; the two always share one visibility flag.
        /// </summary>
        private void InitLabels(bool showDate)
        {
            DateIcon.IsVisible = showDate;
            DateLabel.IsVisible = showDate;
        }
    }
}
