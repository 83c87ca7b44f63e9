/*
 * Code-behind for a page deriving from FenrilorPage, whose XAML markup is compiled at build time.
 */
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StringFilterPage : FenrilorPage
    {
        #region Constructors

        public StringFilterPage()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // call returns.
            InitializeComponent();
        }

        #endregion
    }
}
