/*
 * Shows one badge's details: the constructor binds a view model built from the badge and its
 * validity text, and logs an analytics event with the module type and badge id. After the base
 * load step completes, the type label's width is set.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;

namespace Skeleton.Mobile.Fenrilor.Views
{
    /// <summary>
    /// Page for preview Accreditation
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccreditationDetailPage : Abstract.FenrilorPage
    {
        /// <summary>
        /// The same instance is also the binding context.
        /// </summary>
        private AccreditationDetailViewModel viewModel;
        #region -- Constructor --

        /// <summary>
        /// Create instance and binding context with view model
        /// </summary>
        /// <param name="model">Badge</param>
        public AccreditationDetailPage(Badge model, string validity)
        {
            InitializeComponent();
            BindingContext = viewModel = new AccreditationDetailViewModel(model, validity);
            // The null-conditional call skips logging when no analytics service is registered, so
            // the page still opens.
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("DetailPageOpened", new System.Collections.Generic.Dictionary<string, string>
            {
                {FirebaseAnalyticsParameterName.ModuleType, MenuItemType.Accreditations.ToString()},
                {FirebaseAnalyticsParameterName.ItemId, model.Id.ToString()}
            });

        }
        #endregion

        #region -- Interface Implementation --

        /// <summary>
        /// Page have been loaded
        /// </summary>
        public async override Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // The width is half the shorter display dimension, so 360 gives 180.
            typeLabel.WidthRequest = GetShorterDisplayDimensionDp() / 2;
        }
        #endregion
    }
}
