using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Views
{
    /// <summary>
    /// Représente la page listant les accréditations de l'utilisateur.
    /// </summary>
    public partial class AccreditationListPage : FenrilorPage
    {
        /// <summary>
        /// Créé la page.
        /// </summary>
        public AccreditationListPage()
        {
            // InitializeComponent builds the XAML-declared layout; named elements from the markup
            // stay null until it has run.
            InitializeComponent();
        }
    }
}
